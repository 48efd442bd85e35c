/*
 * Serialized row for one spell card level: the level number, per-rarity costs named for the next
 * level, and float multipliers for spell damage min and max, spell health and power level. ID is
 * the level as text, so level 3 gives "3" and two rows with the same level share an ID.
 * SpellCardLevelDatabase.GetDataForLevel matches rows on Level.
 */
using UnityEngine;

[System.Serializable]
public class SpellCardLevelDefinition : DatabaseDefinition
{
	[SerializeField]
	private int m_spellCardLevel;

	[SerializeField]
	private int m_nextLevelCostCommon;

	[SerializeField]
	private int m_nextLevelCostRare;

	[SerializeField]
	private int m_nextLevelCostEpic;

	[SerializeField]
	private float m_spellDamageMinMultiplier;

	[SerializeField]
	private float m_spellDamageMaxMultiplier;

	[SerializeField]
	private float m_spellHealthMultiplier;

	[SerializeField]
	private float m_powerLevelMultiplier;

	public override string ID
	{
		get
		{
			return this.m_spellCardLevel.ToString();
		}
	}

	public int Level
	{
		get
		{
			return this.m_spellCardLevel;
		}
	}

	public int NextLevelCostCommon
	{
		get
		{
			return this.m_nextLevelCostCommon;
		}
	}

	public int NextLevelCostRare
	{
		get
		{
			return this.m_nextLevelCostRare;
		}
	}

	public int NextLevelCostEpic
	{
		get
		{
			return this.m_nextLevelCostEpic;
		}
	}

	public float SpellDamageMinMultiplier
	{
		get
		{
			return this.m_spellDamageMinMultiplier;
		}
	}

	public float SpellDamageMaxMultiplier
	{
		get
		{
			return this.m_spellDamageMaxMultiplier;
		}
	}

	public float SpellHealthMultiplier
	{
		get
		{
			return this.m_spellHealthMultiplier;
		}
	}

	public float PowerLevelMultiplier
	{
		get
		{
			return this.m_powerLevelMultiplier;
		}
	}
}
