using UnityEngine;

/// <summary>
/// A component of an object that the tutorial shows a copy of: hooks the copy up to the original.
/// </summary>
public interface INUFCloneable
{
    void UpdateClone(GameObject original, GameObject clone);
}
