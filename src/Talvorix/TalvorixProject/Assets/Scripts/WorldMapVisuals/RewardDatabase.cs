/*
 * Holds one reward entry's serialized ranges for currencies, defenders, traps and spell cards, and
 * turns them into reward options. Each of the three collectable categories has two slots per
 * rarity, each with a float chance and an int min and max, plus two fixed-ID slots. The
 * CreateListOf methods turn the slots with a positive max into CharacterRewardOption lists tagged
 * Definition. The GetEvent methods build a single option, tagged LTEReward, for a caller-given ID
 * and rarity from separate event ranges. The Minimum properties add up the counts that the whole
 * part of each chance guarantees.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RewardDefinition : DatabaseDefinition
{
	/// <summary>
	/// One reward slot, shared by defenders, traps and spell cards: an optional fixed collectable
	/// ID, a rarity, a duplicate count range and a chance. The fields are public and mutable. The
	/// constructor copies its arguments without checks, so a min above max or any chance value is
	/// kept as given.
	/// </summary>
	public class CharacterRewardOption
	{
		public string ID;
		public Rarity Rarity;
		public int MinDuplicates;
		public int MaxDuplicates;
		public float Chance;
		public RewardDefinition.RewardOrigin Origin;

		/// <summary>
		/// False for the rarity slots built from a definition, which pass string.Empty. True for
		/// fixed-ID slots and for event options given a non-empty ID.
		/// </summary>
		public bool HasSpecifiedCharacter
		{
			get
			{
				return !string.IsNullOrEmpty(this.ID);
			}
		}

		public CharacterRewardOption(string id, Rarity rarity, int quantityMin, int quantityMax, float chance, RewardDefinition.RewardOrigin origin)
		{
			this.ID = id;
			this.Rarity = rarity;
			this.MinDuplicates = quantityMin;
			this.MaxDuplicates = quantityMax;
			this.Chance = chance;
			this.Origin = origin;
		}
	}

	/// <summary>
	/// Records where an option was built: the CreateListOf methods tag Definition, and the GetEvent
	/// methods tag LTEReward.
	/// </summary>
	public enum RewardOrigin
	{
		Definition,
		LTEReward,
		Appended
	}

	/// <summary>
	/// Returned by ID as this reward's key.
	/// </summary>
	[SerializeField]
	private string m_rewardId;

	/// <summary>
	/// Currencies are min and max pairs. Soft currency has both a plain pair and a Minutes pair,
	/// all doubles; the other currencies are ints.
	/// </summary>
	[Header("Currencies")]
	[SerializeField]
	private double m_softCurrencyMin;

	[SerializeField]
	private double m_softCurrencyMax;

	[SerializeField]
	private double m_softCurrencyMinutesMin;

	[SerializeField]
	private double m_softCurrencyMinutesMax;

	[SerializeField]
	private int m_premiumCurrencyMin;

	[SerializeField]
	private int m_premiumCurrencyMax;

	[SerializeField]
	private int m_prestigeCurrencyMin;

	[SerializeField]
	private int m_prestigeCurrencyMax;

	[SerializeField]
	private int m_raidKeysCurrencyMin;

	[SerializeField]
	private int m_raidKeysCurrencyMax;

	[SerializeField]
	private int m_poisonMin;

	[SerializeField]
	private int m_poisonMax;

	/// <summary>
	/// Defender slots come two per rarity, each a float chance with an int min and max count. A
	/// slot becomes an option only when its max is above 0. Only the whole part of its chance
	/// counts toward MinimumMonsterCollectableRewards.
	/// </summary>
	[Header("Defenders")]
	[SerializeField]
	private float m_MonsterCommonChance;

	[SerializeField]
	private int m_MonsterCommonMin;

	[SerializeField]
	private int m_MonsterCommonMax;

	[SerializeField]
	private float m_MonsterCommon2Chance;

	[SerializeField]
	private int m_MonsterCommon2Min;

	[SerializeField]
	private int m_MonsterCommon2Max;

	[SerializeField]
	private float m_MonsterRareChance;

	[SerializeField]
	private int m_MonsterRareMin;

	[SerializeField]
	private int m_MonsterRareMax;

	[SerializeField]
	private float m_MonsterRare2Chance;

	[SerializeField]
	private int m_MonsterRare2Min;

	[SerializeField]
	private int m_MonsterRare2Max;

	[SerializeField]
	private float m_MonsterEpicChance;

	[SerializeField]
	private int m_MonsterEpicMin;

	[SerializeField]
	private int m_MonsterEpicMax;

	[SerializeField]
	private float m_MonsterEpic2Chance;

	[SerializeField]
	private int m_MonsterEpic2Min;

	[SerializeField]
	private int m_MonsterEpic2Max;

	/// <summary>
	/// Fixed-ID defender slots with their own count range. Each becomes an option with chance 1 and
	/// Rarity.None when its ID is non-empty and its max is above 0, but neither is counted in the
	/// minimum totals.
	/// </summary>
	[SerializeField]
	private string m_MonsterId;

	[SerializeField]
	private int m_MonsterIdMin;

	[SerializeField]
	private int m_MonsterIdMax;

	[SerializeField]
	private string m_MonsterId2;

	[SerializeField]
	private int m_MonsterId2Min;

	[SerializeField]
	private int m_MonsterId2Max;

	/// <summary>
	/// Trap slots mirror the defender layout. The bare float fields such as m_trapCommon are the
	/// slot chances: CreateListOfTrapRewardOptions passes them as Chance, and
	/// MinimumTrapCollectableRewards floors them.
	/// </summary>
	[Header("Traps")]
	[SerializeField]
	private float m_trapCommon;

	[SerializeField]
	private int m_trapCommonMin;

	[SerializeField]
	private int m_trapCommonMax;

	[SerializeField]
	private float m_trapCommon2;

	[SerializeField]
	private int m_trapCommon2Min;

	[SerializeField]
	private int m_trapCommon2Max;

	[SerializeField]
	private float m_trapRare;

	[SerializeField]
	private int m_trapRareMin;

	[SerializeField]
	private int m_trapRareMax;

	[SerializeField]
	private float m_trapRare2;

	[SerializeField]
	private int m_trapRare2Min;

	[SerializeField]
	private int m_trapRare2Max;

	[SerializeField]
	private float m_trapEpic;

	[SerializeField]
	private int m_trapEpicMin;

	[SerializeField]
	private int m_trapEpicMax;

	[SerializeField]
	private float m_trapEpic2;

	[SerializeField]
	private int m_trapEpic2Min;

	[SerializeField]
	private int m_trapEpic2Max;

	/// <summary>
	/// Fixed-ID trap slots, under the same rules as the fixed-ID defender slots.
	/// </summary>
	[SerializeField]
	private string m_trapId;

	[SerializeField]
	private int m_trapIdMin;

	[SerializeField]
	private int m_trapIdMax;

	[SerializeField]
	private string m_trapId2;

	[SerializeField]
	private int m_trapId2Min;

	[SerializeField]
	private int m_trapId2Max;

	/// <summary>
	/// Spell card slots follow the same layout, with m_spellCardCommon and its siblings used as the
	/// chances.
	/// </summary>
	[Header("SpellCards")]
	[SerializeField]
	private float m_spellCardCommon;

	[SerializeField]
	private int m_spellCardCommonMin;

	[SerializeField]
	private int m_spellCardCommonMax;

	[SerializeField]
	private float m_spellCardCommon2;

	[SerializeField]
	private int m_spellCardCommon2Min;

	[SerializeField]
	private int m_spellCardCommon2Max;

	[SerializeField]
	private float m_spellCardRare;

	[SerializeField]
	private int m_spellCardRareMin;

	[SerializeField]
	private int m_spellCardRareMax;

	[SerializeField]
	private float m_spellCardRare2;

	[SerializeField]
	private int m_spellCardRare2Min;

	[SerializeField]
	private int m_spellCardRare2Max;

	[SerializeField]
	private float m_spellCardEpic;

	[SerializeField]
	private int m_spellCardEpicMin;

	[SerializeField]
	private int m_spellCardEpicMax;

	[SerializeField]
	private float m_spellCardEpic2;

	[SerializeField]
	private int m_spellCardEpic2Min;

	[SerializeField]
	private int m_spellCardEpic2Max;

	/// <summary>
	/// Fixed-ID spell card slots. This m_spellCardId is passed as an option's ID and is not this
	/// definition's key, which comes from m_rewardId.
	/// </summary>
	[SerializeField]
	private string m_spellCardId;

	[SerializeField]
	private int m_spellCardIdMin;

	[SerializeField]
	private int m_spellCardIdMax;

	[SerializeField]
	private string m_spellCardId2;

	[SerializeField]
	private int m_spellCardId2Min;

	[SerializeField]
	private int m_spellCardId2Max;

	/// <summary>
	/// Event ranges have no chance and no ID: the GetEvent methods take the collectable ID from the
	/// caller and always use chance 1. There is one range per rarity, and a max of 0 turns that
	/// rarity off.
	/// </summary>
	[Header("Event Defenders")]
	[SerializeField]
	private int m_eventCardMonsterCommonMin;

	[SerializeField]
	private int m_eventCardMonsterCommonMax;

	[SerializeField]
	private int m_eventCardMonsterRareMin;

	[SerializeField]
	private int m_eventCardMonsterRareMax;

	[SerializeField]
	private int m_eventCardMonsterEpicMin;

	[SerializeField]
	private int m_eventCardMonsterEpicMax;

	/// <summary>
	/// Event trap ranges, read by GetEventTrapRewardOption under the same rules.
	/// </summary>
	[Header("Event Traps")]
	[SerializeField]
	private int m_eventCardTrapCommonMin;

	[SerializeField]
	private int m_eventCardTrapCommonMax;

	[SerializeField]
	private int m_eventCardTrapRareMin;

	[SerializeField]
	private int m_eventCardTrapRareMax;

	[SerializeField]
	private int m_eventCardTrapEpicMin;

	[SerializeField]
	private int m_eventCardTrapEpicMax;

	/// <summary>
	/// Event spell card ranges, read by GetEventSpellRewardOption under the same rules.
	/// </summary>
	[Header("Event SpellCards")]
	[SerializeField]
	private int m_eventCardSpellCommonMin;

	[SerializeField]
	private int m_eventCardSpellCommonMax;

	[SerializeField]
	private int m_eventCardSpellRareMin;

	[SerializeField]
	private int m_eventCardSpellRareMax;

	[SerializeField]
	private int m_eventCardSpellEpicMin;

	[SerializeField]
	private int m_eventCardSpellEpicMax;

	public override string ID
	{
		get
		{
			return this.m_rewardId;
		}
	}

	public double SoftCurrencyMin
	{
		get
		{
			return this.m_softCurrencyMin;
		}
	}

	public double SoftCurrencyMax
	{
		get
		{
			return this.m_softCurrencyMax;
		}
	}

	public double SoftCurrencyMinutesMin
	{
		get
		{
			return this.m_softCurrencyMinutesMin;
		}
	}

	public double SoftCurrencyMinutesMax
	{
		get
		{
			return this.m_softCurrencyMinutesMax;
		}
	}

	public int PremiumCurrencyMin
	{
		get
		{
			return this.m_premiumCurrencyMin;
		}
	}

	public int PremiumCurrencyMax
	{
		get
		{
			return this.m_premiumCurrencyMax;
		}
	}

	public int PrestigeCurrencyMin
	{
		get
		{
			return this.m_prestigeCurrencyMin;
		}
	}

	public int PrestigeCurrencyMax
	{
		get
		{
			return this.m_prestigeCurrencyMax;
		}
	}

	public int RaidKeysCurrencyMin
	{
		get
		{
			return this.m_raidKeysCurrencyMin;
		}
	}

	public int RaidKeysCurrencyMax
	{
		get
		{
			return this.m_raidKeysCurrencyMax;
		}
	}

	/// <summary>
	/// Exposes m_poisonMin and m_poisonMax under a Currency name.
	/// </summary>
	public int PoisonCurrencyMin
	{
		get
		{
			return this.m_poisonMin;
		}
	}

	public int PoisonCurrencyMax
	{
		get
		{
			return this.m_poisonMax;
		}
	}

	/// <summary>
	/// Total of the three categories' guaranteed counts; for example, monsters 2, traps 0 and spell
	/// cards 1 give 3.
	/// </summary>
	public int MinimumCollectableRewards
	{
		get
		{
			return this.MinimumMonsterCollectableRewards + this.MinimumTrapCollectableRewards + this.MinimumSpellCardCollectableRewards;
		}
	}

	/// <summary>
	/// Each rarity slot adds floor(chance) times its min. Chance 1.0 with min 2 adds 2. Chance 0.99
	/// adds nothing, however large its min. Chance 2.0 with min 3 adds 6. Max counts and the
	/// fixed-ID slots never enter this total.
	/// </summary>
	public int MinimumMonsterCollectableRewards
	{
		get
		{
			int num = Mathf.FloorToInt(this.m_MonsterCommonChance) * this.m_MonsterCommonMin + Mathf.FloorToInt(this.m_MonsterCommon2Chance) * this.m_MonsterCommon2Min;
			int num2 = Mathf.FloorToInt(this.m_MonsterRareChance) * this.m_MonsterRareMin + Mathf.FloorToInt(this.m_MonsterRare2Chance) * this.m_MonsterRare2Min;
			int num3 = Mathf.FloorToInt(this.m_MonsterEpicChance) * this.m_MonsterEpicMin + Mathf.FloorToInt(this.m_MonsterEpic2Chance) * this.m_MonsterEpic2Min;
			return num + num2 + num3;
		}
	}

	/// <summary>
	/// The same sum over the six trap slots, using their bare float chance fields.
	/// </summary>
	public int MinimumTrapCollectableRewards
	{
		get
		{
			int num = Mathf.FloorToInt(this.m_trapCommon) * this.m_trapCommonMin + Mathf.FloorToInt(this.m_trapCommon2) * this.m_trapCommon2Min;
			int num2 = Mathf.FloorToInt(this.m_trapRare) * this.m_trapRareMin + Mathf.FloorToInt(this.m_trapRare2) * this.m_trapRare2Min;
			int num3 = Mathf.FloorToInt(this.m_trapEpic) * this.m_trapEpicMin + Mathf.FloorToInt(this.m_trapEpic2) * this.m_trapEpic2Min;
			return num + num2 + num3;
		}
	}

	/// <summary>
	/// The same sum over the six spell card slots.
	/// </summary>
	public int MinimumSpellCardCollectableRewards
	{
		get
		{
			int num = Mathf.FloorToInt(this.m_spellCardCommon) * this.m_spellCardCommonMin + Mathf.FloorToInt(this.m_spellCardCommon2) * this.m_spellCardCommon2Min;
			int num2 = Mathf.FloorToInt(this.m_spellCardRare) * this.m_spellCardRareMin + Mathf.FloorToInt(this.m_spellCardRare2) * this.m_spellCardRare2Min;
			int num3 = Mathf.FloorToInt(this.m_spellCardEpic) * this.m_spellCardEpicMin + Mathf.FloorToInt(this.m_spellCardEpic2) * this.m_spellCardEpic2Min;
			return num + num2 + num3;
		}
	}

	/// <summary>
	/// Builds up to eight options in a fixed order: common, common 2, rare, rare 2, epic, epic 2,
	/// then the two fixed IDs. The result is an empty list when no slot qualifies. A new list of
	/// new options is made on each call.
	/// </summary>
	public List<RewardDefinition.CharacterRewardOption> CreateListOfCharacterRewardOptions()
	{
		List<RewardDefinition.CharacterRewardOption> list = new List<RewardDefinition.CharacterRewardOption>();
		// Only the max is checked: a slot with max above 0 is kept even when its chance or min is
		// 0.
		if (this.m_MonsterCommonMax > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(string.Empty, Rarity.Common, this.m_MonsterCommonMin, this.m_MonsterCommonMax, this.m_MonsterCommonChance, RewardDefinition.RewardOrigin.Definition));
		}
		if (this.m_MonsterCommon2Max > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(string.Empty, Rarity.Common, this.m_MonsterCommon2Min, this.m_MonsterCommon2Max, this.m_MonsterCommon2Chance, RewardDefinition.RewardOrigin.Definition));
		}
		if (this.m_MonsterRareMax > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(string.Empty, Rarity.Rare, this.m_MonsterRareMin, this.m_MonsterRareMax, this.m_MonsterRareChance, RewardDefinition.RewardOrigin.Definition));
		}
		if (this.m_MonsterRare2Max > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(string.Empty, Rarity.Rare, this.m_MonsterRare2Min, this.m_MonsterRare2Max, this.m_MonsterRare2Chance, RewardDefinition.RewardOrigin.Definition));
		}
		if (this.m_MonsterEpicMax > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(string.Empty, Rarity.Epic, this.m_MonsterEpicMin, this.m_MonsterEpicMax, this.m_MonsterEpicChance, RewardDefinition.RewardOrigin.Definition));
		}
		if (this.m_MonsterEpic2Max > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(string.Empty, Rarity.Epic, this.m_MonsterEpic2Min, this.m_MonsterEpic2Max, this.m_MonsterEpic2Chance, RewardDefinition.RewardOrigin.Definition));
		}
		// A fixed-ID slot needs a non-empty ID as well as a positive max. It gets chance 1
		// whatever else is set, and Rarity.None.
		if (!string.IsNullOrEmpty(this.m_MonsterId) && this.m_MonsterIdMax > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(this.m_MonsterId, Rarity.None, this.m_MonsterIdMin, this.m_MonsterIdMax, 1f, RewardDefinition.RewardOrigin.Definition));
		}
		if (!string.IsNullOrEmpty(this.m_MonsterId2) && this.m_MonsterId2Max > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(this.m_MonsterId2, Rarity.None, this.m_MonsterId2Min, this.m_MonsterId2Max, 1f, RewardDefinition.RewardOrigin.Definition));
		}
		return list;
	}

	/// <summary>
	/// Same slot order and rules as the defender list, applied to the trap fields.
	/// </summary>
	public List<RewardDefinition.CharacterRewardOption> CreateListOfTrapRewardOptions()
	{
		List<RewardDefinition.CharacterRewardOption> list = new List<RewardDefinition.CharacterRewardOption>();
		if (this.m_trapCommonMax > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(string.Empty, Rarity.Common, this.m_trapCommonMin, this.m_trapCommonMax, this.m_trapCommon, RewardDefinition.RewardOrigin.Definition));
		}
		if (this.m_trapCommon2Max > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(string.Empty, Rarity.Common, this.m_trapCommon2Min, this.m_trapCommon2Max, this.m_trapCommon2, RewardDefinition.RewardOrigin.Definition));
		}
		if (this.m_trapRareMax > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(string.Empty, Rarity.Rare, this.m_trapRareMin, this.m_trapRareMax, this.m_trapRare, RewardDefinition.RewardOrigin.Definition));
		}
		if (this.m_trapRare2Max > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(string.Empty, Rarity.Rare, this.m_trapRare2Min, this.m_trapRare2Max, this.m_trapRare2, RewardDefinition.RewardOrigin.Definition));
		}
		if (this.m_trapEpicMax > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(string.Empty, Rarity.Epic, this.m_trapEpicMin, this.m_trapEpicMax, this.m_trapEpic, RewardDefinition.RewardOrigin.Definition));
		}
		if (this.m_trapEpic2Max > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(string.Empty, Rarity.Epic, this.m_trapEpic2Min, this.m_trapEpic2Max, this.m_trapEpic2, RewardDefinition.RewardOrigin.Definition));
		}
		if (!string.IsNullOrEmpty(this.m_trapId) && this.m_trapIdMax > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(this.m_trapId, Rarity.None, this.m_trapIdMin, this.m_trapIdMax, 1f, RewardDefinition.RewardOrigin.Definition));
		}
		if (!string.IsNullOrEmpty(this.m_trapId2) && this.m_trapId2Max > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(this.m_trapId2, Rarity.None, this.m_trapId2Min, this.m_trapId2Max, 1f, RewardDefinition.RewardOrigin.Definition));
		}
		return list;
	}

	/// <summary>
	/// Same slot order and rules again, applied to the spell card fields.
	/// </summary>
	public List<RewardDefinition.CharacterRewardOption> CreateListOfSpellRewardOptions()
	{
		List<RewardDefinition.CharacterRewardOption> list = new List<RewardDefinition.CharacterRewardOption>();
		if (this.m_spellCardCommonMax > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(string.Empty, Rarity.Common, this.m_spellCardCommonMin, this.m_spellCardCommonMax, this.m_spellCardCommon, RewardDefinition.RewardOrigin.Definition));
		}
		if (this.m_spellCardCommon2Max > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(string.Empty, Rarity.Common, this.m_spellCardCommon2Min, this.m_spellCardCommon2Max, this.m_spellCardCommon2, RewardDefinition.RewardOrigin.Definition));
		}
		if (this.m_spellCardRareMax > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(string.Empty, Rarity.Rare, this.m_spellCardRareMin, this.m_spellCardRareMax, this.m_spellCardRare, RewardDefinition.RewardOrigin.Definition));
		}
		if (this.m_spellCardRare2Max > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(string.Empty, Rarity.Rare, this.m_spellCardRare2Min, this.m_spellCardRare2Max, this.m_spellCardRare2, RewardDefinition.RewardOrigin.Definition));
		}
		if (this.m_spellCardEpicMax > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(string.Empty, Rarity.Epic, this.m_spellCardEpicMin, this.m_spellCardEpicMax, this.m_spellCardEpic, RewardDefinition.RewardOrigin.Definition));
		}
		if (this.m_spellCardEpic2Max > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(string.Empty, Rarity.Epic, this.m_spellCardEpic2Min, this.m_spellCardEpic2Max, this.m_spellCardEpic2, RewardDefinition.RewardOrigin.Definition));
		}
		if (!string.IsNullOrEmpty(this.m_spellCardId) && this.m_spellCardIdMax > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(this.m_spellCardId, Rarity.None, this.m_spellCardIdMin, this.m_spellCardIdMax, 1f, RewardDefinition.RewardOrigin.Definition));
		}
		if (!string.IsNullOrEmpty(this.m_spellCardId2) && this.m_spellCardId2Max > 0)
		{
			list.Add(new RewardDefinition.CharacterRewardOption(this.m_spellCardId2, Rarity.None, this.m_spellCardId2Min, this.m_spellCardId2Max, 1f, RewardDefinition.RewardOrigin.Definition));
		}
		return list;
	}

	/// <summary>
	/// Returns an option only when the rarity asked for has an event max above 0; otherwise it
	/// returns null. Rarity.None, or any rarity other than Common, Rare and Epic, always gets null.
	/// collectableId is copied unchecked, so a null or empty one gives an option whose
	/// HasSpecifiedCharacter is false. For example, Rare with a rare min of 1 and max of 4 gives
	/// (id, Rare, 1, 4, chance 1, LTEReward).
	/// </summary>
	public RewardDefinition.CharacterRewardOption GetEventCharacterRewardOption(string collectableId, Rarity rarity)
	{
		if (this.m_eventCardMonsterCommonMax > 0 && rarity == Rarity.Common)
		{
			return new RewardDefinition.CharacterRewardOption(collectableId, Rarity.Common, this.m_eventCardMonsterCommonMin, this.m_eventCardMonsterCommonMax, 1f, RewardDefinition.RewardOrigin.LTEReward);
		}
		if (this.m_eventCardMonsterRareMax > 0 && rarity == Rarity.Rare)
		{
			return new RewardDefinition.CharacterRewardOption(collectableId, Rarity.Rare, this.m_eventCardMonsterRareMin, this.m_eventCardMonsterRareMax, 1f, RewardDefinition.RewardOrigin.LTEReward);
		}
		if (this.m_eventCardMonsterEpicMax > 0 && rarity == Rarity.Epic)
		{
			return new RewardDefinition.CharacterRewardOption(collectableId, Rarity.Epic, this.m_eventCardMonsterEpicMin, this.m_eventCardMonsterEpicMax, 1f, RewardDefinition.RewardOrigin.LTEReward);
		}
		return null;
	}

	/// <summary>
	/// The same rarity match over the event trap ranges, also returning null when the rarity has no
	/// positive max.
	/// </summary>
	public RewardDefinition.CharacterRewardOption GetEventTrapRewardOption(string collectableId, Rarity rarity)
	{
		if (this.m_eventCardTrapCommonMax > 0 && rarity == Rarity.Common)
		{
			return new RewardDefinition.CharacterRewardOption(collectableId, Rarity.Common, this.m_eventCardTrapCommonMin, this.m_eventCardTrapCommonMax, 1f, RewardDefinition.RewardOrigin.LTEReward);
		}
		if (this.m_eventCardTrapRareMax > 0 && rarity == Rarity.Rare)
		{
			return new RewardDefinition.CharacterRewardOption(collectableId, Rarity.Rare, this.m_eventCardTrapRareMin, this.m_eventCardTrapRareMax, 1f, RewardDefinition.RewardOrigin.LTEReward);
		}
		if (this.m_eventCardTrapEpicMax > 0 && rarity == Rarity.Epic)
		{
			return new RewardDefinition.CharacterRewardOption(collectableId, Rarity.Epic, this.m_eventCardTrapEpicMin, this.m_eventCardTrapEpicMax, 1f, RewardDefinition.RewardOrigin.LTEReward);
		}
		return null;
	}

	/// <summary>
	/// The same rarity match over the event spell card ranges, also returning null when the rarity
	/// has no positive max.
	/// </summary>
	public RewardDefinition.CharacterRewardOption GetEventSpellRewardOption(string collectableId, Rarity rarity)
	{
		if (this.m_eventCardSpellCommonMax > 0 && rarity == Rarity.Common)
		{
			return new RewardDefinition.CharacterRewardOption(collectableId, Rarity.Common, this.m_eventCardSpellCommonMin, this.m_eventCardSpellCommonMax, 1f, RewardDefinition.RewardOrigin.LTEReward);
		}
		if (this.m_eventCardSpellRareMax > 0 && rarity == Rarity.Rare)
		{
			return new RewardDefinition.CharacterRewardOption(collectableId, Rarity.Rare, this.m_eventCardSpellRareMin, this.m_eventCardSpellRareMax, 1f, RewardDefinition.RewardOrigin.LTEReward);
		}
		if (this.m_eventCardSpellEpicMax > 0 && rarity == Rarity.Epic)
		{
			return new RewardDefinition.CharacterRewardOption(collectableId, Rarity.Epic, this.m_eventCardSpellEpicMin, this.m_eventCardSpellEpicMax, 1f, RewardDefinition.RewardOrigin.LTEReward);
		}
		return null;
	}
}
