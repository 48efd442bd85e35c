/*
 * Holds single-instance raid tuning values loaded from Data/RaidValuesDatabase. These are the
 * delays, an enemy gold steal fraction, and poison skip and auto-tap costs.
 */
using UnityEngine;

public class RaidValues : DataValues
{
	public RaidValues()
	{
	}

	public float RaidBootDelay
	{
		get
		{
			return this.m_bootDelaySeconds;
		}
	}

	public float RaidFailedDelay
	{
		get
		{
			return this.m_raidFailedDelaySeconds;
		}
	}

	public float EnemyGoldStealPercentage
	{
		get
		{
			// Capped from above only. For example, 1.5 reads as 1, while a negative value passes
			// through unchanged.
			return Mathf.Min(this.m_enemyGoldStealPercentage, 1f);
		}
	}

	public double PoisonGemSkipCost
	{
		get
		{
			return this.m_poisonGemSkipCost;
		}
	}

	public double AutoTapPoisonCost
	{
		get
		{
			return this.m_autoTapPoisonCost;
		}
	}

	public const string ResourcesDataFile = "Data/RaidValuesDatabase";

	[SerializeField]
	private float m_bootDelaySeconds;

	[SerializeField]
	private float m_raidFailedDelaySeconds;

	[SerializeField]
	private float m_enemyGoldStealPercentage;

	[SerializeField]
	private double m_poisonGemSkipCost;

	/// <summary>
	/// This is private and has no [SerializeField], so Unity does not fill it from data and it
	/// keeps its initial 1.0.
	/// </summary>
	private double m_autoTapPoisonCost = 1.0;
}
