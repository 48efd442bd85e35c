/*
 * Spell visual that fires one animator trigger when its effect starts and does nothing when it
 * stops.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class SimpleSpellVisual : SpellVisual
{
	[FormerlySerializedAs("m_startAnimatorTrigger")]
	[SerializeField]
	protected string m_animatorTrigger;

	protected override void StartEffect()
	{
		m_animator.SetTrigger(m_animatorTrigger);
	}

	protected override void StopEffect()
	{
	}
}
