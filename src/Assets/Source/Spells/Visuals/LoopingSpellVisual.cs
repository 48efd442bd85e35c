using UnityEngine;

public class LoopingSpellVisual : SimpleSpellVisual
{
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
		if (m_animator != null && !string.IsNullOrEmpty(m_animatorTrigger))
		{
			// A bool parameter holds the loop until StopEffect clears it. It is skipped when there
			// is no animator or trigger name.
			m_animator.SetBool(m_animatorTrigger, true);
		}
	}

	protected override void StopEffect()
	{
		if (m_animator != null && !string.IsNullOrEmpty(m_animatorTrigger))
		{
			m_animator.SetBool(m_animatorTrigger, false);
		}
	}
}
