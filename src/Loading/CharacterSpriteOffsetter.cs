using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sorts a character's sprites by its depth in the room (nearer draws in front), plus its order override.
/// </summary>
public class CharacterSpriteOffsetter : SpriteOffsetter
{
    private List<SpriteRenderer> m_renderers = new List<SpriteRenderer>();
    private int[] m_startingSortingOrders = new int[0];

    private void Awake()
    {
        m_parentTransform = transform.parent != null ? transform.parent : transform;
        m_previousZ = m_parentTransform.position.z;

        GetComponentsInChildren(true, m_renderers);
        m_startingSortingOrders = new int[m_renderers.Count];
        for (int i = 0; i < m_renderers.Count; i++)
        {
            m_startingSortingOrders[i] = m_renderers[i].sortingOrder;
        }
        UpdateSortOrder();
    }

    protected override void UpdateSortOrder()
    {
        int offset = (int)m_parentTransform.position.z * -OFFSET_MULTIPLIER + m_orderOverride;
        for (int i = 0; i < m_renderers.Count; i++)
        {
            m_renderers[i].sortingOrder = m_startingSortingOrders[i] + offset;
        }
    }
}
