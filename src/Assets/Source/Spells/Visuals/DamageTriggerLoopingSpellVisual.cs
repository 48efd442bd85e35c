using UnityEngine;

/// <summary>
/// A looping visual with in and out triggers, plus a trigger fired when matching damage is
/// received.
/// </summary>
public class DamageTriggerLoopingSpellVisual : SpellVisual
{
	// Set to None to trigger on all damage types
	[SerializeField]
	[Tooltip("Damage type to trigger for. Set to None to trigger for all damage types.")]
	private DamageType m_damageType;

	[SerializeField]
	private string m_inAnimatorTrigger = string.Empty;
	[SerializeField]
	private string m_outAnimatorTrigger = string.Empty;
	[SerializeField]
	private string m_damageReceivedTrigger = string.Empty;

	protected override void Update()
	{
		base.Update();
		
		// Temporary!  Would be better if the caster knew it was dead.
		if (!m_target.IsAlive() )
		{
			// Ends the visual as soon as its target dies.
			Kill();
		}
	}

	protected override void StartEffect()
	{
		m_animator.SetTrigger(m_inAnimatorTrigger);
	}

	protected override void OnDamageReceived( DamageInfo damageInfo )
	{
		// DamageType.None matches every damage type.
		if( damageInfo.Type == m_damageType || m_damageType == DamageType.None )
		{
			m_animator.SetTrigger(m_damageReceivedTrigger);
		}
	}

	protected override void StopEffect()
	{
		m_animator.SetTrigger(m_outAnimatorTrigger);
	}
}
