using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents a visual effect that can be used by a spell.
/// </summary>
public abstract class SpellVisual : MonoBehaviour
{
	[SerializeField]
	private Text m_valueText = null;
	[SerializeField]
	private Vector3 m_offset = Vector3.zero;
	[SerializeField]
	private Vector3 m_offsetRandomVariance = Vector3.zero;
	[SerializeField]
	protected Animator m_animator = null;

	protected ISpellLocation m_target = null;
	protected bool m_ui = false;

	private bool m_started = false;
	private bool m_killed = false;
	private float m_killTimeout = 0.0f;
	private int m_environmentIndex = -1;
	private Vector3 m_offsetVariance = Vector3.zero;

	public int EnvironmentIndex { get { return m_environmentIndex; } }
	public ISpellLocation Target { get { return m_target; } }

	/// <summary>
	/// Must be called before the first Update, which reads m_target. Clears the started and killed
	/// flags so the effect starts over.
	/// </summary>
	public void Begin(ISpellLocation target, bool ui, string text)
	{
		m_target = target;
		m_ui = ui;

		m_environmentIndex = m_target.EnvironmentIndex;

		if (m_valueText != null)
		{
			m_valueText.text = text;
		}

		EnvironmentRaidManager environmentManager = EnvironmentManager.EnvironmentRaidManager;
		environmentManager.AddSpellVisual(this);

		// Unsubscribed in DestroyEffect, which every ending path reaches.
		m_target.Hurt += OnDamageReceived;

		// Chosen once per Begin so the offset does not jitter. For example, a variance of (1,0,0)
		// gives an x offset between -1 and 1.
		m_offsetVariance = Vector3.Scale(Random.insideUnitSphere, m_offsetRandomVariance);

		m_started = false;
		m_killed = false;
	}

	protected virtual void Update()
	{
		// Fallback: if no animation reports completion, the effect is destroyed after the 2-second
		// timeout.
		if (m_killed)
		{
			m_killTimeout -= Time.deltaTime;
			if (m_killTimeout <= 0.0f)
			{
				DestroyEffect();
			}

			return;
		}

		IFloor floor = EnvironmentManager.GetFloor(m_target.RoomIndex);
		if (floor != null)
		{
			Transform parent;
			Vector3 localPosition;

			if (m_ui)
			{
				parent = floor.RoomUIContainer;
				localPosition = Vector3.zero;
			}
			else
			{
				Vector3 from = floor.RaidLocators.StartLocator.localPosition;
				Vector3 to = floor.RaidLocators.EndLocator.localPosition;
				parent = floor.RaidLocators.transform;

				float position = m_target.RoomPosition;
				// A RoomPosition of 0.5 places the effect midway between the start and end
				// locators.
				localPosition = Vector3.Lerp(from, to, position);
			}

			localPosition += m_offset;
			localPosition += m_offsetVariance;

			transform.SetParent(parent);
			transform.localPosition = localPosition;

			// StartEffect runs only once, after the effect has first been placed.
			if (!m_started)
			{
				m_started = true;

				StartEffect();
			}
		}
		else
		{
			Kill();
		}
	}

	public void OnSpellAnimationFinished()
	{
		DestroyEffect();
	}

	private void DestroyEffect()
	{
		EnvironmentRaidManager environmentManager = EnvironmentManager.EnvironmentRaidManager;
		environmentManager.RemoveSpellVisual(this);

		if (m_target != null)
		{
			m_target.Hurt -= OnDamageReceived;
		}

		Destroy(gameObject);
	}

	protected virtual void OnDamageReceived(DamageInfo damageInfo)
	{
	}

	public void Kill()
	{
		m_killed = true;
		m_killTimeout = 2.0f;

		StopEffect();

		// A coroutine cannot run on an inactive object, and an effect that never started has no
		// animation to wait for.
		if (isActiveAndEnabled && m_animator.isInitialized && m_started)
		{
			StartCoroutine(WaitForAnimationUpdateCoroutine());
		}
		else
		{
			DestroyEffect();
		}
	}

	// This coroutine is to ensure that the animation has updated (wait until the next frame)
	// before deciding whether to destroy the effect, so that if SetTrigger() has just been
	// called, we don't use the previous state and kill it instantly.
	private IEnumerator WaitForAnimationUpdateCoroutine()
	{
		yield return 0;

		bool shouldDestroy = false;

		AnimatorStateInfo stateInfo = m_animator.GetNextAnimatorStateInfo(0);
		// A hash of 0 means no transition is in progress, so the current state is used instead.
		if (stateInfo.fullPathHash == 0)
		{
			stateInfo = m_animator.GetCurrentAnimatorStateInfo(0);
		}

		// When Kill() is called we don't really know what stage the current Animator is at, it might not
		// have been updated yet. Looping or finished states are destroyed right away, otherwise the
		// animation is left to finish if it reports its completion.
		if (stateInfo.loop || stateInfo.normalizedTime >= 1.0f)
		{
			shouldDestroy = true;
		}
		else
		{
			SpellAnimationComplete stateComplete = m_animator.GetBehaviour<SpellAnimationComplete>();
			// With the behaviour present, destruction waits for OnSpellAnimationFinished or the
			// kill timeout.
			if (stateComplete == null)
			{
				shouldDestroy = true;
			}
		}

		if (shouldDestroy)
		{
			DestroyEffect();
		}
	}

	protected abstract void StartEffect();
	protected abstract void StopEffect();
}
