// Stand-in for Unity's UnityEngine.AssetBundle: a zip file or folder of asset files, loaded with the rules of Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly AssetSource m_source;
        private readonly Dictionary<(string, Type), Object> m_loaded = new Dictionary<(string, Type), Object>();

        internal AssetBundle(AssetSource source)
        {
            m_source = source;
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            return LoadFromMemory(binary, 0);
        }

        public static AssetBundle LoadFromMemory(byte[] binary, uint crc)
        {
            if (binary == null)
            {
                throw new ArgumentNullException(nameof(binary));
            }
            try
            {
                return new AssetBundle(new ZipSource(new MemoryStream(binary, false))) { name = "Memory" };
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
                return null;
            }
        }

        public bool Contains(string name)
        {
            return !m_destroyed && !string.IsNullOrEmpty(name) && m_source.FindByName(name).Count > 0;
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)LoadAsset(name, typeof(T));
        }

        public Object LoadAsset(string name, Type type)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("The input asset name cannot be null or empty.");
            }
            if (type == null)
            {
                throw new NullReferenceException("The input type cannot be null.");
            }
            if (m_destroyed)
            {
                return null;
            }
            return LoadFiles(m_source.FindByName(name), type);
        }

        private Object LoadFiles(List<string> files, Type type)
        {
            if (files.Count == 0)
            {
                return null;
            }
            string key = string.Join("|", files);
            if (m_loaded.TryGetValue((key, type), out Object cached) && IsAlive(cached))
            {
                return cached;
            }
            Object asset = AssetSource.LoadAsset(files, m_source, AssetSource.KeyOf(files[0]), type, false);
            if (asset != null)
            {
                m_loaded[(key, type)] = asset;
            }
            return asset;
        }

        public Object[] LoadAssetWithSubAssets(string name)
        {
            return LoadAssetWithSubAssets(name, typeof(Object));
        }

        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
        {
            return LoadAssetWithSubAssets(name, typeof(T)).Cast<T>().ToArray();
        }

        public Object[] LoadAssetWithSubAssets(string name, Type type)
        {
            Object asset = LoadAsset(name, type);
            return asset == null ? new Object[0] : new[] { asset };
        }

        public Object[] LoadAllAssets()
        {
            return LoadAllAssets(typeof(Object));
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return LoadAllAssets(typeof(T)).Cast<T>().ToArray();
        }

        public Object[] LoadAllAssets(Type type)
        {
            if (m_destroyed)
            {
                return new Object[0];
            }
            return m_source.KeysUnder(string.Empty)
                .Select(key => LoadFiles(m_source.Find(key), type))
                .Where(asset => asset != null)
                .ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in m_loaded.Values)
                {
                    if (IsAlive(asset))
                    {
                        asset.DestroyNow();
                    }
                }
            }
            m_loaded.Clear();
            m_destroyed = true;
        }

        internal override void DestroyNow()
        {
            Unload(false);
        }
    }
}
