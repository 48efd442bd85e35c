using UnityEngine;

/// <summary>
/// A slot of the raid party (a monster or a spell card going on the raid); empty when it holds nothing.
/// </summary>
public abstract class ARaidingPickerSlot<T> : MonoBehaviour
{
    [SerializeField]
    protected MonsterRarityImage m_monsterRarity = null;

    [SerializeField]
    private GameObject m_filledState = null;

    [SerializeField]
    private GameObject m_emptyState = null;

    protected T m_character;

    private int m_index = -1;

    public T Item
    {
        get { return m_character; }
    }

    public void SetIndex(int index)
    {
        m_index = index;
    }

    public void SetItem(T item)
    {
        UnRegisterEvents();

        m_character = item;
        bool filled = item != null;

        if (m_filledState != null)
        {
            m_filledState.SetActive(filled);
        }
        if (m_emptyState != null)
        {
            m_emptyState.SetActive(!filled);
        }

        if (filled)
        {
            RegisterEvents();
            Refresh();
        }
    }

    protected virtual void OnDestroy()
    {
        UnRegisterEvents();
    }

    public abstract void RegisterEvents();

    public abstract void UnRegisterEvents();

    public abstract void Refresh();

    //Called By Button
    public abstract void OnClicked();
}
