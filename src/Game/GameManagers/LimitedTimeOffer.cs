using System;

/// <summary>
/// One limited time offer as shown to the player: an event's inbox message tied to a store product, with the bundle
/// the player is offered now, the day of the event it is on, and its end time (the message's expiry, on the server clock).
/// Made by LimitedTimeOfferFactory; LoadForRewardUntracked makes one that only carries an event's reward.
/// </summary>
public class LimitedTimeOffer
{
    public class PurchaseState
    {
        private readonly bool m_hasBeenPurchased;
        private readonly int m_lastPurchasedBundleIndex;

        public PurchaseState(bool hasBeenPurchased, int lastPurchasedBundleIndex)
        {
            m_hasBeenPurchased = hasBeenPurchased;
            m_lastPurchasedBundleIndex = lastPurchasedBundleIndex;
        }

        public bool HasBeenPurchased { get { return m_hasBeenPurchased; } }
        public int LastPurchasedBundleIndex { get { return m_lastPurchasedBundleIndex; } }
    }

    private string m_productId;
    private string m_eventId;
    private string m_guid;
    private DateTime m_startTime = DateTime.MinValue;
    private DateTime m_endTime = DateTime.MinValue;
    private bool m_consumable;
    private int m_daysPast = -1;
    private string m_bundleName;
    private int m_leaderboardIndex = -1;
    private PurchaseState m_purchaseState = new PurchaseState(false, -1);
    private PopupDisplayFrequency m_displayFrequency = PopupDisplayFrequency.Never;
    private LimitedTimeOfferDefinition.EventInfo m_eventData;
    private LimitedTimeOfferDefinition.BundleData m_bundleData;
    private LimitedTimeOfferDefinition.FomoData m_fomoData;
    private LimitedTimeOfferFactory.LeaderboardReward m_leaderboardReward;

    public string ProductId { get { return m_productId; } }
    public string EventID { get { return m_eventId; } }
    public string GUID { get { return m_guid; } }

    /// <summary>When the event began: its end less the event's length in days.</summary>
    public DateTime StartTime { get { return m_startTime; } }
    public DateTime EndTime { get { return m_endTime; } }

    public bool Consumable { get { return m_consumable; } }
    public string BundleName { get { return m_bundleName; } }
    public int LeaderboardIndex { get { return m_leaderboardIndex; } }
    public PopupDisplayFrequency DisplayFrequency { get { return m_displayFrequency; } }
    public LimitedTimeOfferDefinition.EventInfo EventData { get { return m_eventData; } }
    public LimitedTimeOfferDefinition.BundleData BundleData { get { return m_bundleData; } }
    public LimitedTimeOfferDefinition.FomoData FomoData { get { return m_fomoData; } }

    public bool HasBeenPurchased { get { return m_purchaseState.HasBeenPurchased; } }

    public bool IsFirstTimeOffer
    {
        get { return m_productId == LimitedTimeOfferManager.FTO_PRODUCT_ID || m_eventId == LimitedTimeOfferManager.FTO_EVENT_ID; }
    }

    /// <summary>True when the offer's event grants its reward card in the leaderboard tournament's prize tiers.</summary>
    public bool HasTournamentRewards
    {
        get
        {
            return m_leaderboardReward != null && m_leaderboardReward.RewardTierData != null && m_leaderboardReward.RewardTierData.Count > 0;
        }
    }

    /// <summary>Seconds left until the end time on the server clock, never below 0.</summary>
    public double SecondsRemaining
    {
        get { return Math.Max(0.0, (m_endTime - DKCTime.GetCurrentServerTime()).TotalSeconds); }
    }

    public bool IsExpired
    {
        get { return DKCTime.GetCurrentServerTime() >= m_endTime; }
    }

    public LimitedTimeOffer Load(string productId, string category, string eventId, string guid, DateTime expiryDate, bool consumable, int daysPast, string bundleName, int leaderboardIndex, PurchaseState purchaseState, PopupDisplayFrequency displayFrequency, LimitedTimeOfferDefinition.EventInfo eventData, LimitedTimeOfferDefinition.BundleData bundleData, LimitedTimeOfferDefinition.FomoData fomoData, LimitedTimeOfferFactory.LeaderboardReward leaderboardReward)
    {
        m_productId = productId;
        m_eventId = eventId;
        m_guid = guid;
        m_endTime = expiryDate;
        m_consumable = consumable;
        m_daysPast = daysPast;
        m_bundleName = bundleName;
        m_leaderboardIndex = leaderboardIndex;
        m_purchaseState = purchaseState ?? new PurchaseState(false, -1);
        m_displayFrequency = displayFrequency;
        m_eventData = eventData;
        m_bundleData = bundleData;
        m_fomoData = fomoData;
        m_leaderboardReward = leaderboardReward;

        double eventDays = eventData != null ? eventData.EventLength : 0;
        TimeSpan eventLength = TimeSpan.FromDays(eventDays);
        m_startTime = expiryDate - DateTime.MinValue > eventLength ? expiryDate - eventLength : DateTime.MinValue;

        return this;
    }

    /// <summary>An offer that only carries an event's reward (for a chest's featured card), with no product, bundle or time of its own.</summary>
    public LimitedTimeOffer LoadForRewardUntracked(string eventId, LimitedTimeOfferDefinition.EventInfo eventData)
    {
        m_eventId = eventId;
        m_eventData = eventData;
        return this;
    }

    /// <summary>The funnel version the offer's tracking is sent under: the day of the event the player is on, or -1 (none).</summary>
    public int GetTrackingFunnelVersionOverride()
    {
        return m_daysPast >= 0 ? m_daysPast : -1;
    }

    public string GetCTAEventImpressionName()
    {
        return GetCTAEventImpressionName(m_eventId, m_bundleName);
    }

    /// <summary>The name an offer's impressions and conversions are counted under: its event and the bundle shown.</summary>
    public static string GetCTAEventImpressionName(string eventId, string bundleName)
    {
        if (string.IsNullOrEmpty(bundleName))
        {
            return eventId;
        }

        return string.Format("{0}_{1}", eventId, bundleName);
    }

    public override string ToString()
    {
        return string.Format("LimitedTimeOffer(event {0}, product {1}, bundle {2}, ends {3:u})", m_eventId, m_productId, m_bundleName, m_endTime);
    }
}
