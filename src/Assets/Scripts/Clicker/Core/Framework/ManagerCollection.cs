using Clicker.Core;
using UnityEngine;

/// <summary>
/// Static access to the game's managers, through the collection the boot (App) hands over.
/// </summary>
public static class ManagerCollection
{
    private static IManagerCollection s_collection = null;

    public static void SetCollection(IManagerCollection collection)
    {
        s_collection = collection;
    }

    public static T Get<T>() where T : MonoBehaviour
    {
        if (s_collection == null)
        {
            Debug.LogError("ManagerCollection: no collection has been set, can't get a manager of type: " + typeof(T));
            return null;
        }

        return s_collection.GetManager<T>();
    }
}
