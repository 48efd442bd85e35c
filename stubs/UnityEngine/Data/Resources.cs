// Stand-in for Unity's UnityEngine.Resources: loads data assets from the Resources folder next to the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly object s_lock = new object();
        private static readonly Dictionary<(string, Type), Object> s_cache = new Dictionary<(string, Type), Object>();
        // Prefabs the host puts at a path of the folder (Engine.AddResource), as the project's prefab files would be
        private static readonly Dictionary<string, Object> s_hostAssets = new Dictionary<string, Object>();
        private static AssetSource s_source;

        private static AssetSource Source => s_source ??= new FolderSource(Path.Combine(AppContext.BaseDirectory, "Resources"));

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == null)
            {
                throw new ArgumentNullException(nameof(systemTypeInstance));
            }
            if (path == null)
            {
                return null;
            }
            lock (s_lock)
            {
                return LoadCached(AssetSource.Normalize(path), systemTypeInstance, true);
            }
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == null)
            {
                throw new ArgumentNullException(nameof(systemTypeInstance));
            }
            string key = AssetSource.Normalize(path ?? string.Empty);
            var result = new List<Object>();
            lock (s_lock)
            {
                List<string> folder = Source.KeysUnder(key);
                if (key.Length > 0 && (folder.Count == 0 || Source.Find(key).Count > 0))
                {
                    Object single = LoadCached(key, systemTypeInstance, folder.Count == 0);
                    if (single != null)
                    {
                        result.Add(single);
                    }
                }
                foreach (string entry in folder)
                {
                    Object asset = LoadCached(entry, systemTypeInstance, false);
                    if (asset != null)
                    {
                        result.Add(asset);
                    }
                }
            }
            return result.ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path, typeof(T)).Cast<T>().ToArray();
        }

        internal static void AddHostAsset(string path, Object asset)
        {
            lock (s_lock)
            {
                s_hostAssets[AssetSource.Normalize(path)] = asset;
            }
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload is GameObject || assetToUnload is Component || assetToUnload is AssetBundle)
            {
                Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components / AssetBundles or GameManagers");
                return;
            }
            lock (s_lock)
            {
                foreach ((string, Type) key in s_cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToArray())
                {
                    s_cache.Remove(key);
                }
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        private static Object LoadCached(string key, Type type, bool placeholderWithoutFile)
        {
            if (s_hostAssets.TryGetValue(key, out Object hosted) && type.IsInstanceOfType(hosted))
            {
                return hosted;
            }
            if (s_cache.TryGetValue((key, type), out Object cached) && Object.IsAlive(cached))
            {
                return cached;
            }
            Object asset = AssetSource.LoadAsset(Source.Find(key), Source, key, type, placeholderWithoutFile);
            if (asset != null)
            {
                s_cache[(key, type)] = asset;
            }
            else
            {
                s_cache.Remove((key, type));
            }
            return asset;
        }
    }

    // The files of a Resources folder or an asset bundle, found by path without extension, ignoring case.
    internal abstract class AssetSource
    {
        internal static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };

        private Dictionary<string, List<string>> m_byKey;
        private Dictionary<string, List<string>> m_byFileName;

        protected abstract IEnumerable<string> ListFiles();

        internal abstract byte[] Read(string file);

        internal virtual List<string> Probe(string key)
        {
            return new List<string>();
        }

        internal static string Normalize(string path)
        {
            return path.Replace('\\', '/').Trim().Trim('/').ToLowerInvariant();
        }

        internal static string KeyOf(string file)
        {
            string normalized = Normalize(file);
            int slash = normalized.LastIndexOf('/');
            int dot = normalized.LastIndexOf('.');
            return dot > slash ? normalized.Substring(0, dot) : normalized;
        }

        private void Index()
        {
            if (m_byKey != null)
            {
                return;
            }
            m_byKey = new Dictionary<string, List<string>>();
            m_byFileName = new Dictionary<string, List<string>>();
            foreach (string file in ListFiles())
            {
                if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string key = KeyOf(file);
                if (!m_byKey.TryGetValue(key, out List<string> files))
                {
                    m_byKey[key] = files = new List<string>();
                }
                files.Add(file);
                string fileName = key.Substring(key.LastIndexOf('/') + 1);
                if (!m_byFileName.TryGetValue(fileName, out List<string> keys))
                {
                    m_byFileName[fileName] = keys = new List<string>();
                }
                keys.Add(key);
            }
        }

        internal IEnumerable<string> AllFiles
        {
            get
            {
                Index();
                return m_byKey.Values.SelectMany(f => f);
            }
        }

        internal List<string> Find(string key)
        {
            Index();
            return m_byKey.TryGetValue(key, out List<string> files) ? files : Probe(key);
        }

        internal List<string> FindByName(string name)
        {
            string key = Normalize(name);
            List<string> files = Find(key);
            if (files.Count > 0)
            {
                return files;
            }
            string exact = Find(KeyOf(key)).FirstOrDefault(f => Normalize(f) == key);
            if (exact != null)
            {
                return new List<string> { exact };
            }
            string fileName = key.Substring(key.LastIndexOf('/') + 1);
            if (m_byFileName.TryGetValue(fileName, out List<string> keys))
            {
                return Find(keys[0]);
            }
            if (m_byFileName.TryGetValue(KeyOf(fileName), out keys))
            {
                files = Find(keys[0]);
                exact = files.FirstOrDefault(f => Path.GetFileName(Normalize(f)) == fileName);
                return exact != null ? new List<string> { exact } : files;
            }
            return new List<string>();
        }

        internal List<string> KeysUnder(string folder)
        {
            Index();
            string prefix = folder.Length == 0 ? string.Empty : folder + "/";
            return m_byKey.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).OrderBy(k => k, StringComparer.Ordinal).ToList();
        }

        internal static Object LoadAsset(List<string> files, AssetSource source, string path, Type type, bool placeholderWithoutFile)
        {
            string name = files.Count > 0 ? Path.GetFileNameWithoutExtension(files[0]) : path.Substring(path.LastIndexOf('/') + 1);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string file = files.FirstOrDefault(f => f.EndsWith(".json", StringComparison.OrdinalIgnoreCase));
                if (file == null || type.IsAbstract)
                {
                    return null;
                }
                var asset = (ScriptableObject)JsonUtility.CreateInstance(type);
                try
                {
                    JsonUtility.FromJsonOverwrite(TextAsset.Decode(source.Read(file)), asset);
                }
                catch (ArgumentException ex)
                {
                    Debug.LogError("Could not read asset '" + file + "' as " + type.Name + ": " + ex.Message);
                    return null;
                }
                asset.name = Path.GetFileNameWithoutExtension(file);
                asset.Created();
                return asset;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                foreach (string extension in TextExtensions)
                {
                    string file = files.FirstOrDefault(f => f.EndsWith(extension, StringComparison.OrdinalIgnoreCase));
                    if (file != null)
                    {
                        return new TextAsset(source.Read(file)) { name = Path.GetFileNameWithoutExtension(file) };
                    }
                }
                return null;
            }
            if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || typeof(AssetBundle).IsAssignableFrom(type))
            {
                return null;
            }
            if (files.Count == 0 && !placeholderWithoutFile)
            {
                return null;
            }
            var placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = name;
            return placeholder;
        }
    }

    internal sealed class FolderSource : AssetSource
    {
        private readonly string m_root;

        internal FolderSource(string root)
        {
            m_root = root;
        }

        protected override IEnumerable<string> ListFiles()
        {
            if (!Directory.Exists(m_root))
            {
                return Enumerable.Empty<string>();
            }
            return Directory.EnumerateFiles(m_root, "*", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(m_root, f).Replace('\\', '/'))
                .OrderBy(f => f, StringComparer.Ordinal);
        }

        internal override byte[] Read(string file)
        {
            return File.ReadAllBytes(Path.Combine(m_root, file));
        }

        internal override List<string> Probe(string key)
        {
            var files = new List<string>();
            if (!Directory.Exists(m_root) || key.Length == 0)
            {
                return files;
            }
            string dir = Path.GetDirectoryName(Path.Combine(m_root, key));
            if (!Directory.Exists(dir))
            {
                return files;
            }
            foreach (string file in Directory.EnumerateFiles(dir))
            {
                string relative = Path.GetRelativePath(m_root, file).Replace('\\', '/');
                if (KeyOf(relative) == key && !relative.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                {
                    files.Add(relative);
                }
            }
            return files;
        }
    }

    internal sealed class ZipSource : AssetSource
    {
        private readonly Dictionary<string, byte[]> m_entries = new Dictionary<string, byte[]>();
        private readonly List<string> m_order = new List<string>();

        internal ZipSource(Stream stream)
        {
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    string file = entry.FullName.Replace('\\', '/').TrimStart('/');
                    if (file.Length == 0 || file.EndsWith("/", StringComparison.Ordinal))
                    {
                        continue;
                    }
                    using (Stream input = entry.Open())
                    using (var buffer = new MemoryStream())
                    {
                        input.CopyTo(buffer);
                        m_entries[file] = buffer.ToArray();
                    }
                    m_order.Add(file);
                }
            }
        }

        protected override IEnumerable<string> ListFiles()
        {
            return m_order;
        }

        internal override byte[] Read(string file)
        {
            return m_entries[file];
        }
    }
}
