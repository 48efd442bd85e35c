using UnityEngine;

/// <summary>
/// Loads data assets shipped with the game, from Resources.
/// </summary>
public class ResourceDataLoader : IDataLoader
{
    public T Load<T>(string path) where T : UnityEngine.Object
    {
        T data = Resources.Load<T>(path);
        if (data == null)
        {
            Debug.LogError("ResourceDataLoader: could not load " + typeof(T).Name + " from Resources/" + path);
        }
        return data;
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
