/*
 * Serializable reference to one asset inside an AssetBundle, by path. Init must supply the bundle
 * before LoadAsset can return anything. The first LoadAsset loads the asset with all its
 * sub-assets and caches the array, and later calls search that cache. Unload releases cached
 * objects other than GameObjects and Components and clears the cache, so the next LoadAsset loads
 * again.
 */
using System;
using UnityEngine;

[Serializable]
public class AssetBundleAsset : MelriLor.Localisation.IResource
{
    public string ResourcePath;

    protected AssetBundle m_assetBundle;
    /// <summary>
    /// An empty array means nothing is cached; LoadAsset tests Length == 0 to decide whether to
    /// load.
    /// </summary>
    protected UnityEngine.Object[] m_loadedObject = new UnityEngine.Object[0];

    public void Init(AssetBundle ab)
    {
        m_assetBundle = ab;
    }

    public T LoadAsset<T>() where T : UnityEngine.Object
    {
        return LoadAsset<T>(null);
    }

    public T LoadAsset<T>(string subAssetName) where T : UnityEngine.Object
    {
        T loadedAsset = null;

        // If the load keeps yielding nothing, the cache stays empty and every call retries the
        // load.
        if (m_loadedObject.Length == 0)
        {
            if (IsValid()
                && m_assetBundle != null)
            {
                //Just to be extra-safe we do LoadAssetWithSubAssets to make sure we have the sub-assets loaded first.
                //This shouldn't have any adverse effects on the game.
                m_loadedObject = m_assetBundle.LoadAssetWithSubAssets(ResourcePath);
            }
            if (m_loadedObject == null)
            {
                m_loadedObject = new UnityEngine.Object[0];
            }
        }

        if (subAssetName != null)
        {
            for (int i = 0; i < m_loadedObject.Length; ++i)
            {
                // Matching uses the exact runtime type, so a subclass of T is not returned. The
                // first object with the requested name wins.
                if (m_loadedObject[i].GetType() == typeof(T) && m_loadedObject[i].name == subAssetName)
                {
                    loadedAsset = m_loadedObject[i] as T;
                    break;
                }
            }
        }
        else
        {
            // This loop has no break, so with several objects of type T the last one wins.
            for (int i = 0; i < m_loadedObject.Length; ++i)
            {
                if (m_loadedObject[i].GetType() == typeof(T))
                {
                    loadedAsset = m_loadedObject[i] as T;
                }
            }
        }
        return loadedAsset;
    }

    public void Unload()
    {
        for (int i = 0; i < m_loadedObject.Length; ++i)
        {
            var loadedObject = m_loadedObject[i];
            if (loadedObject != null)
            {
                //Do not unload gameobects
                if (loadedObject.GetType() == typeof(GameObject) || loadedObject.GetType().IsSubclassOf(typeof(Component)))
                {
                    continue;
                }

                Resources.UnloadAsset(loadedObject);
            }
        }
        m_loadedObject = new UnityEngine.Object[0];
    }
    
    // IResource
    public bool IsValid()
    {
        // Only checks that a path is set; a missing bundle is not detected here.
        return !string.IsNullOrEmpty(ResourcePath);
    }
}
