/*
 * Builds LimitedTimeOffer objects by joining three sources for an event: its definition from the
 * manager's database, its store product from the catalogue, and its inbox message. It then chooses
 * a bundle tier, a popup frequency, FOMO data and a leaderboard reward for the current event day.
 * Initialize must run first, because every lookup uses the manager, store and time service it
 * caches. The public getters route through GetOffer into CreateLimitedTimeOffer, which returns
 * null when an offer cannot be built or is not yet due. Today's offers are rebuilt into one shared
 * list on each request, and tracking funnel events are sent during the rebuild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;
using MelriLor.PCubed.Services;
using MelriLor.Store;

public class LimitedTimeOfferFactory : MonoBehaviour, IProfileDelegate
{
    /// <summary>
    /// Read as minutes. An offer or leaderboard period must extend more than this far past the
    /// relevant start time to count as overlapping.
    /// </summary>
    public const double LEADERBOARD_MIN_OVERLAP = 30.0;

    public const double REFRESH_SECONDS = 5.0;

    /// <summary>
    /// Pairs the definition bundle at a tier with the store Purchasing entry at the same index,
    /// plus that entry's name.
    /// </summary>
    public class EventBundleData
    {
        public string BundleName;
        public LimitedTimeOfferDefinition.BundleData BundleData;
        public Purchasing PurchaseData;
    }

    /// <summary>
    /// The event's reward ID and type, with only the leaderboard tiers that carry an event card.
    /// </summary>
    public class LeaderboardReward
    {
        public string RewardID;
        public LimitedTimeOfferDefinition.LimitedTimeOfferType RewardType;
        public List<LimitedTimeOfferDefinition.RewardTierData> RewardTierData;
    }

    /// <summary>
    /// Holds one override slot per rarity, indexed by casting Rarity to int. The array is sized to
    /// Epic + 1, and the constructor fills every slot, so Common, Rare and Epic never return null.
    /// </summary>
    public class FomoRewardOverrides
    {
        public FomoRewardOverride[] Overrides;

        public LimitedTimeOffer Offer;

        public FomoRewardOverride Common { get { return Overrides[(int)Rarity.Common]; } }
        public FomoRewardOverride Rare { get { return Overrides[(int)Rarity.Rare]; } }
        public FomoRewardOverride Epic { get { return Overrides[(int)Rarity.Epic]; } }

        public FomoRewardOverrides()
        {
            Overrides = new FomoRewardOverride[(int)Rarity.Epic + 1];
            for (int i = 0; i < (int)Rarity.Epic + 1; ++i)
            {
                Overrides[i] = new FomoRewardOverride();
            }
        }
    }

    /// <summary>
    /// A slot can keep a null Collectable and empty ID when the FOMO mode does not fill it. Offer
    /// is still set on every slot.
    /// </summary>
    public class FomoRewardOverride
    {
        public LimitedTimeOfferDefinition.LimitedTimeOfferType CollectableType;
        public ICollectable Collectable;

        public string CollectableId;

        public LimitedTimeOffer Offer;
    }

    private LimitedTimeOfferManager m_ltoManager;
    private StoreManager m_storeManager;
    private LeaderboardEventManager m_leaderboardEventManager;
    private TimeService m_timeService;

    /// <summary>
    /// The same list instance is cleared and refilled on each refresh and handed out directly. A
    /// caller holding it sees its contents change on the next refresh.
    /// </summary>
    private List<LimitedTimeOffer> m_cachedMessages = new List<LimitedTimeOffer>();
    private DateTime m_lastRefresh = DateTime.MinValue;

    public double SecondsSinceLastRefresh
    {
        get
        {
            // Measured against the time service's computed server time, not the device clock.
            return (m_timeService.ComputedCurrentServerTime - m_lastRefresh).TotalSeconds;
        }
    }

    /// <summary>
    /// Must be called before any other member. Only the manager is supplied; the store, leaderboard
    /// and time services are fetched from global accessors.
    /// </summary>
    public void Initialize(LimitedTimeOfferManager manager)
    {
        m_ltoManager = manager;
        m_storeManager = Singleton<StoreManager>.Instance;
        m_leaderboardEventManager = ManagerCollection.Get<LeaderboardEventManager>();
        m_timeService = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<TimeService>();
    }

    /// <summary>
    /// Rebuilds the cache on every call, with no throttling here, and returns the shared list
    /// rather than a copy.
    /// </summary>
    public List<LimitedTimeOffer> GetTodaysOffers()
    {
        RefreshTodaysMessagesCache();
        return m_cachedMessages;
    }

    public List<LimitedTimeOffer> GetOffersForLeaderboard(TopEmployeeEvent lbEvent)
    {
        // Leaderboard start is its end timestamp minus EventDuration seconds.
        DateTime leaderboardStartTime = SubtractTime(lbEvent.EventEndTimestamp.ToDateTime(), lbEvent.EventDuration);

        // Copies the list so that removals do not alter the shared cache.
        List<LimitedTimeOffer> offers = new List<LimitedTimeOffer>(GetTodaysOffers());
        for (int i = 0; i < offers.Count; ++i)
        {
            LimitedTimeOffer offer = offers[i];
            // Example: the leaderboard starts at 12:00. An offer ending at 12:20 overlaps 20
            // minutes and is dropped; one ending at 13:00 is kept.
            if ((offer.EndTime - leaderboardStartTime).TotalMinutes < LEADERBOARD_MIN_OVERLAP)
            {
                // Decrementing i makes the element that shifted into slot i get checked next.
                offers.RemoveAt(i--);
            }
        }

        return offers;
    }

    /// <summary>
    /// Parameters left at -1 (and def left null) are derived inside. The checks run cheapest first,
    /// and any failure returns null.
    /// </summary>
    private LimitedTimeOffer CreateLimitedTimeOffer(IInboxMessage message, StoreProduct storeProduct, string productID, string eventID, int lastPurchasedBundleIndex = -1, int leaderboardIndex = -1, int leaderboardTier = -1, int bundleTier = -1, int daysPast = -1, LimitedTimeOfferDefinition def = null)
    {
        if (message.HasExpired()) { return null; }

        // With no database loaded, def stays null and the method returns null.
        if (def == null && m_ltoManager.Database != null)
        {
            def = m_ltoManager.Database.GetDefinitionByStringId(eventID, true);
        }

        if (def == null) { return null; }

        if (!MeetsVersionRequirements(def)) { return null; }

        //If someone didn't pass daysPast in, try to calculate it
        if (daysPast < 0) { daysPast = GetDaysPast(message,def); }

        // Only exactly -1 triggers the stored-purchase lookup. Other negative values pass through
        // as "not purchased".
        if (lastPurchasedBundleIndex == -1)
        {
            LimitedTimeOfferManager.PurchaseInfo eventInfo = m_ltoManager.GetEventPurchasedInfo(def.EventID);
            if (eventInfo != null)
            {
                lastPurchasedBundleIndex = eventInfo.LastPurchasedBundleIndex;
            }
        }

        // May still be -1 afterwards if no leaderboard overlaps this event.
        if (leaderboardIndex < 0)
        {
            leaderboardIndex = GetLeaderboardIndex(def, message);
        }

        // The tier is derived from stored purchase info, not from lastPurchasedBundleIndex. Null
        // bundle data, for example a Once bundle already bought, gives a null bundle name.
        EventBundleData bundleData = GetEventBundleData(storeProduct, bundleTier, def);

        LimitedTimeOffer offer = new LimitedTimeOffer().Load(productID, storeProduct.Category, eventID, message.GUID, message.ExpiryDate, storeProduct.Consumable, daysPast, bundleData == null ? null : bundleData.BundleName, leaderboardIndex, GetPurchasedState(lastPurchasedBundleIndex), GetDisplayFrequency(def, daysPast), def.EventData, bundleData == null ? null : bundleData.BundleData, GetFomoData(def, daysPast), GetLeaderboardReward(eventID, leaderboardIndex));

        // Allows one minute of slack, so an offer starting just ahead of server time is accepted
        // and anything later is rejected.
        DateTime latestStartTime = m_timeService.ComputedCurrentServerTime.AddMinutes(1.0);
        if (offer.StartTime > latestStartTime)
        {
            return null;
        }

        return offer;
    }

    /// <summary>
    /// Both version bounds are inclusive: a comparison result of 0 passes either check. The method
    /// also rejects events whose reward collectable cannot be found.
    /// </summary>
    public bool MeetsVersionRequirements(LimitedTimeOfferDefinition def)
    {
        //versions are checked in the order they appear on the def

        Versions versionMin = def.EventData.VersionMin;
        Versions versionMax = def.EventData.VersionMax;

        if (versionMin != Versions.Undefined)
        {
            int result = SingletonBehaviour<MelriLor.Core.Application>.Instance.CompareApplicationVersion(versionMin.ToDescriptionString());

            //less than 0 means that ours is behind. so return false
            if (result < 0)
            {
                return false;
            }
        }

        if (versionMax != Versions.Undefined)
        {
            int result = SingletonBehaviour<MelriLor.Core.Application>.Instance.CompareApplicationVersion(versionMax.ToDescriptionString());

            //greater than 0 means that ours ahead. so return false
            if (result > 0)
            {
                return false;
            }
        }

        // A null or empty reward ID skips the collectable check entirely.
        string rewardId = def.EventData.RewardID;

        if (rewardId != null && rewardId.Length > 0)
        {
            ICollectable collectable = ICollectableUtils.GetCollectable(def.EventData.RewardType, rewardId);
            if (collectable == null)
            {
                DKCLog.Error("Event {0} invalid as it's missing Collectable {1} in database", def.EventID, rewardId);
                return false;
            }
        }

        return true;
    }

    private LimitedTimeOffer.PurchaseState GetPurchasedState(int lastPurchasedBundleIndex)
    {
        // Any non-negative index means purchased. For example, -1 yields (false, -1).
        return new LimitedTimeOffer.PurchaseState(lastPurchasedBundleIndex >= 0, lastPurchasedBundleIndex);
    }

    /// <summary>
    /// Returns null when the product has no mapped event or when GetOffer fails.
    /// </summary>
    public LimitedTimeOffer GetOfferByProductID(string productId)
    {
        string eventID = null;
        if (!m_ltoManager.ProductIDToEventID.TryGetValue(productId, out eventID))
        {
            return null;
        }

        return GetOffer(eventID, productId);
    }

    public LimitedTimeOffer GetOfferByEventID(string eventID, int daysPast = -1)
    {
        string productID = null;
        if (!m_ltoManager.EventIDToProductID.TryGetValue(eventID, out productID))
        {
            return null;
        }

        return GetOffer(eventID, productID, daysPast);
    }

    /// <summary>
    /// Unmapped IDs are logged and skipped. Null results from GetOffer are still added, so the list
    /// can contain nulls.
    /// </summary>
    public List<LimitedTimeOffer> GetOffersByEventID(ICollection<string> eventIDs)
    {
        var offers = new List<LimitedTimeOffer>();

        foreach (string eventID in eventIDs)
        {
            string productID = null;
            if (!m_ltoManager.EventIDToProductID.TryGetValue(eventID, out productID))
            {
                DKCLog.Error("Could not get Offer from ID {0}", eventID);
                continue;
            }
            offers.Add(GetOffer(eventID, productID));
        }

        return offers;
    }

    /// <summary>
    /// Both the catalogue product and the inbox message must exist; otherwise the result is null.
    /// daysPast is passed through, where -1 means "compute from expiry".
    /// </summary>
    public LimitedTimeOffer GetOffer(string eventID, string productID, int daysPast = -1)
    {
        StoreProduct storeProduct = null;
        if (!m_storeManager.Catalogue.TryGetProduct(productID, out storeProduct) || storeProduct == null)
        {
            return null;
        }

        IInboxMessage message = null;
        if (!m_ltoManager.EventIDToInboxMessages.TryGetValue(eventID, out message) || message == null)
        {
            return null;
        }

        return CreateLimitedTimeOffer(message, storeProduct, productID, eventID, daysPast: daysPast);
    }

    /// <summary>
    /// Rebuilds the cache, then picks the latest StartTime. Ties keep the earlier entry, and an
    /// empty cache yields null.
    /// </summary>
    public LimitedTimeOffer GetMostRecentOffer()
    {
        RefreshTodaysMessagesCache();

        LimitedTimeOffer mostRecent = null;

        for (int i = 0; i < m_cachedMessages.Count; i++)
        {
            if (mostRecent == null || m_cachedMessages[i].StartTime > mostRecent.StartTime)
            {
                mostRecent = m_cachedMessages[i];
            }
        }

        return mostRecent;
    }

    /// <summary>
    /// Walks every product-to-event mapping and keeps only offers that could be built.
    /// </summary>
    private void RefreshTodaysMessagesCache()
    {
        m_cachedMessages.Clear();

        foreach (var kvp in m_ltoManager.ProductIDToEventID)
        {
            string eventID = kvp.Value;
            string productID = kvp.Key;

            LimitedTimeOffer message = GetOffer(eventID, productID);
            if (message != null)
            {
                m_cachedMessages.Add(message);

                // Both LTEAcquire and LTEFOMO are sent again on every refresh, for each live offer
                // with a reward ID.
                if(!message.IsExpired && !string.IsNullOrEmpty(message.EventData.RewardID))
                {
                    int funnelVersion = message.GetTrackingFunnelVersionOverride();
                    Singleton<Tracking>.Instance.SendFunnelEvent(FunnelData.FunnelType.LTEAcquire, 0, 0, message.EventData.RewardID, funnelVersion);
                    Singleton<Tracking>.Instance.SendFunnelEvent(FunnelData.FunnelType.LTEFOMO, 0, 0, message.EventData.RewardID, funnelVersion);
                }
            }
        }
    }

    /// <summary>
    /// A negative index is re-derived from the event's inbox message. Null is returned when the
    /// definition, message or overlapping leaderboard is missing, or when that leaderboard is
    /// unused.
    /// </summary>
    public LeaderboardReward GetLeaderboardReward(string eventID, int leaderboardIndex)
    {
        var def = m_ltoManager.Database.GetDefinitionByStringId(eventID, true);
        if (def == null)
        {
            return null;
        }

        if (leaderboardIndex < 0)
        {
            IInboxMessage message = null;
            if (!m_ltoManager.EventIDToInboxMessages.TryGetValue(eventID, out message))
            {
                return null;
            }

            leaderboardIndex = GetLeaderboardIndex(def, message);

            if (leaderboardIndex < 0)
            {
                return null;
            }
        }

        // A non-negative index passed in is used as is, so it must be below Leaderboards.Count.
        // Derived indices are already clamped to that range.
        LimitedTimeOfferDefinition.LeaderboardData leaderboardData = def.Leaderboards[leaderboardIndex];
        if (leaderboardData.IsUsed)
        {
            LeaderboardReward reward = new LeaderboardReward();
            reward.RewardID = def.EventData.RewardID;
            reward.RewardType = def.EventData.RewardType;
            reward.RewardTierData = new List<LimitedTimeOfferDefinition.RewardTierData>();
            PopulateLeaderboardRewardTiers(reward.RewardTierData, leaderboardData);
            return reward;
        }

        return null;
    }

    /// <summary>
    /// Keeps only tiers with HasEventCard, in their original order. The target list is cleared
    /// first.
    /// </summary>
    private void PopulateLeaderboardRewardTiers(List<LimitedTimeOfferDefinition.RewardTierData> list, LimitedTimeOfferDefinition.LeaderboardData leaderboard)
    {
        list.Clear();
        for (int i = 0; i < leaderboard.RewardTiers.Count; ++i)
        {
            if (leaderboard.RewardTiers[i].HasEventCard)
            {
                list.Add(leaderboard.RewardTiers[i]);
            }
        }
    }

    /// <summary>
    /// Produces one reward per mapped event whose derived leaderboard is used. Events with no
    /// overlap are skipped.
    /// </summary>
    public List<LeaderboardReward> GetCurrentLeaderboardRewards()
    {
        var leaderboardRewards = new List<LeaderboardReward>();

        foreach (var kvp in m_ltoManager.EventIDToProductID)
        {
            string eventID = kvp.Key;

            LeaderboardReward reward = GetLeaderboardReward(eventID, -1);
            if (reward != null)
            {
                leaderboardRewards.Add(reward);
            }
        }

        return leaderboardRewards;
    }

    /// <summary>
    /// Example with EventLength 7: day 0 uses the start value, days 1–4 middle, day 5
    /// second-to-last, and day 6 or later last. A negative day gives Never.
    /// </summary>
    private PopupDisplayFrequency GetDisplayFrequency(LimitedTimeOfferDefinition definition, int day)
    {
        if(day < 0)
        {
            return PopupDisplayFrequency.Never;
        }
        else if(day == 0)
        {
            return definition.StartDayFrequency;
        }
        else if (day < definition.EventData.EventLength - 2)
        {
            return definition.MiddleDayFrequencys;
        }
        else if (day < definition.EventData.EventLength - 1)
        {
            return definition.SecondToLastDayFrequency;
        }

        return definition.LastDayFrequency;
    }

    private LimitedTimeOfferDefinition.FomoData GetFomoData(LimitedTimeOfferDefinition definition, int day)
    {
        // Unlike display frequency, a negative day falls back to start-day FOMO data instead of
        // none.
        if (day < 0)
        {
            return definition.StartDayFomo;
        }
        else if (day == 0)
        {
            return definition.StartDayFomo;
        }
        else if (day < definition.EventData.EventLength - 2)
        {
            return definition.MiddleDayFomo;
        }
        else if (day < definition.EventData.EventLength - 1)
        {
            return definition.SecondToLastDayFomo;
        }

        return definition.LastDayFomo;
    }

    /// <summary>
    /// Returns null for a negative index or an empty bundle list. Indices past the end clamp to the
    /// last bundle, for example index 5 with 3 bundles gives bundle 2.
    /// </summary>
    private LimitedTimeOfferDefinition.BundleData GetBundleData(int index, LimitedTimeOfferDefinition definition)
    {
        if (index < 0 || definition.Bundles.Bundles.Count == 0)
        {
            return null;
        }

        return definition.Bundles.Bundles[Mathf.Min(index, definition.Bundles.Bundles.Count - 1)];
    }

    /// <summary>
    /// Reads the stored last purchase, defaulting to -1 when the event has no purchase info.
    /// </summary>
    private int GetBundleTier(StoreProduct product, LimitedTimeOfferDefinition def)
    {
        int lastPurchasedIndex = -1;

        LimitedTimeOfferManager.PurchaseInfo eventInfo = m_ltoManager.GetEventPurchasedInfo(def.EventID);
        if (eventInfo != null)
        {
            lastPurchasedIndex = eventInfo.LastPurchasedBundleIndex;
        }

        return GetBundleTier(product, def, lastPurchasedIndex);
    }

    /// <summary>
    /// Repeat always uses the spend-based pick. Ladder steps past the last purchase, or uses the
    /// spend-based pick before any purchase. Once offers only before any purchase. LadderReset
    /// steps from the last purchase, starting at 0 when none exists. Any other type yields -1.
    /// </summary>
    private int GetBundleTier(StoreProduct product, LimitedTimeOfferDefinition def, int lastPurchasedIndex)
    {
        switch (def.Bundles.RepeatType)
        {
            case LimitedTimeOfferDefinition.BundleRepeatType.Repeat:
                return GetBundleFromAverageSpendings(product, def);
            case LimitedTimeOfferDefinition.BundleRepeatType.Ladder:
                return GetBundleLadderTier(product, def, lastPurchasedIndex);
            case LimitedTimeOfferDefinition.BundleRepeatType.Once:
                return GetBundleOnceTier(product, def);
            case LimitedTimeOfferDefinition.BundleRepeatType.LadderReset:
                return GetNextBundleTier(product, def, lastPurchasedIndex);
        }
        
        return -1;
    }

    /// <summary>
    /// Any existing purchase info hides the bundle by returning -1.
    /// </summary>
    private int GetBundleOnceTier(StoreProduct product, LimitedTimeOfferDefinition def)
    {
        LimitedTimeOfferManager.PurchaseInfo eventInfo = m_ltoManager.GetEventPurchasedInfo(def.EventID);
        if (eventInfo != null)
        {
            return -1;
        }

        return GetBundleFromAverageSpendings(product, def);
    }

    private int GetBundleLadderTier(StoreProduct product, LimitedTimeOfferDefinition def, int lastPurchasedBundleIndex)
    {
        if (lastPurchasedBundleIndex < 0)
        {
            //User has not purchased, show best tier for LTO
            return GetBundleFromAverageSpendings(product, def);
        }

        return GetNextBundleTier(product, def, lastPurchasedBundleIndex);
    }

    /// <summary>
    /// Example: 4 bundles, last purchase 1, bundle 2 unused, bundle 3 used gives 3. If bundle 3 is
    /// also unused, it returns 1, or -1 when nothing was bought.
    /// </summary>
    private int GetNextBundleTier(StoreProduct product, LimitedTimeOfferDefinition def, int lastPurchasedBundleIndex)
    {
        int bundleCount = def.Bundles.Bundles.Count;

        int nextTier = lastPurchasedBundleIndex + 1;
        while (nextTier < bundleCount && !def.Bundles.Bundles[nextTier].IsUsed)     // Don't overstep, and check for validity of bundle
        {
            ++nextTier;
        }

        if (nextTier >= bundleCount)
        {
            //User has reached end of list, show their last tier for LTO
            return lastPurchasedBundleIndex;
        }

        return nextTier;
    }

    /// <summary>
    /// Starts from the first valid price. While the best price is below average spend, any higher
    /// price replaces it. Once the best price reaches or passes the average, a price above average
    /// but below it replaces it. Example with average 10 and prices 5, 8, 15, 12: 5 to 8 to 15 to
    /// 12, giving index 3.
    /// </summary>
    private int GetBundleFromAverageSpendings(StoreProduct product, LimitedTimeOfferDefinition def)
    {
        double averageSpend = SingletonInstance<LifetimeStats>.Instance.LifetimePurchaseStats.AverageSpendings;
        List<Purchasing> purchasings = product.ProductPurchasing;

        double minDistance = 0;
        int minDistanceIndex = -1;

        for (int i = 0; i < purchasings.Count - 1; ++i)     // All bundles (besides the last one, which is a moneytank) are valid for this repeat type
        {
            // Bundles and ProductPurchasing are read by the same index, so Bundles needs at least
            // Count - 1 entries.
            if (!def.Bundles.Bundles[i].IsUsed) { continue; }

            Purchasing purchasing = purchasings[i];

            double price = PurchaseStats.GetPrice(product, purchasing);

            // Free or unpriced entries are never chosen.
            if (price <= 0)
            {
                continue;
            }
            else if (minDistanceIndex == -1)    // Initial assignment
            {
                minDistanceIndex = i;
                minDistance = price;
            }
            else if (minDistance < averageSpend)
            {
                if (price > minDistance)
                {
                    minDistanceIndex = i;
                    minDistance = price;
                }
            }
            else if (minDistance >= averageSpend && price > averageSpend && price < minDistance)
            {
                minDistanceIndex = i;
                minDistance = price;
            }
        }

        if (minDistanceIndex == -1)
        {
            // Falls back to 0 when nothing qualifies, even if bundle 0 is unused.
            return 0;
        }

        return minDistanceIndex;
    }

    /// <summary>
    /// The definition lookup only gates the result. Returns -1 when any lookup fails or no name
    /// matches; the first match wins on duplicate names.
    /// </summary>
    public int GetBundleDataIndex(string productID, string bundleName)
    {
        string eventID = null;
        if (!m_ltoManager.ProductIDToEventID.TryGetValue(productID, out eventID))
        {
            return -1;
        }

        LimitedTimeOfferDefinition def = m_ltoManager.Database.GetDefinitionByStringId(eventID, true);
        if (def == null)
        {
            return -1;
        }

        StoreProduct product = null;
        if (!m_storeManager.Catalogue.TryGetProduct(productID, out product))
        {
            return -1;
        }

        for (int i = 0; i < product.ProductPurchasing.Count; ++i)
        {
            if (product.ProductPurchasing[i].Name == bundleName)
            {
                return i;
            }
        }

        return -1;
    }

    public LimitedTimeOfferDefinition.BundleData GetBundleData(string productID, string bundleName, string eventID = null)
    {
        // An explicit eventID skips the product-to-event lookup.
        if (eventID == null && !m_ltoManager.ProductIDToEventID.TryGetValue(productID, out eventID))
        {
            return null;
        }

        LimitedTimeOfferDefinition def = m_ltoManager.Database.GetDefinitionByStringId(eventID, true);
        if (def == null)
        {
            return null;
        }

        StoreProduct product = null;
        if (!m_storeManager.Catalogue.TryGetProduct(productID, out product))
        {
            return null;
        }

        for (int i = 0; i < product.ProductPurchasing.Count; ++i)
        {
            if (product.ProductPurchasing[i].Name == bundleName)
            {
                // Uses the clamping overload, so a name matching an entry past the bundle list
                // returns the last bundle.
                return GetBundleData(i, def);
            }
        }

        return null;
    }

    /// <summary>
    /// Counts how many leaderboard periods, stepping back from the current period's end by its
    /// duration, still end more than 30 minutes after the event's start. The result is that count
    /// minus one, clamped to the last configured leaderboard. The result is -1 when nothing
    /// overlaps.
    /// </summary>
    public int GetLeaderboardIndex(LimitedTimeOfferDefinition definition, IInboxMessage message)
    {
        if (definition.Leaderboards.Count == 0) { return -1; }

        TopEmployeeEvent currentEvent = m_leaderboardEventManager.CurrentEvent;
        if (currentEvent == null) { return -1; }

        // Event start is the expiry minus EventLength days, converted to minutes.
        DateTime eventStartTime = message.ExpiryDate.Subtract(TimeSpan.FromMinutes(definition.EventData.EventLength * DKCTime.MINUTES_PER_DAY));
        
        int index = -1;
        long minDuration = currentEvent.EventDuration;
        DateTime leaderboardEndTime = currentEvent.EventEndTimestamp.ToDateTime();

        TimeSpan overlapSpan = leaderboardEndTime - eventStartTime;

        // Example: the event starts at day 0 and 1-day periods end at day 3. The day-3, day-2 and
        // day-1 ends overlap, and the day-0 end does not, so index is 2.
        while (overlapSpan.TotalMinutes > LEADERBOARD_MIN_OVERLAP)
        {
            ++index;
            leaderboardEndTime = SubtractTime(leaderboardEndTime, minDuration);
            overlapSpan = leaderboardEndTime - eventStartTime;
        }

        if(index >= definition.Leaderboards.Count)
        {
            index = definition.Leaderboards.Count - 1;
        }

        return index;
    }

    /// <summary>
    /// The duration is in seconds.
    /// </summary>
    private DateTime SubtractTime(DateTime time, long seconds)
    {
        return time.Subtract(TimeSpan.FromSeconds(seconds));
    }

    /// <summary>
    /// Passes -1 as the last purchase, so Ladder and LadderReset act as if nothing was bought. Once
    /// still reads purchase info itself.
    /// </summary>
    public int GetBaseBundleTier(StoreProduct product)
    {
        string eventID = null;
        if (!m_ltoManager.ProductIDToEventID.TryGetValue(product.Identifier, out eventID))
        {
            return -1;
        }

        LimitedTimeOfferDefinition def = m_ltoManager.Database.GetDefinitionByStringId(eventID, true);
        return GetBundleTier(product, def, -1);
    }

    public EventBundleData GetEventBundleData(StoreProduct product, int bundleTier = -1, LimitedTimeOfferDefinition def = null)
    {
        // Without a definition, it is resolved through the product's mapped event. An unmapped
        // product gives null.
        if (def == null)
        {
            string eventID = null;
            if (!m_ltoManager.ProductIDToEventID.TryGetValue(product.Identifier, out eventID))
            {
                return null;
            }

            def = m_ltoManager.Database.GetDefinitionByStringId(eventID, true);
        }

        EventBundleData eventBundleData = new EventBundleData();

        if (bundleTier < 0)
        {
            bundleTier = GetBundleTier(product, def);
        }

        // Still negative after derivation means no bundle is offered, for example a Once event
        // already purchased.
        if (bundleTier < 0)
        {
            return null;
        }

        // The clamp uses the Purchasing count only, so Bundles must also hold this index.
        bundleTier = Mathf.Min(bundleTier, product.ProductPurchasing.Count - 1);    //Don't go too far when assigning

        Purchasing purchasing = product.ProductPurchasing[bundleTier];
        eventBundleData.BundleData = def.Bundles.Bundles[bundleTier];
        eventBundleData.BundleName = purchasing.Name;
        eventBundleData.PurchaseData = purchasing;

        return eventBundleData;
    }

    /// <summary>
    /// Only the first offer is examined. Null is returned when there are no offers, no FOMO data,
    /// or the override type is Off.
    /// </summary>
    public FomoRewardOverrides GetFomoRewardOverrides(List<LimitedTimeOffer> offers)
    {
        if (offers == null || offers.Count == 0)
        {
            return null;
        }

        LimitedTimeOffer offer = offers[0];
        if (offer.FomoData == null || offer.FomoData.OverrideType == LimitedTimeOfferDefinition.FomoOverrideType.Off)
        {
            return null;
        }

        FomoRewardOverrides overrides = new FomoRewardOverrides();
        overrides.Offer = offer;
        overrides.Common.Offer = offer;
        overrides.Rare.Offer = offer;
        overrides.Epic.Offer = offer;

        // Places the event's reward collectable into the slot matching its rarity. The other slots
        // keep only their Offer.
        if (offer.FomoData.OverrideType == LimitedTimeOfferDefinition.FomoOverrideType.AutoOverride)
        {
            // Get collectible
            ICollectable collectable = ICollectableUtils.GetCollectable(offer.EventData.RewardType, offer.EventData.RewardID);
            if (collectable == null)
            {
                // A missing reward collectable discards the overrides.
                return null;
            }

            switch (collectable.Rarity)
            {
                case Rarity.Common:
                    overrides.Common.Collectable = collectable;
                    overrides.Common.CollectableId = collectable.Id;
                    overrides.Common.CollectableType = offer.EventData.RewardType;
                    break;
                case Rarity.Rare:
                    overrides.Rare.Collectable = collectable;
                    overrides.Rare.CollectableId = collectable.Id;
                    overrides.Rare.CollectableType = offer.EventData.RewardType;
                    break;
                case Rarity.Epic:
                    overrides.Epic.Collectable = collectable;
                    overrides.Epic.CollectableId = collectable.Id;
                    overrides.Epic.CollectableType = offer.EventData.RewardType;
                    break;
                default:
                    DKCLog.Error("ICollectable missing Rarity. ID: {0}", collectable.Id);
                    return null;
            }

            return overrides;
        }
        else if (offer.FomoData.OverrideType == LimitedTimeOfferDefinition.FomoOverrideType.ManualOverride)
        {
            overrides.Common.CollectableId = offer.FomoData.CommonCardID;
            overrides.Common.CollectableType = offer.FomoData.CommonCardType;
            overrides.Common.Collectable = ICollectableUtils.GetCollectable(overrides.Common.CollectableType, overrides.Common.CollectableId);

            overrides.Rare.CollectableId = offer.FomoData.RareCardID;
            overrides.Rare.CollectableType = offer.FomoData.RareCardType;
            overrides.Rare.Collectable = ICollectableUtils.GetCollectable(overrides.Rare.CollectableType, overrides.Rare.CollectableId);

            overrides.Epic.CollectableId = offer.FomoData.EpicCardID;
            overrides.Epic.CollectableType = offer.FomoData.EpicCardType;
            overrides.Epic.Collectable = ICollectableUtils.GetCollectable(overrides.Epic.CollectableType, overrides.Epic.CollectableId);
            return overrides;
        }

        // Any other override type returns slots that carry only the Offer.
        return overrides;
    }

    /// <summary>
    /// EventLength minus the days remaining, rounded up. Example with EventLength 7: expiry 6.2
    /// days away gives 7 - 7 = 0, and 0.5 days away gives 7 - 1 = 6. An expiry further out than
    /// EventLength days gives a negative day.
    /// </summary>
    private int GetDaysPast(IInboxMessage message, LimitedTimeOfferDefinition def)
    {
        DateTime currentTime = m_timeService.ComputedCurrentServerTime;
        TimeSpan msgTimeSpan = message.ExpiryDate - currentTime;
        return def.EventData.EventLength - Mathf.CeilToInt((float)msgTimeSpan.TotalDays);
    }

    #region Save/Load

    public string Id
    {
        // Uses the runtime type's name, so a subclass reports its own name.
        get { return GetType().Name; }
    }

    /// <summary>
    /// Profile hooks are empty; nothing is saved or restored.
    /// </summary>
    public void SaveProfile() { }
    public void LoadProfile() { }
    public void PostLoadProfile() { }

    #endregion

    public LimitedTimeOffer DEBUG_GetOffer(string eventID, int lastPurchasedBundleIndex, int daysPast)
    {
        // The dictionary indexer throws KeyNotFoundException for an unmapped event ID instead of
        // returning null.
        string productID = m_ltoManager.EventIDToProductID[eventID];
        if (productID == null)
        {
            return null;
        }

        IInboxMessage message = null;
        if (!m_ltoManager.EventIDToInboxMessages.TryGetValue(eventID, out message))
        {
            return null;
        }

        StoreProduct storeProduct = null;
        if (!m_storeManager.Catalogue.TryGetProduct(productID, out storeProduct))
        {
            return null;
        }

        // The supplied index sets only the purchase state. The bundle tier is still derived from
        // stored purchase info, and -1 reloads the stored index.
        return CreateLimitedTimeOffer(message, storeProduct, productID, eventID, lastPurchasedBundleIndex, daysPast: daysPast);
    }
}
