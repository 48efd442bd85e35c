/*
 * Base for sort-order updaters: each frame, a change in the parent's world Z triggers the
 * subclass's UpdateSortOrder, as does assigning a new OrderOverride. Subclasses must set
 * m_parentTransform.
 */
using UnityEngine;

public abstract class SpriteOffsetter : MonoBehaviour
{
	protected const int OFFSET_MULTIPLIER = 10;

	protected Transform m_parentTransform;
	protected float m_previousZ = 0;
	protected int m_orderOverride = 0;
	public int OrderOverride
	{
		get { return m_orderOverride; }
		set
		{
			if (m_orderOverride != value)
			{
				m_orderOverride = value;
				UpdateSortOrder();
			}
		}
	}

	protected abstract void UpdateSortOrder();

	private void Update()
	{
		if (m_previousZ != m_parentTransform.position.z)
		{
			m_previousZ = m_parentTransform.position.z;
			UpdateSortOrder();
		}
	}
}
