using UnityEngine;

/// <summary>
/// Fills in the elements a ScrollRectContentLayout creates, one per index.
/// </summary>
public abstract class ScrollRectContentPopulator : MonoBehaviour
{
    public abstract void PopulateChild(GameObject child, int index);
}
