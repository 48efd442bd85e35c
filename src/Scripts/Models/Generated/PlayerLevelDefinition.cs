/*
 * Describes one player level: the cost to reach the next level, plus a spell ID and spell level.
 * The ID is the level number as text, so level 7 gives "7".
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerLevelDefinition : DatabaseDefinition
{
	public override string ID { get { return m_playerLevel.ToString(); } }

	public int PlayerLevel { get { return m_playerLevel; } }

	public int NextLevelCost { get { return m_nextLevelCost; } }

	public string SpellID { get { return m_spellId; } }

	public int SpellLevel { get { return m_spellLevel; } }

	[SerializeField]
	private int m_playerLevel = 0;
	[SerializeField]
	private int m_nextLevelCost = 0;
	[SerializeField]
	private string m_spellId = null;
	[SerializeField]
	private int m_spellLevel = 0;
}
