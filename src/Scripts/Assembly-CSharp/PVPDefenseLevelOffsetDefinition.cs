/*
 * Holds one row of PVP defense level offsets keyed by PvP tier, with a separate integer offset for
 * each of the common, rare and epic rarities.
 */
using System;
using UnityEngine;

[Serializable]
public class PVPDefenseLevelOffsetDefinition : DatabaseDefinition
{
	public PVPDefenseLevelOffsetDefinition()
	{
	}

	public override string ID
	{
		get
		{
			// The ID is the tier number as text, so tier 3 is found by the key "3".
			return this.m_pvpTier.ToString();
		}
	}

	public int PvPTier
	{
		get
		{
			return this.m_pvpTier;
		}
	}

	public int DefenseLevelOffsetCommon
	{
		get
		{
			return this.m_defenseLevelOffsetCommon;
		}
	}

	public int DefenseLevelOffsetRare
	{
		get
		{
			return this.m_defenseLevelOffsetRare;
		}
	}

	public int DefenseLevelOffsetEpic
	{
		get
		{
			return this.m_defenseLevelOffsetEpic;
		}
	}

	[SerializeField]
	private int m_pvpTier;

	[SerializeField]
	private int m_defenseLevelOffsetCommon;

	[SerializeField]
	private int m_defenseLevelOffsetRare;

	[SerializeField]
	private int m_defenseLevelOffsetEpic;
}
