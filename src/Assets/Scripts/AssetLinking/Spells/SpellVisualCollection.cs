/*
 * Defines a serializable database of spell visual entries, each keyed by its serialized ID and
 * holding an icon plus a list of spawn templates.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SpellVisualCollection : Database<SpellVisualsData>
{
}

[System.Serializable]
public class SpellVisualsData : DatabaseDefinition
{
	[SerializeField]
	private Sprite m_spellIcon = null;

	[SerializeField]
	private string m_id = string.Empty;
	public override string ID { get { return m_id; } }

	[SerializeField]
	private List<SpellVisualTemplateData> m_templates = new List<SpellVisualTemplateData>();

	public List<SpellVisualTemplateData> Templates { get { return m_templates; } }

	public Sprite SpellIcon
	{
		get
		{
			// Reading the icon logs a warning with the spell ID when none is assigned, but still
			// returns the null.
			if (m_spellIcon == null)
			{
				DKCLog.Warning("Missing sprite for spell {0}", m_id);
			}
			return m_spellIcon;
		}
	}
}
