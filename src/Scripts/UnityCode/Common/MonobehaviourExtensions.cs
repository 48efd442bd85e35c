/*
 * GameObject helpers to fetch a component, adding one if absent or logging an error when it is
 * missing. The ref overloads cache the result in the caller's field and search only while that
 * field is null.
 */
using UnityEngine;

public static class MonobehaviourExtensions
{
    public static T RequireComponent<T>(this GameObject go) where T : Behaviour
    {
        // Looks only on this GameObject, not its children, before adding a new component.
        T behaviour = go.GetComponent<T>();

        if (behaviour == null)
        {
            behaviour = go.AddComponent<T>();
        }

        return behaviour;
    }

    public static T GetReference<T>(this GameObject go, ref T behaviour, bool showError = true) where T : Behaviour
    {
        // T is constrained to Behaviour, so Unity's overloaded null test applies and a destroyed
        // component triggers a fresh lookup.
        if (behaviour != null)
        {
            return behaviour;
        }

        behaviour = GetReference<T>(go, showError);

        return behaviour;
    }

    public static T GetReference<T>(this GameObject go, bool showError = true) where T : Behaviour
    {
        // Uses GetComponentInChildren just as GetReferenceInChildren does, so both search the
        // object itself and then its active children.
        T behaviour = go.GetComponentInChildren<T>();

        if (behaviour == null && showError)
        {
            DKCLog.Error("Could not find Component:[{0}] on GameObject:[{1}]. A whole bunch of stuff is probably going to break now.", typeof(T), go.name);
        }

        return behaviour;
    }


    public static T GetReferenceInChildren<T>(this GameObject go, ref T behaviour, bool showError = true) where T : Behaviour
    {
        if (behaviour != null)
        {
            return behaviour;
        }

        behaviour = GetReferenceInChildren<T>(go, showError);

        return behaviour;
    }

    public static T GetReferenceInChildren<T>(this GameObject go, bool showError = true) where T : Behaviour
    {
        T behaviour = go.GetComponentInChildren<T>();

        if (behaviour == null && showError)
        {
            DKCLog.Error("Could not find Component:[{0}] on GameObject:[{1}]. A whole bunch of stuff is probably going to break now.", typeof(T), go.name);
        }

        return behaviour;
    }
}
