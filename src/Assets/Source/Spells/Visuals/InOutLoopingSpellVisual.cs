using UnityEngine;

/// <summary>
/// Fires the in trigger on start and the out trigger on stop. The visual is killed once its target
/// dies.
/// </summary>
public class InOutLoopingSpellVisual : SpellVisual
{
	[SerializeField]
	private string m_inAnimatorTrigger = string.Empty;
	[SerializeField]
	private string m_outAnimatorTrigger = string.Empty;

	protected override void Update()
	{
		base.Update();

		// Temporary!  Would be better if the caster knew it was dead.
		if( !m_target.IsAlive() )
		{
			Kill();
		}
	}

	protected override void StartEffect()
	{
		m_animator.SetTrigger(m_inAnimatorTrigger);
	}

	protected override void StopEffect()
	{
		m_animator.SetTrigger(m_outAnimatorTrigger);
	}
}
