/*
 * Holds one power level band for raid scaling. It has the dungeon power level threshold, an
 * attacker level increase and an attacker level multiplier. Every row reports the same ID, so rows
 * are reached by the ordered scan in RaidStatOffsetDatabase rather than by ID.
 */
using System;
using UnityEngine;

[Serializable]
public class RaidStatOffsetDefinition : DatabaseDefinition
{
	public RaidStatOffsetDefinition()
	{
	}

	public override string ID
	{
		get
		{
			return string.Empty;
		}
	}

	public int DungeonPowerLevelThreshold
	{
		get
		{
			return this.m_dungeonPowerLevelThreshold;
		}
	}

	public int RaidAttackerLevelIncrease
	{
		get
		{
			return this.m_raidAttackerLevelIncrease;
		}
	}

	public float RaidAttackerLevelMultiplier
	{
		get
		{
			return this.m_currentRaidAttackerLevelMultiplier;
		}
	}

	[SerializeField]
	private int m_dungeonPowerLevelThreshold;

	[SerializeField]
	private int m_raidAttackerLevelIncrease;

	[SerializeField]
	private float m_currentRaidAttackerLevelMultiplier;
}
