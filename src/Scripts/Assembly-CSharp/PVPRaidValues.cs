/*
 * Holds single-instance tuning values for PVP raids, loaded from Data/PVPRaidValuesDatabase. These
 * are the raid duration, a base tap damage, and per-rarity cooldowns before the next raider or
 * spell card can be sent. Every property returns its serialized field unchanged, apart from the
 * int-to-float conversion of tap damage.
 */
using UnityEngine;

public class PVPRaidValues : DataValues
{
	public PVPRaidValues()
	{
	}

	public float RaidTimeSeconds
	{
		get
		{
			return this.m_pvpRaidTimeSeconds;
		}
	}

	public float BaseTapDamage
	{
		get
		{
			// The damage is stored as a whole number and widened to float here, so the data file
			// cannot hold a fractional value.
			return (float)this.m_pvpBaseTapDamage;
		}
	}

	/// <summary>
	/// The common, rare and epic properties each read their own field. A change to one rarity's
	/// cooldown does not affect the others.
	/// </summary>
	public float RadierCooldownSecondsCommon
	{
		get
		{
			return this.m_sendNextCooldownSecondsCommon;
		}
	}

	public float RaiderCooldownSecondsRare
	{
		get
		{
			return this.m_sendNextCooldownSecondsRare;
		}
	}

	public float RaiderCooldownSecondsEpic
	{
		get
		{
			return this.m_sendNextCooldownSecondsEpic;
		}
	}

	public float SpellCardCooldownSecondsCommon
	{
		get
		{
			return this.m_sendNextSpellCooldownSecondsCommon;
		}
	}

	public float SpellCardCooldownSecondsRare
	{
		get
		{
			return this.m_sendNextSpellCooldownSecondsRare;
		}
	}

	public float SpellCardCooldownSecondsEpic
	{
		get
		{
			return this.m_sendNextSpellCooldownSecondsEpic;
		}
	}

	public const string ResourcesDataFile = "Data/PVPRaidValuesDatabase";

	[SerializeField]
	private float m_pvpRaidTimeSeconds;

	[SerializeField]
	private int m_pvpBaseTapDamage;

	[SerializeField]
	private float m_sendNextCooldownSecondsCommon;

	[SerializeField]
	private float m_sendNextCooldownSecondsRare;

	[SerializeField]
	private float m_sendNextCooldownSecondsEpic;

	[SerializeField]
	private float m_sendNextSpellCooldownSecondsCommon;

	[SerializeField]
	private float m_sendNextSpellCooldownSecondsRare;

	[SerializeField]
	private float m_sendNextSpellCooldownSecondsEpic;
}
