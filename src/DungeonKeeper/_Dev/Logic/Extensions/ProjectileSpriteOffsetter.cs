/*
 * Keeps a projectile's sprites in depth order by setting each renderer's sorting order to its
 * value at Awake plus an offset taken from the parent's z position.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProjectileSpriteOffsetter : SpriteOffsetter
{
	private List<SpriteRenderer> m_renderers = null;

	private int[] m_startinSortingOrder = null;

	private void Awake()
	{
		m_parentTransform = base.transform.parent;
		m_previousZ = m_parentTransform.position.z;
		m_renderers = new List<SpriteRenderer>();
		GetComponentsInChildren(includeInactive: true, m_renderers);
		SpriteRenderer component = GetComponent<SpriteRenderer>();
		if (component != null)
		{
			m_renderers.Add(component);
		}
		m_startinSortingOrder = new int[m_renderers.Count];
		for (int i = 0; i < m_renderers.Count; i++)
		{
			m_startinSortingOrder[i] = m_renderers[i].sortingOrder;
		}
		UpdateSortOrder();
	}

	protected override void UpdateSortOrder()
	{
		// z is truncated before scaling, so z values of 2.1 and 2.7 give the same offset.
		int offset = (int)m_parentTransform.position.z * -OFFSET_MULTIPLIER;
		for (int i = 0; i < m_renderers.Count; i++)
		{
			m_renderers[i].sortingOrder = m_startinSortingOrder[i] + offset;
		}
	}
}
