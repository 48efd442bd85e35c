/*
 * Coordinates limited-time offers. It keeps lookups between product IDs, event IDs and the inbox
 * messages that announce offers, records which bundle of each event was last bought, and decides
 * when offer popups are queued and shown through LTOPopupControlller. Offer data comes from
 * LimitedTimeOfferFactory and from databases loaded in LoadData. Inbox changes and store catalogue
 * updates both rebuild the lookups, and once the catalogue has loaded, today's offers are queued.
 * A display pass runs when a section closes at an offer moment, and Update watches lifetime play
 * time to grant the first-time offer once. Purchase records persist as JSON strings under
 * "dkc:lto_pp".
 */
using MelriLor;
using MelriLor.Core;
using MelriLor.PCubed.Services;
using MelriLor.Store;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LimitedTimeOfferManager : MonoBehaviour, IProfileDelegate, IInitialised, IDataLoadable
{
    public const string CATEGORY_LTO = "LimitedTimeOfferEvent";
    public const string PROPERTIES_DISPLAY_FREQUENCY = "display_frequency";

    public const string FTO_PRODUCT_ID = "StarterPack";
    public const string FTO_EVENT_ID = "FirstTimeOffer";

    public const string LOYALTYPACK_EVENT_ID = "LoyaltyPack";

    [SerializeField]
    private LimitedTimeOfferFactory m_ltoFactory;
    [SerializeField]
    private LTOPopupControlller m_popupController;

    private LimitedTimeOfferDatabase m_ltoDatabase;

    private InboxManager m_inboxManager;
    private StoreManager m_storeManager;
    private RestrictionsManager m_restrictionsManager;
    private GameAreaManager m_gameAreaManager;
    private SceneTransitionManager m_transitionManager;

    /// <summary>
    /// Set by the first catalogue update. Until then RefreshCachedMessages rebuilds the lookups
    /// without queuing offers.
    /// </summary>
    private bool m_catalogueLoaded = false;

    /// <summary>
    /// Set when offers were to be queued before restrictions existed. LoadData then queues them and
    /// clears it.
    /// </summary>
    private bool m_queuePopupsDefered = false;

    /// <summary>
    /// Lifetime seconds seen on the previous Update. The value -1 means no frame has been sampled
    /// yet.
    /// </summary>
    private double m_profileSeconds = -1.0;

    //quick lookups
    private Dictionary<string, string> m_productIDToEventID = new Dictionary<string, string>();
    private Dictionary<string, string> m_eventIDToProductID = new Dictionary<string, string>();
    /// <summary>
    /// Keyed by event ID and filled in the same loop as the two maps above, so any event ID found
    /// in them has a message here.
    /// </summary>
    private Dictionary<string, IInboxMessage> m_eventToInboxMessage = new Dictionary<string, IInboxMessage>();

    public bool OfferPopupQueued { get { return m_popupController.OfferPopupQueued; } }
    public System.Action OnOffersUpdated = delegate { };

    //save data
    private List<PurchaseInfo> m_eventPurchasedInfos = new List<PurchaseInfo>();

    private List<LTOOverride> m_debugOverrides = new List<LTOOverride>();

    public LimitedTimeOfferDatabase Database
    {
        get { return m_ltoDatabase; }
    }

    public Dictionary<string, string> ProductIDToEventID
    {
        get { return m_productIDToEventID;}
    }
    
    public Dictionary<string, string> EventIDToProductID
    {
        get { return m_eventIDToProductID; }
    }
    
    public Dictionary<string, IInboxMessage> EventIDToInboxMessages
    {
        get { return m_eventToInboxMessage; }
    }

    public List<PurchaseInfo> EventPurchasedInfos
    {
        get { return m_eventPurchasedInfos; }
    }

    [Serializable]
    public class PurchaseInfo
    {
        public int LastPurchasedBundleIndex;
        public string EventID;
        public string ProductID;
        public string GUID;
    }

    [Serializable]
    public class LTOOverride
    {
        public string EventID;
        public int LastPurchasedBundleIndex;
        public int PastDays;
        public string GUID;
    }

    /// <summary>
    /// Hooks store, inbox and scene-section events so that catalogue changes, inbox changes and
    /// closed sections drive the refresh and display methods below.
    /// </summary>
    public void Initialise()
    {
        m_ltoFactory.Initialize(this);

        m_storeManager = Singleton<StoreManager>.Instance;
        StoreManager.StoreUpdated += CatalogueUpdated;
        
        m_inboxManager = ManagerCollection.Get<InboxManager>();
        m_inboxManager.OnMessagesChanged += RefreshCachedMessages;

        m_transitionManager = ManagerCollection.Get<SceneTransitionManager>();
        m_transitionManager.OnSectionExited += SectionExited;

        m_restrictionsManager = ManagerCollection.Get<RestrictionsManager>();
        m_gameAreaManager = ManagerCollection.Get<GameAreaManager>();
    }

    public void SectionExited(PopupType popup)
    {
        // Closing an offer popup itself does not start another display pass.
        if (popup == PopupType.LimitedTimeOffer || popup == PopupType.LimitedTimeEvent)
            return;

        if (IsOfferMoment())
        {
            StartCoroutine(DisplayLimitedTimeOfferPopupsCoroutine(LimitedTimeOfferPopup.Origin.none));
        }
    }

    // No popup or section open, the store area available, no tutorial, no raid and no defence setup
    private bool IsOfferMoment()
    {
        return m_transitionManager.CurrentPopupOrSectionType == PopupType.None && 
            ManagerCollection.Get<GameAreaManager>().GetArea(GameAreas.IAPStore).IsAvailable &&
            !ManagerCollection.Get<TutorialManager>().IsTutorialActive() &&
            !ManagerCollection.Get<RaidManager>().IsInRaid() &&
            ManagerCollection.Get<DefenseSetupManager>().SetupType == DefenseSetupType.OwnAuditDefense;
    }

    public void CatalogueUpdated()
    {
        m_catalogueLoaded = true;
        RefreshCachedMessages();
    }

    public PurchaseInfo GetEventPurchasedInfo(string eventID)
    {
        for (int i = 0; i < m_eventPurchasedInfos.Count; i++)
        {
            if (m_eventPurchasedInfos[i].EventID == eventID)
                return m_eventPurchasedInfos[i];
        }

        return null;
    }

    public void RefreshCachedMessages()
    {
        m_productIDToEventID.Clear();
        m_eventIDToProductID.Clear();
        m_eventToInboxMessage.Clear();

        //get the lookup from product Ids to event ids associated with LimitedTimeOffer categoried inbox messages
        List<IInboxMessage> eventMessages = m_inboxManager.GetMessages(InboxMessageType.LimitedTimeOffer);

        for (int i = 0; i < eventMessages.Count; i++)
        {
            // If two messages share a product or event ID, the later one in the list wins in the
            // maps.
            string eventID = eventMessages[i].GetOrNull(InboxManager.Fields.EventID);
            string productID = eventMessages[i].GetOrNull(InboxManager.Fields.ProductID);
            m_productIDToEventID[productID] = eventID;
            m_eventIDToProductID[eventID] = productID;
            m_eventToInboxMessage[eventID] = eventMessages[i];
        }

        //clear out event purchases that we're no longer connected to, since they're old and expired
        for (int i = 0; i < m_eventPurchasedInfos.Count; i++)
        {
            string guid = m_eventPurchasedInfos[i].GUID;

            bool found = false;
            for (int j = 0; j < eventMessages.Count; j++)
            {
                if (eventMessages[j].GUID == guid)
                {
                    found = true; 
                    break;
                }
            }

            if (!found)
            {
                m_eventPurchasedInfos.RemoveAt(i--);
            }
        }


        // Before the catalogue has loaded, only the lookups and purchase records are updated.
        if (m_catalogueLoaded)
        {
            //refresh the offers if the catalogue is loaded
            if (m_restrictionsManager != null)
            {
                m_restrictionsManager.SetRestrictions();
            }

            RefreshCurrentOffers();
            OnOffersUpdated();
        }
    }

    public void RefreshCurrentOffers()
    {
        // Restrictions are not loaded yet, so the request is remembered and LoadData retries it.
        if(m_restrictionsManager != null && m_restrictionsManager.Restrictions == null)
        {
            m_queuePopupsDefered = true;
            return;
        }

        if (m_restrictionsManager.Restrictions.EnableLimitedTimeEventPopups)
        {
            // Not forced, so each offer still has to pass the controller's display-frequency rules
            // before it is queued.
            m_popupController.QueueToDisplayOfferPopups(GetTodaysOffers(), LimitedTimeOfferPopup.Origin.popup);
        }
    }

    public void ShowOfferPopupForProductID(string productId, LimitedTimeOfferPopup.Origin origin)
    {
        LimitedTimeOffer offer = GetOfferByProductID(productId);

        if (offer == null)
        {
            DKCLog.Error("No offer found for product ID, can't show popup: " + productId);
            return;
        }

        if (offer.BundleData == null)
        {
            DKCLog.Error("No BundleData for offer with product ID, can't show popup: " + productId);
            return;
        }

        // Forced, so the offer skips the frequency rules and a display pass starts right away.
        m_popupController.QueueToDisplayOfferPopup(offer, origin, true);
    }

    public IEnumerator DisplayLimitedTimeOfferPopupsCoroutine(LimitedTimeOfferPopup.Origin originOverride = LimitedTimeOfferPopup.Origin.none)
    {
        if (m_restrictionsManager != null && m_restrictionsManager.Restrictions != null)
        {
            // Popups are shown when general popups are enabled, or when the request came from the
            // icon or the store and that entry point is enabled. The origins none and NUFpopup
            // depend on the general flag only.
            if (m_restrictionsManager.Restrictions.EnableLimitedTimeEventPopups ||
                (originOverride == LimitedTimeOfferPopup.Origin.icon && m_restrictionsManager.Restrictions.EnableLimitedTimeEventIcons) ||
                (originOverride == LimitedTimeOfferPopup.Origin.store && m_restrictionsManager.Restrictions.EnableLimitedTimeEventInStore))
            {
                yield return m_popupController.DisplayCoroutine(originOverride);
            }
        }

        // Runs even when nothing was shown, so today's offers are queued again for the next pass.
        RefreshCurrentOffers();
    }

    public LimitedTimeOffer GetOfferByProductID(string productId)
    {
        return m_ltoFactory.GetOfferByProductID(productId);
    }

    //Optionally retrieve a historical offer by number of days back
    public LimitedTimeOffer GetOfferByEventID(string eventID, int daysPast = -1)
    {
        return m_ltoFactory.GetOfferByEventID(eventID, daysPast);
    }

    public List<LimitedTimeOffer> GetOffersByEventID(System.Collections.Generic.ICollection<string> eventIDs)
    {
        return m_ltoFactory.GetOffersByEventID(eventIDs);
    }

    public bool ShouldShowIcon(LimitedTimeOffer offer)
    {
        if (m_restrictionsManager == null ||
            m_restrictionsManager.Restrictions == null)
            return false;

        // The starter pack icon may show even while the IAP store area is unavailable.
        return m_restrictionsManager.Restrictions.EnableLimitedTimeEventIcons && 
            (offer.ProductId == FTO_PRODUCT_ID || m_gameAreaManager.GetArea(GameAreas.IAPStore).IsAvailable);
    }

    public void ActivateFirstTimeOffer()
    {
        // The offer already exists if an inbox offer message carries the starter pack product ID.
        if (DoesLocalOfferAlreadyExist(FTO_PRODUCT_ID))
            return;

        StoreProduct product = null;
        if (!m_storeManager.Catalogue.TryGetProduct(FTO_PRODUCT_ID, out product))
            return;

        LimitedTimeOfferDefinition definition = m_ltoDatabase.GetDefinitionByStringId(FTO_EVENT_ID, true);
        if (definition == null)
            return;

        //add a fake quick expiring inbox message so it shows up like a normal event
        TimeService timeService = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<TimeService>();
        // EventLength counts days. For example, 2 gives 2 × MINUTES_PER_DAY minutes, which is two
        // days after the current server time.
        DateTime expiry = timeService.ComputedCurrentServerTime + TimeSpan.FromMinutes(definition.EventData.EventLength * DKCTime.MINUTES_PER_DAY);
        // A client-only inbox message stands in for a server event, so this offer goes through the
        // same lookups as the others.
        m_inboxManager.AddClientOnlyMessage(InboxManagerHelpers.FakeLimitedTimeOfferMessage(expiry, FTO_EVENT_ID, FTO_PRODUCT_ID));
        // NUFpopup lets the controller show the popup even while the tutorial runs.
        StartCoroutine(DisplayLimitedTimeOfferPopupsCoroutine(LimitedTimeOfferPopup.Origin.NUFpopup));
    }

    // The first-time offer comes once, as the profile's time passes the first-time offer time
    private void Update()
    {
        // Nothing is sampled until loading completes, so m_profileSeconds stays -1 until then.
        if (App.CurrentLoadStep < App.LoadStep.Completed)
        {
            return;
        }
        double seconds = ManagerCollection.Get<LifetimeStats>().TotalSeconds;
        int offerSeconds = ManagerCollection.Get<MiscValuesManager>().TimerValues.FirstTimeOfferSeconds;
        // Fires only on the frame the threshold is crossed. With 600 offer seconds, a previous
        // sample of 599.9 and a current 600.1 trigger it. A profile that is already past the
        // threshold at its first sample stores that value and never triggers here.
        if (m_profileSeconds >= 0.0 && m_profileSeconds < offerSeconds && seconds >= offerSeconds)
        {
            // It waits for the offers' moment with no other popup open (or loading); until then the time stays before it
            if (!IsOfferMoment() || m_transitionManager.IsPopupVisible || m_transitionManager.IsLoadInProgress)
            {
                return;
            }
            ActivateFirstTimeOffer();
        }
        m_profileSeconds = seconds;
    }

    private bool DoesLocalOfferAlreadyExist(string productId)
    {
        return m_productIDToEventID.ContainsKey(productId);
    }

    public void MarkOfferWithProductIdAsPurchased(string productId, string bundleName)
    {
        // A negative index from the factory is clamped to 0.
        int bundleDataIndex = Mathf.Max(0, m_ltoFactory.GetBundleDataIndex(productId, bundleName));

        string eventId = null;
        if (!m_productIDToEventID.TryGetValue(productId, out eventId))
        {
            DKCLog.Warning("ProductID not found for offers {0}. This is fine if this is not meant to be associated with an event.", productId);
            return;
        }

        PurchaseInfo eventPurchaseInfo = GetEventPurchasedInfo(eventId);
        if (eventPurchaseInfo == null)
        {
            eventPurchaseInfo = new PurchaseInfo();
            eventPurchaseInfo.EventID = eventId;
            eventPurchaseInfo.ProductID = productId;
            // Both maps are filled together, so this lookup finds the message for any event ID
            // taken from m_productIDToEventID.
            IInboxMessage message = this.EventIDToInboxMessages[eventId];
            eventPurchaseInfo.GUID = message.GUID;
            m_eventPurchasedInfos.Add(eventPurchaseInfo);
        }

        eventPurchaseInfo.LastPurchasedBundleIndex = bundleDataIndex;

        LimitedTimeOfferDefinition ltoDefinition = this.Database.GetDefinitionByStringId(eventPurchaseInfo.EventID, true);
        // For once-only bundles, a client-only message such as the first-time offer is removed so
        // the offer ends with the purchase. Server messages stay.
        if (ltoDefinition != null && ltoDefinition.Bundles.RepeatType == LimitedTimeOfferDefinition.BundleRepeatType.Once)
        {
            IInboxMessage message = null;
            if (m_eventToInboxMessage.TryGetValue(eventId, out message))
            {
                //client only offers should be deleted when purchased if they're categorized 
                if (message is ClientOnlyInboxMessage)
                {
                    m_inboxManager.RemoveMessage(message);
                }
            }
        }
    }

    public LimitedTimeOfferFactory.EventBundleData GetEventBundleData(StoreProduct product)
    {
        return m_ltoFactory.GetEventBundleData(product, -1, null);
    }

    public int GetBaseBundleTier(StoreProduct product)
    {
        return m_ltoFactory.GetBaseBundleTier(product);
    }

    public string Id { get { return GetType().Name; } }

    public void SaveProfile()
    {
        MelriLor.Core.Storage.ListValue list = MelriLor.Core.Storage.KeyValueStorage.GrabList("dkc:lto_pp");
        list.BulkClear();

        foreach (PurchaseInfo info in m_eventPurchasedInfos)
        {
            // Each record is stored as a JSON string through JsonUtility, the form LoadProfile
            // reads back.
            string result = JsonUtility.ToJson(info);
            list.Add(result);
        }
        list.FinishBulk();
    }

    public void LoadProfile()
    {
        MelriLor.Core.Storage.ListValue list;
        if (MelriLor.Core.Storage.KeyValueStorage.TryGetKeyValue<MelriLor.Core.Storage.ListValue>("dkc:lto_pp", out list))
        {
            // Cleared only when saved data exists, so without it the records in memory remain.
            // Entries that parse to null are skipped.
            m_eventPurchasedInfos.Clear();

            for (int i = 0; i < list.Count; i++)
            {
                string value = (string)list[i];
                PurchaseInfo info = JsonUtility.FromJson<PurchaseInfo>(value);
                if (info != null)
                {
                    m_eventPurchasedInfos.Add(info);
                }
            }
        }
    }

    public List<LimitedTimeOffer> GetTodaysOffers()
    {
        return m_ltoFactory.GetTodaysOffers();
    }

    public List<LimitedTimeOffer> GetOffersForLeaderboard(TopEmployeeEvent lbEvent)
    {
        return m_ltoFactory.GetOffersForLeaderboard(lbEvent);
    }

    public void PostLoadProfile()
    {
        //populate from local save db
        RefreshCachedMessages();
        // The controller's post-load hook has an empty body.
        m_popupController.PostLoadProfile();

    }
    public void Shutdown()
    {
        m_transitionManager.OnSectionExited -= SectionExited;
    }

    public void LoadData(IDataLoader loader)
    {
        loader.Load("Data/LimitedTimeOfferDatabase", ref m_ltoDatabase);

        //clone so that backend/editor status can be applied cleanly, without changes to the labels leaking onto next editor powerup
        m_ltoDatabase = Instantiate(m_ltoDatabase);

        LimitedTimeOfferDatabase otherDatabase = null;
        loader.Load("Data/LimitedTimeNonEventOfferDatabase", ref otherDatabase);

        // Non-event offer definitions are merged into the cloned database, so lookups by string ID
        // cover both sets.
        m_ltoDatabase.AddAllDefinitions(otherDatabase);

        // Runs the offer queuing that RefreshCurrentOffers put off because restrictions were
        // missing.
        if (m_queuePopupsDefered)
        {
            RefreshCurrentOffers();
            m_queuePopupsDefered = false;
        }
    }


    public LimitedTimeOffer GetMostRecentOffer()
    {
        return m_ltoFactory.GetMostRecentOffer();
    }

    public LimitedTimeOfferFactory.LeaderboardReward GetLeaderboardReward(string eventID, int leaderboardIndex)
    {
        return m_ltoFactory.GetLeaderboardReward(eventID, leaderboardIndex);
    }

    public List<LimitedTimeOfferFactory.LeaderboardReward> GetCurrentLeaderboardRewards()
    {
        return m_ltoFactory.GetCurrentLeaderboardRewards();
    }

    public LimitedTimeOfferFactory.FomoRewardOverrides GetFomoRewardOverrides()
    {
        return m_ltoFactory.GetFomoRewardOverrides(GetTodaysOffers());
    }

    //get it just for a single event id
    public LimitedTimeOfferFactory.FomoRewardOverrides GetFomoRewardOverride(string eventID)
    {
        // The offer may be null if none exists for the event. It is still passed to the factory in
        // a one-item list.
        LimitedTimeOffer offer = GetOfferByEventID(eventID);
        List<LimitedTimeOffer> offers = new List<LimitedTimeOffer>();
        offers.Add(offer);
        return m_ltoFactory.GetFomoRewardOverrides(offers);
    }

    public LimitedTimeOfferDefinition.BundleData GetBundleData(string productID, string bundleName, string eventID = null)
    {
        return m_ltoFactory.GetBundleData(productID, bundleName, eventID);
    }

    public string GetChestID(LimitedTimeOffer offer, StoreProduct product = null)
    {
        if (product == null)
        {
            // When no product is passed in, it is looked up by the offer's product ID. The result
            // is null if the catalogue lacks it.
            if (!m_storeManager.Catalogue.TryGetProduct(offer.ProductId, out product))
                return null;
        }

        LimitedTimeOfferFactory.EventBundleData bundleData = GetEventBundleData(product);
        if (bundleData != null) 
            return bundleData.BundleData.ChestID;

        return null;
    }

    public int DEBUG_GetOfferLeaderboardIndex(string eventID)
    {
        IInboxMessage message = null;
        // Returns -1 when no inbox message exists for the event.
        if (!this.EventIDToInboxMessages.TryGetValue(eventID, out message))
            return -1;

        return m_ltoFactory.GetLeaderboardIndex(m_ltoDatabase.GetDefinitionByStringId(eventID, true), message);
    }

    public void DEBUG_ShowOffer(string eventID, int lastPurchaseBundleIndex, int daysPast, LimitedTimeOfferPopup.Origin origin)
    {
        LimitedTimeOffer offer = m_ltoFactory.DEBUG_GetOffer(eventID, lastPurchaseBundleIndex, daysPast);

        // Forced, so the debug offer skips the frequency checks and displays at once.
        m_popupController.QueueToDisplayOfferPopup(offer, origin, true);
    }

    public void DEBUG_SetFTOTimeLeft(double timeLeft)
    {
        List<IInboxMessage> messages = m_inboxManager.GetMessages(InboxMessageType.LimitedTimeOffer);
        for (int i = 0; i < messages.Count; i++)
        {
            if (messages[i].GetOrNull(InboxManager.Fields.EventID) == FTO_EVENT_ID)
            {
                // The expiry is set timeLeft seconds after DKCTime.UtcNow, on every inbox offer
                // message whose event ID is the first-time offer's.
                messages[i].SetExpiryDate(DKCTime.UtcNow.AddSeconds(timeLeft));
                SingletonInstance<Profile>.Instance.QueueSave(this);
            }
        }
    }

    public void DEBUG_SetOverrides(string eventID, int daysPast, int lastPurchaseIndex)
    {
        int index = -1;
        LTOOverride overrd = null;
        for (int i = 0; i < m_debugOverrides.Count; i++)
        {
            if (m_debugOverrides[i].EventID == eventID)
            {
                overrd = m_debugOverrides[i];
                index = i;
                break;
            }
        }

        if(overrd == null)
        {
            overrd = new LTOOverride();
            overrd.EventID = eventID;
            m_debugOverrides.Add(overrd);
            index = m_debugOverrides.Count - 1;
        }

        // Negative values for both clear the override, including one just created above.
        if(daysPast < 0 && lastPurchaseIndex < 0)
        {
            m_debugOverrides.RemoveAt(index);
            return;
        }

        overrd.LastPurchasedBundleIndex = lastPurchaseIndex;
        overrd.PastDays = daysPast;

        SingletonInstance<Profile>.Instance.QueueSave(this);
    }

    public void DEBUG_SetResetPurchaseIndex()
    {
        if (m_eventPurchasedInfos == null)
            return;

        for (int i = 0; i < m_eventPurchasedInfos.Count; i++)
        {
            // Resets every purchase record to bundle index 0.
            m_eventPurchasedInfos[i].LastPurchasedBundleIndex = 0;
        }

        SingletonInstance<Profile>.Instance.QueueSave(this);
    }

    public void DEBUG_ForceShopOffers()
    {
        // Forces all of today's offers past the frequency checks. Each offer starts its own
        // display pass, and those passes wait behind one another.
        m_popupController.QueueToDisplayOfferPopups(GetTodaysOffers(), LimitedTimeOfferPopup.Origin.popup, true);
    }
}
