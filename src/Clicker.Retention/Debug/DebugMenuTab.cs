using MelriLor.Core.Storage;
using UnityEngine;

/// <summary>
/// A page of the debug menu. Keeps its own settings in the profile: loaded when the page is made, saved when it is hidden.
/// </summary>
public abstract class DebugMenuTab : MonoBehaviour, IProfileDelegate
{
    public virtual string Id
    {
        get { return GetType().Name; }
    }

    public virtual void Awake()
    {
        Profile profile = SingletonInstance<Profile>.Instance;
        if (profile != null)
        {
            profile.Register(this);
        }

        KeyValueStorage.PushContext(Id);
        try
        {
            LoadProfile();
        }
        finally
        {
            KeyValueStorage.PopContext();
        }

        PostLoadProfile();
    }

    protected virtual void OnDisable()
    {
        KeyValueStorage.PushContext(Id);
        try
        {
            SaveProfile();
        }
        finally
        {
            KeyValueStorage.PopContext();
        }
    }

    protected virtual void OnDestroy()
    {
        Profile profile = SingletonInstance<Profile>.Instance;
        if (profile != null)
        {
            profile.Deregister(this);
        }
    }

    public virtual void SaveProfile()
    {
    }

    public virtual void LoadProfile()
    {
    }

    public virtual void PostLoadProfile()
    {
    }
}
