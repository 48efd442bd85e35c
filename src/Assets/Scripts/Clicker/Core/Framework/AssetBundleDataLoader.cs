using UnityEngine;

namespace Clicker.Core
{
    /// <summary>
    /// Loads data assets from a remote asset bundle (by asset name, the last segment of the path),
    /// falling back to another loader for the assets the bundle doesn't hold.
    /// </summary>
    public class AssetBundleDataLoader : IDataLoader
    {
        private AssetBundle m_bundle = null;
        private IDataLoader m_fallback = null;

        public AssetBundleDataLoader(AssetBundle bundle, IDataLoader fallback)
        {
            m_bundle = bundle;
            m_fallback = fallback;
        }

        public T Load<T>(string path) where T : UnityEngine.Object
        {
            string assetName = path.Substring(path.LastIndexOf('/') + 1);
            T asset = m_bundle != null && assetName.Length > 0 ? m_bundle.LoadAsset<T>(assetName) : null;
            if (asset != null)
            {
                // The bundle is unloaded with its assets once the data is loaded (App), so hand out a copy.
                T copy = UnityEngine.Object.Instantiate(asset);
                copy.name = asset.name;
                return copy;
            }

            return m_fallback != null ? m_fallback.Load<T>(path) : null;
        }

        public void Load<T>(string path, ref T data) where T : UnityEngine.Object
        {
            T loaded = Load<T>(path);
            if (loaded != null)
            {
                data = loaded;
            }
        }
    }
}
