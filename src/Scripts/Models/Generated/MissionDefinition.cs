/*
 * Describes one mission: its ID, whether it is used, a mission type with a string parameter, a
 * list of numeric values and a list of reward IDs. CSVMappings lists the serialized field names in
 * order, and missions sort by ID.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class MissionDefinition : DatabaseDefinition, IComparable<MissionDefinition>
{
	/// <summary>
	/// The two entries ending in '|' are exactly the two list fields; the others name single-value
	/// fields.
	/// </summary>
	public static string[] CSVMappings = new string[]
	{
		"m_missionID",
		"m_isUsed",
		"m_type",
		"m_typeParameter",
		"m_values|",
		"m_rewardIds|"
	};

	/// <summary>
	/// Each kind from UpgradeRoomsTo to DestroyPvalaters takes its own bit of a uint, from
	/// 1U&lt;&lt;0 = 1 up to 1U&lt;&lt;31 = 2147483648, so all 32 bits are used and NONE is 0.
	/// </summary>
	public enum Type : uint
	{
		NONE = 0U,
		UpgradeRoomsTo = 1U << 0,
		UpgradeLocation = 1U << 1,
		TotalRaidLadders = 1U << 2,
		TapRaiders = 1U << 3,
		TotalAuditorRaidersDestroyed = 1U << 4,
		DestroyRaiderType = 1U << 5,
		TotalMonstersRaidedWith = 1U << 6,
		TotalOpponentsRaided = 1U << 7,
		TotalRaidsWon = 1U << 8,
		TotalRaidsLost = 1U << 9,
		TotalGoldMined = 1U << 10,
		GoldPerSecond = 1U << 11,
		TotalMonstersCollected = 1U << 12,
		UpgradeMonstersToLevel = 1U << 13,
		TotalChestsOpened = 1U << 14,
		TotalPrestiges = 1U << 15,
		UnlockLocation = 1U << 16,
		TotalMaxBoostWheelSpins = 1U << 17,
		TotalTaps = 1U << 18,
		ConjureRelics = 1U << 19,
		UpgradeRelics = 1U << 20,
		TotalSpellCardsCollected = 1U << 21,
		TotalTrapsCollected = 1U << 22,
		UpgradeTrapsToLevel = 1U << 23,
		UpgradeSpellCardsToLevel = 1U << 24,
		TotalKeysCollected = 1U << 25,
		LeaderboardsCompetedIn = 1U << 26,
		UnlockRoom = 1U << 27,
		UpgradeLocationRarity = 1U << 28,
		KillUsingTrap = 1U << 29,
		Defeated = 1U << 30,
		DestroyPvalaters = 1U << 31,
		// Later names of the kinds above (no bits left in a uint for more).
		DestroyRaiders = TapRaiders,
		AttackPlayer = TotalOpponentsRaided,
		StolenMedicine = TotalMonstersRaidedWith,
		AttackWon = TotalRaidsWon,
		PlayftalosRaid = TotalRaidsLost,
		UnlockDefender = TotalMonstersCollected,
		UpgradeDefender = UpgradeMonstersToLevel,
		OpenChest = TotalChestsOpened,
		Prestige = TotalPrestiges,
		MaxSuperCharger = TotalMaxBoostWheelSpins,
		UnlockArtifact = ConjureRelics,
		UpgradeArtifact = UpgradeRelics,
		UnlockSpell = TotalSpellCardsCollected,
		UnlockTrap = TotalTrapsCollected,
		UpgradeTrap = UpgradeTrapsToLevel,
		UpgradeSpell = UpgradeSpellCardsToLevel,
		SpendRaidKeys = TotalKeysCollected,
		CompeteInLeaderboard = LeaderboardsCompetedIn,
	}

	/// <summary>
	/// Pairs an int value with a reward ID, both read-only from outside.
	/// </summary>
	[Serializable]
	public class MissionValueReward
	{
		[SerializeField]
		private int m_value = 0;
		[SerializeField]
		private string m_rewardID = null;

		public int Value { get { return m_value; } }
		public string RewardID { get { return m_rewardID; } }
	}

	public override string ID { get { return m_missionID; } }

	public bool IsUsed { get { return m_isUsed; } }

	public Type MissionType { get { return m_type; } }

	public string MissionTypeParameter { get { return m_typeParameter; } }

	/// <summary>
	/// Values and Rewards return the stored lists themselves, so changes made through them change
	/// this definition.
	/// </summary>
	public List<double> Values { get { return m_values; } }

	public List<string> Rewards { get { return m_rewardIds; } }

	/// <summary>
	/// Orders by ID using culture-sensitive string comparison. other must be non-null, and this
	/// mission's ID must be set.
	/// </summary>
	public int CompareTo(MissionDefinition other)
	{
		return ID.CompareTo(other.ID);
	}

	[SerializeField]
	private string m_missionID = null;
	[SerializeField]
	private bool m_isUsed = false;
	[SerializeField]
	private Type m_type = default(Type);
	[SerializeField]
	private string m_typeParameter = null;
	[SerializeField]
	private List<double> m_values;
	[SerializeField]
	private List<string> m_rewardIds;
}
