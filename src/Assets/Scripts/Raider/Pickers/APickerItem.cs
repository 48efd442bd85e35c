using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An entry of the raid party picker's grid (a monster or a spell card the player owns), marked when it is in the party.
/// </summary>
public abstract class APickerItem<T> : MonoBehaviour
{
    [SerializeField]
    protected CollectableFramePopulator m_rarity = null;

    [SerializeField]
    private GameObject m_pickedMarker = null;

    protected T m_item;

    public T Item
    {
        get { return m_item; }
    }

    public void Initialise(T item)
    {
        m_item = item;
        Refresh();
    }

    public abstract void Refresh();

    public void MarkPicked(List<T> picked)
    {
        bool isPicked = m_item != null && picked != null && picked.Contains(m_item);
        if (m_pickedMarker != null)
        {
            m_pickedMarker.SetActive(isPicked);
        }
    }
}
