using MelriLor.Localisation;
using UnityEngine;

[System.Serializable]
/// <summary>
/// Serializable reference to assets loaded from the Resources folder.
/// </summary>
public class ResourcesObject : IResource
{
    /// <summary>
    /// Path to the resource with the Resources folder.
    /// </summary>
    public string ResourcePath;

    // The object we are loading.
    protected Object[] m_loadedObject = new Object[0];

    /// <summary>
    /// Loads the asset at the specified path.
    /// </summary>
    /// <returns>The asset as the return type. </returns>
    public T LoadAsset<T>() where T : Object
    {
        return LoadAs<T>();
    }


    /// <summary>
    /// Loads the asset at the specified path.
    /// </summary>
    /// <returns>The asset as the return type. </returns>
    public T LoadAsset<T>(string subAssetName) where T : Object
    {
        return LoadAs<T>(true, subAssetName);
    }

    /// <summary>
    /// Loads the asset at the specified path.
    /// </summary>
    /// <returns>The asset as the return type. </returns>
    public T LoadAs<T>(bool retainReferenceForUnload = true, string subAssetName = null) where T : Object
    {
        T asset = null;

        // An empty result leaves the cache empty, so the next call runs LoadAll again.
        if (m_loadedObject.Length == 0 && IsValid())
        {
            var objects = Resources.LoadAll<T>(ResourcePath);
            // Copied into an Object[] so the cache does not depend on T.
            m_loadedObject = new Object[objects.Length];
            for (int i = 0; i < objects.Length; i++)
            {
                m_loadedObject[i] = objects[i];
            }
        }

        if (subAssetName != null)
        {
            for (int i = 0; i < m_loadedObject.Length; i++)
            {
                // The first name match wins; later assets with the same name are never returned,
                // and no match gives null.
                if (m_loadedObject[i].name == subAssetName)
                {
                    asset = m_loadedObject[i] as T;
                    break;
                }
            }
        }
        //Just load the first asset.
        else if (m_loadedObject.Length > 0)
        {
            // With no name, the first asset returned by LoadAll is used.
            asset = m_loadedObject[0] as T;
        }

        return asset;
    }


    /// <summary>
    /// Unloads the asset.
    /// </summary>
    public void Unload()
    {
        for (int i = 0; i < m_loadedObject.Length; i++)
        {
            var obj = m_loadedObject[i];
            // Resources.UnloadAsset accepts only individual assets, so GameObjects and Components
            // are skipped.
            if (obj != null && obj.GetType() != typeof(GameObject) && !obj.GetType().IsSubclassOf(typeof(Component)))
            {
                Resources.UnloadAsset(obj);
            }
        }
        // Clearing the cache makes the next LoadAs load from Resources again.
        m_loadedObject = new Object[0];
    }

    /// <summary>
    /// Checks the validity of the resources 
    /// </summary>
    /// <returns>True if valid asset path is used.</returns>
    public bool IsValid()
    {
        // Only checks that a path is set, not that an asset exists there.
        return !string.IsNullOrEmpty(ResourcePath);
    }
}

public static class GameResourcesObject
{
    public static GameObject Instantiate(this ResourcesObject resourcesObject)
    {
        if(resourcesObject == null || !resourcesObject.IsValid())
        {
            return null;
        }
        GameObject obj = resourcesObject.LoadAs<GameObject>();

        GameObject clone = Object.Instantiate(obj);
        return clone;
    }

    public static GameObject Instantiate(this ResourcesObject resourcesObject, Transform parent)
    {
        if (resourcesObject == null || !resourcesObject.IsValid())
        {
            return null;
        }
        // The overload without a parent repeats the checks. SetParent with false keeps the clone's
        // local position, rotation and scale.
        GameObject clone = resourcesObject.Instantiate();
        if(parent != null)
        {
            clone.transform.SetParent(parent, false);
        }
        return clone;
    }
}
