/*
 * Describes one limited-time offer event: event info, a bundle collection, leaderboards, and a
 * popup display frequency plus a FOMO card setup for each of four phases (start, middle,
 * second-to-last and last day). Nested serializable classes group these settings. Default builds
 * an instance with every reference field filled. Load overwrites an existing instance with a deep
 * copy of a template, creating fresh nested objects so later edits to one do not reach the other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LimitedTimeOfferDefinition : DatabaseDefinition
{
	/// <summary>
	/// Monster, Trap and SpellCard take single bits (1, 2 and 4), while All is 0 and Random is 100,
	/// outside those bits; the enum carries no Flags attribute.
	/// </summary>
	public enum LimitedTimeOfferType
	{
		Monster = 1 << 0,
		Trap = 1 << 1,
		SpellCard = 1 << 2,
		All = 0,
		Random = 100
	}

	public enum BundleRepeatType
	{
		Repeat,
		Ladder,
		Once,
		LadderReset,
	}

	public enum FomoOverrideType
	{
		Normal,
		AutoOverride,
		ManualOverride,
		Off,
	}

	/// <summary>
	/// Event-wide settings: length, version range, reward type and ID, and a header key plus popup,
	/// store section and icon IDs.
	/// </summary>
	[Serializable]
	public class EventInfo
	{
		public int EventLength = 0;
		public Versions VersionMin;
		public Versions VersionMax;

		public LimitedTimeOfferType RewardType;
		public string RewardID;
		public string EventHeaderKey;

		public string PopupID;
		public string StoreSectionID;
		public string IconID;
	}

	/// <summary>
	/// RepeatType applies to the whole bundle list, not to each bundle.
	/// </summary>
	[Serializable]
	public class BundleCollection
	{
		public BundleRepeatType RepeatType;

		public List<BundleData> Bundles;
	}

	[Serializable]
	public class BundleData
	{
		public bool IsUsed;

		public string ChestID;
		public string BundleHeaderKey;

		public string PopupID;
		public string StoreSectionID;
		public string IconID;
	}

	[Serializable]
	public class LeaderboardData
	{
		public bool IsUsed;

		public List<RewardTierData> RewardTiers;
	}

	/// <summary>
	/// One reward tier: a TopEmployeeTier number and whether that tier grants an event card.
	/// </summary>
	[Serializable]
	public class RewardTierData
	{
		public int TopEmployeeTier;
		public bool HasEventCard;
	}

	/// <summary>
	/// Card setup for one event phase: an override mode, plus a type and an ID for each of the
	/// common, rare and epic cards.
	/// </summary>
	[Serializable]
	public class FomoData
	{
		public FomoOverrideType OverrideType;
		public LimitedTimeOfferType CommonCardType;
		public string CommonCardID;
		public LimitedTimeOfferType RareCardType;
		public string RareCardID;
		public LimitedTimeOfferType EpicCardType;
		public string EpicCardID;

		/// <summary>
		/// Only the override mode is set, so the three card types start at 0 (All) and the three
		/// IDs start as null.
		/// </summary>
		public FomoData(FomoOverrideType OverrideType)
		{
			this.OverrideType = OverrideType;
		}
	}

	public override string ID { get { return m_eventID; } }

	public string EventID { get { return m_eventID; } set { m_eventID = value; } }

	public EventInfo EventData { get { return m_eventData; } set { m_eventData = value; } }

	public BundleCollection Bundles { get { return m_bundles; } set { m_bundles = value; } }

	public List<LeaderboardData> Leaderboards { get { return m_leaderboards; } set { m_leaderboards = value; } }

	public PopupDisplayFrequency StartDayFrequency { get { return m_startDayFrequency; } set { m_startDayFrequency = value; } }

	public FomoData StartDayFomo { get { return m_startDayFomo; } set { m_startDayFomo = value; } }

	public PopupDisplayFrequency MiddleDayFrequencys { get { return m_middleDayFrequencys; } set { m_middleDayFrequencys = value; } }

	public FomoData MiddleDayFomo { get { return m_middleDayFomo; } set { m_middleDayFomo = value; } }

	public PopupDisplayFrequency SecondToLastDayFrequency {  get { return m_secondToLastDayFrequency; } set { m_secondToLastDayFrequency = value; } }

	public FomoData SecondToLastDayFomo { get { return m_secondToLastDayFomo; } set { m_secondToLastDayFomo = value; } }

	public PopupDisplayFrequency LastDayFrequency { get { return m_lastDayFrequency; } set { m_lastDayFrequency = value; } }

	public FomoData LastDayFomo { get { return m_lastDayFomo; } set { m_lastDayFomo = value; } }

	/// <summary>
	/// Event data, bundles and leaderboards have no initializer, so on a plain new instance they
	/// stay null until deserialization, Default or Load sets them.
	/// </summary>
	[SerializeField]
	private string m_eventID;
	[SerializeField]
	private EventInfo m_eventData;
	[SerializeField]
	private BundleCollection m_bundles;
	[SerializeField]
	private List<LeaderboardData> m_leaderboards;
	/// <summary>
	/// Unlike the other frequencies this field has no initializer, so it starts at value 0 of
	/// PopupDisplayFrequency, whereas Default sets it to Never.
	/// </summary>
	[SerializeField]
	private PopupDisplayFrequency m_middleDayFrequencys;

	[SerializeField]
	private PopupDisplayFrequency m_startDayFrequency = PopupDisplayFrequency.FirstEventSession;
	[SerializeField]
	private FomoData m_startDayFomo = new FomoData(FomoOverrideType.Normal);

	[SerializeField]
	private FomoData m_middleDayFomo = new FomoData(FomoOverrideType.Normal);

	[SerializeField]
	private PopupDisplayFrequency m_secondToLastDayFrequency = PopupDisplayFrequency.FirstEventSession;
	[SerializeField]
	private FomoData m_secondToLastDayFomo = new FomoData(FomoOverrideType.Normal);

	/// <summary>
	/// The last day starts with AutoOverride and EverySession, while the other phases use Normal
	/// and the start and second-to-last days use FirstEventSession; Default assigns the same
	/// values.
	/// </summary>
	[SerializeField]
	private FomoData m_lastDayFomo = new FomoData(FomoOverrideType.AutoOverride);
	[SerializeField]
	private PopupDisplayFrequency m_lastDayFrequency = PopupDisplayFrequency.EverySession;

	/// <summary>
	/// Fills every reference field, including empty bundle and leaderboard lists and an empty event
	/// ID, so callers can edit the result without null checks; the middle day is set to Never.
	/// </summary>
	public static LimitedTimeOfferDefinition Default()
	{
		LimitedTimeOfferDefinition newDef = new LimitedTimeOfferDefinition()
		{
			m_eventID = string.Empty,
			m_eventData = new EventInfo(),
			m_bundles = new BundleCollection()
			{
				Bundles = new List<BundleData>(),
			},
			m_leaderboards = new List<LeaderboardData>(),

			m_startDayFrequency = PopupDisplayFrequency.FirstEventSession,
			m_startDayFomo = new FomoData(FomoOverrideType.Normal),

			m_middleDayFrequencys = PopupDisplayFrequency.Never,
			m_middleDayFomo = new FomoData(FomoOverrideType.Normal),
		
			m_secondToLastDayFrequency = PopupDisplayFrequency.FirstEventSession,
			m_secondToLastDayFomo = new FomoData(FomoOverrideType.Normal),
		
			m_lastDayFrequency = PopupDisplayFrequency.EverySession,
			m_lastDayFomo = new FomoData(FomoOverrideType.AutoOverride),
		};

		return newDef;
	}

	/// <summary>
	/// Copies the template into newly created nested objects. The template's event data, bundle
	/// collection and its list, leaderboard list, each board's tier list and all four FOMO objects
	/// must be non-null, or a NullReferenceException is thrown partway through.
	/// </summary>
	public void Load(LimitedTimeOfferDefinition template)
	{
		m_eventID = template.EventID;
		m_startDayFrequency = template.StartDayFrequency;
		m_middleDayFrequencys = template.MiddleDayFrequencys;
		m_secondToLastDayFrequency = template.SecondToLastDayFrequency;
		m_lastDayFrequency = template.LastDayFrequency;

		// A new EventInfo is made rather than sharing the template's, so editing this definition's
		// event data leaves the template unchanged.
		m_eventData = new EventInfo();
		m_eventData.EventLength = template.m_eventData.EventLength;
		m_eventData.RewardID = template.m_eventData.RewardID;
		m_eventData.RewardType = template.m_eventData.RewardType;
		m_eventData.VersionMax = template.m_eventData.VersionMax;
		m_eventData.VersionMin = template.m_eventData.VersionMin;
		m_eventData.IconID = template.m_eventData.IconID;
		m_eventData.PopupID = template.m_eventData.PopupID;
		m_eventData.StoreSectionID = template.m_eventData.StoreSectionID;
		m_eventData.EventHeaderKey = template.m_eventData.EventHeaderKey;

		m_bundles = new BundleCollection();
		m_bundles.RepeatType = template.Bundles.RepeatType;
		m_bundles.Bundles = new List<BundleData>();
		// Each bundle is rebuilt, so three template bundles give three new BundleData objects with
		// the same keys and IDs.
		for(int i = 0; i < template.Bundles.Bundles.Count; i++)
		{
			BundleData newBundle = new BundleData();
			newBundle.BundleHeaderKey = template.Bundles.Bundles[i].BundleHeaderKey;
			newBundle.ChestID = template.Bundles.Bundles[i].ChestID;
			newBundle.IsUsed = template.Bundles.Bundles[i].IsUsed;
			newBundle.BundleHeaderKey = template.Bundles.Bundles[i].BundleHeaderKey;
			newBundle.PopupID = template.Bundles.Bundles[i].PopupID;
			newBundle.IconID = template.Bundles.Bundles[i].IconID;
			newBundle.StoreSectionID = template.Bundles.Bundles[i].StoreSectionID;
			m_bundles.Bundles.Add(newBundle);
		}

		m_leaderboards = new List<LeaderboardData>();
		// Leaderboards are copied two levels deep: each board and each of its tiers becomes a new
		// object.
		for(int i = 0; i < template.Leaderboards.Count; i++)
		{
			LeaderboardData newBoard = new LeaderboardData();
			newBoard.IsUsed = template.Leaderboards[i].IsUsed;
			newBoard.RewardTiers = new List<RewardTierData>();
			for(int j = 0; j < template.Leaderboards[i].RewardTiers.Count; j++)
			{
				RewardTierData newTier = new RewardTierData();
				newTier.HasEventCard = template.Leaderboards[i].RewardTiers[j].HasEventCard;
				newTier.TopEmployeeTier = template.Leaderboards[i].RewardTiers[j].TopEmployeeTier;
				newBoard.RewardTiers.Add(newTier);
			}
			m_leaderboards.Add(newBoard);
		}

		// Each phase gets its own FomoData through CopyFomo, so the four card setups are never
		// shared with the template.
		m_startDayFomo = CopyFomo(template.m_startDayFomo);
		m_middleDayFomo = CopyFomo(template.m_middleDayFomo);
		m_secondToLastDayFomo = CopyFomo(template.m_secondToLastDayFomo);
		m_lastDayFomo = CopyFomo(template.m_lastDayFomo);
	}

	/// <summary>
	/// Builds a new FomoData with the template's override mode and all six card types and IDs;
	/// template must be non-null.
	/// </summary>
	private FomoData CopyFomo(FomoData template)
	{
		return new FomoData(template.OverrideType)
		{	CommonCardID = template.CommonCardID,
			CommonCardType = template.CommonCardType,
			EpicCardID = template.EpicCardID,
			EpicCardType = template.EpicCardType,
			RareCardID = template.RareCardID,
			RareCardType = template.RareCardType,
		};
	}
}
