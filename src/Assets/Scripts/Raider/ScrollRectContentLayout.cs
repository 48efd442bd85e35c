using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The content of a scroll view holding a number of copies of one element template, each filled in by a ScrollRectContentPopulator.
/// </summary>
public class ScrollRectContentLayout : MonoBehaviour
{
    [SerializeField]
    private GameObject m_elementTemplate = null;

    [SerializeField]
    private ScrollRectContentPopulator m_populator = null;

    [SerializeField]
    private ScrollRect m_scrollRect = null;

    private List<GameObject> m_elements = new List<GameObject>();
    private int m_elementCount = 0;

    public int ElementCount
    {
        get { return m_elementCount; }
        set
        {
            m_elementCount = Mathf.Max(0, value);
            Repopulate();
        }
    }

    private void Awake()
    {
        if (m_elementTemplate != null)
        {
            m_elementTemplate.SetActive(false);
        }
    }

    public void Repopulate()
    {
        if (m_populator == null)
        {
            m_populator = GetComponentInParent<ScrollRectContentPopulator>();
        }

        while (m_elements.Count < m_elementCount && m_elementTemplate != null)
        {
            GameObject element = Instantiate(m_elementTemplate, transform, false);
            m_elements.Add(element);
        }

        for (int i = 0; i < m_elements.Count; i++)
        {
            bool used = i < m_elementCount;
            m_elements[i].SetActive(used);
            if (used && m_populator != null)
            {
                m_populator.PopulateChild(m_elements[i], i);
            }
        }
    }

    /// <summary>
    /// Scrolls so that the element at the given index is in view.
    /// </summary>
    public void JumpToIndex(int index)
    {
        if (m_scrollRect == null)
        {
            m_scrollRect = GetComponentInParent<ScrollRect>();
        }

        if (m_scrollRect == null || m_elementCount <= 1)
        {
            return;
        }

        float position = 1f - Mathf.Clamp01((float)index / (m_elementCount - 1));
        m_scrollRect.verticalNormalizedPosition = position;
    }
}
