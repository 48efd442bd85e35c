using UnityEngine;

/// <summary>
/// A behaviour with one live instance (a manager or a scene object), reachable through Instance once it has woken.
/// </summary>
public abstract class SingletonInstance<T> : MonoBehaviour where T : SingletonInstance<T>
{
    protected static T s_instance = null;

    public static T Instance
    {
        get
        {
            return s_instance;
        }
    }

    protected virtual void Awake()
    {
        s_instance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (ReferenceEquals(s_instance, this))
        {
            s_instance = null;
        }
    }
}
