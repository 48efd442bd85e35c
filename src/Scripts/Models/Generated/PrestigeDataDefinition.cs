/*
 * Holds the single set of prestige tuning values as read-only doubles: multipliers per room, star,
 * raid and PvP raid, a base multiplier, and per-raid bonuses for raids and PvP raids. Its ID is a
 * fixed string, and CompareTo treats all instances as equal.
 */
using System;
using UnityEngine;

[Serializable]
public class PrestigeDataDefinition : DatabaseDefinition, IComparable<PrestigeDataDefinition>
{
	public override string ID { get { return "STATIC"; } }

	public double MultiplierPerRoom	{ get { return m_ptcMultiplierPerRoom; } }
	public double MultiplierPerStar { get { return m_ptcMultiplierPerStar; } }
	public double MultiplierPerRaid { get { return m_ptcMultiplierPerRaid; } }
	public double BaseMultiplier { get { return m_baseMultiplier; } }
	public double BonusPerRaid { get { return m_ptcBonusPerRaid; } }
	/// <summary>
	/// BasePVPMultiplier reads the per-PvP-raid multiplier field; there is no separate base PvP
	/// field.
	/// </summary>
	public double BasePVPMultiplier { get { return m_ptcMultiplierPerPvpRaid; } }
	public double BonusPerPVPRaid { get { return m_ptcBonusPerPvpRaid; } }

	/// <summary>
	/// Returns 0 for every argument, including null, so any sort sees every pair as a tie.
	/// </summary>
	public int CompareTo(PrestigeDataDefinition other)
	{
		//This is because it is effectively a singleton
		//and shouldn't be sorted at all.
		return 0;
	}

	[SerializeField]
	private double m_ptcMultiplierPerRoom = 0.0D;
	[SerializeField]
	private double m_ptcMultiplierPerStar = 0.0D;
	[SerializeField]
	private double m_ptcMultiplierPerRaid = 0.0D;
	[SerializeField]
	private double m_baseMultiplier = 0.0D;
	[SerializeField]
	private double m_ptcBonusPerRaid = 0.0D;
	[SerializeField]
	private double m_ptcMultiplierPerPvpRaid = 0.0D;
	[SerializeField]
	private double m_ptcBonusPerPvpRaid = 0.0D;
}
