/*
 * Serialized data for one spell card: its key, rarity, max level, linked spell ID, base power
 * level, whether it can be owned, and base spell damage range and health, all exposed through
 * read-only getters. GetSendNextCooldown reads the rarity and returns the matching
 * SpellCardCooldownSeconds value from the PVPRaidValues of the DatabaseManager fetched through
 * ManagerCollection.
 */
using UnityEngine;

[System.Serializable]
public class SpellCardDefinition : DatabaseDefinition
{
	[SerializeField]
	private string m_spellCardId;

	[SerializeField]
	private Rarity m_rarity;

	[SerializeField]
	private int m_maxLevel;

	[SerializeField]
	private string m_spellId;

	[SerializeField]
	private int m_basePowerLevel;

	[SerializeField]
	private bool m_canBeOwned;

	[SerializeField]
	private int m_baseSpellDamageMin;

	[SerializeField]
	private int m_baseSpellDamageMax;

	[SerializeField]
	private int m_baseSpellHealth;

	/// <summary>
	/// Overrides DatabaseDefinition.ID with m_spellCardId, so this serialized string is the card's
	/// key.
	/// </summary>
	public override string ID
	{
		get
		{
			return this.m_spellCardId;
		}
	}

	public Rarity Rarity
	{
		get
		{
			return this.m_rarity;
		}
	}

	public int MaxLevel
	{
		get
		{
			return this.m_maxLevel;
		}
	}

	public string SpellID
	{
		get
		{
			return this.m_spellId;
		}
	}

	public int BasePowerLevel
	{
		get
		{
			return this.m_basePowerLevel;
		}
	}

	public bool CanBeOwned
	{
		get
		{
			return this.m_canBeOwned;
		}
	}

	public int BaseSpellDamageMin
	{
		get
		{
			return this.m_baseSpellDamageMin;
		}
	}

	public int BaseSpellDamageMax
	{
		get
		{
			return this.m_baseSpellDamageMax;
		}
	}

	public int BaseSpellHealth
	{
		get
		{
			return this.m_baseSpellHealth;
		}
	}

	/// <summary>
	/// The DatabaseManager is fetched again on each call. Common and Rare get their own values;
	/// every other rarity, Epic and also any other value such as Rarity.None, falls to the default
	/// branch and gets the epic cooldown.
	/// </summary>
	public float GetSendNextCooldown()
	{
		switch (this.m_rarity)
		{
		case Rarity.Common:
			return ManagerCollection.Get<DatabaseManager>().PVPRaidValues.SpellCardCooldownSecondsCommon;
		case Rarity.Rare:
			return ManagerCollection.Get<DatabaseManager>().PVPRaidValues.SpellCardCooldownSecondsRare;
		default:
			return ManagerCollection.Get<DatabaseManager>().PVPRaidValues.SpellCardCooldownSecondsEpic;
		}
	}
}
