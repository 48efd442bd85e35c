/*
 * Holds one inspector-set spawn rule for a spell visual: which prefab to instantiate, whether it
 * goes in the room UI or on the raid locator line, what it targets, which trigger spawns it,
 * whether repeats per caster or per target are allowed, whether raider casters get it mirrored,
 * and which cast and hit sounds play.
 */
using UnityEngine;

[System.Serializable]
public class SpellVisualTemplateData
{
	[SerializeField]
	private SpellVisual m_template = null;
	public SpellVisual Template { get { return m_template; } }

	[SerializeField] private bool m_ui = false;
	public bool UI { get { return m_ui; } }

	[SerializeField] private SpellVisualTargets m_target = SpellVisualTargets.Targets;
	public SpellVisualTargets Target { get { return m_target; } }

	[SerializeField] private SpellVisualTriggers m_trigger = SpellVisualTriggers.Invalid;
	public SpellVisualTriggers Trigger { get { return m_trigger; } }

	[SerializeField] private bool m_allowMultiplePerCaster = true;
	public bool AllowMultiplePerCaster { get { return m_allowMultiplePerCaster; } }

	[SerializeField] private bool m_allowMultiplePerTarget = true;
	public bool AllowMultiplePerTarget { get { return m_allowMultiplePerTarget; } }

	[SerializeField] private bool m_canBeFlipped = false;
	public bool CanBeFlipped { get { return m_canBeFlipped; } }

	[SerializeField] private SFXAudioKey m_castSound;
	public SFXAudioKey SpellCastSound { get { return m_castSound; } }

	[SerializeField] private SFXAudioKey m_hitSound;
	public SFXAudioKey HitSound { get { return m_hitSound; } }
}
