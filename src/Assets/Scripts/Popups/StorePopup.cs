/*
 * Runs the in-game store popup. It opens through a scene-transition coroutine and refills gem
 * packs, limited-time offer sections, monthly cards, the subscription card and the offerwall
 * whenever the popup gains focus. It refreshes parts of them when the static purchase event
 * reports an award. Analytics context passed to ShowCoroutineWithImpression is kept in fields, so
 * a later purchase can be reported as a conversion for the same impression. Scrolling to a section
 * is queued on the PurchaseManager: Start defers one frame, the target is computed from the queued
 * position, Update eases toward it, and the queue is reset to Top once applied.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StorePopup : Popup
{
    [SerializeField]
    IAPGemStoreItemPopulator m_mainGemPackOffer = null;

    [SerializeField]
    IAPGemStoreItemPopulator m_mainGemPackOfferSale = null;

    [SerializeField]
    List<IAPGemStoreItemPopulator> m_gemPackPopulators = null;

    [SerializeField]
    SproingyScrollRect m_scrollRect = null;

    /// <summary>
    /// Length of the eased scroll in Update; the normalised time is elapsed seconds divided by this
    /// value.
    /// </summary>
    [SerializeField]
    float m_scrollDurationSeconds;
    
    [SerializeField]
    RectTransform m_gemsSection = null;

    [SerializeField]
    RectTransform m_goldSection = null;

    [SerializeField]
    RectTransform m_offerwall = null;

    /// <summary>
    /// m_topSection grows to hold the limited-time offer sections; its authored height is cached in
    /// Awake and used as the base size.
    /// </summary>
    [Header("Dynamic LTO Sections Setup")]
    [SerializeField]
    RectTransform m_topSection = null;

    [SerializeField]
    RectTransform m_ltoDealSectionsContainer = null;

    /// <summary>
    /// The first offer section is placed after this sibling while the player is still within
    /// m_introDays of total play, and after m_ltoDealSectionsComeAfter otherwise; a null choice
    /// puts offers at sibling index 0.
    /// </summary>
    [SerializeField]
    RectTransform m_ltoDealSectionsComeAfterForNewUsers = null;

    [SerializeField]
    RectTransform m_ltoDealSectionsComeAfter = null;

    [SerializeField]
    OfferVisualCollection m_ltoVisualsCollection = null;

    /// <summary>
    /// Days of accumulated play, measured by LifetimeStats.TotalSeconds, during which the new-user
    /// placement is used.
    /// </summary>
    [SerializeField]
    int m_introDays;

    [Header("Monthly Card And Subs")]
    [SerializeField]
    MonthlyCardPopulator m_monthlyCard = null;

    [SerializeField]
    MonthlyCardPopulator m_monthlyInvestment = null;

    [SerializeField]
    SubscriptionPopulator m_subscription = null;

    [SerializeField]
    RectTransform m_sectionBelowPrimary = null;

    [SerializeField]
    RectTransform m_sectionBelowSecondary = null;

    PurchaseManager m_manager = null;

    /// <summary>
    /// Indexed by offer position from the last offer fill; an entry can be null when no section
    /// could be made for that offer, and an entry is reused when the same offer comes back at the
    /// same position.
    /// </summary>
    List<IAPChestStoreItemPopulator> m_ltoDealPopulators = new List<IAPChestStoreItemPopulator>();
    float m_topSectionDefaultHeight = 0;
    const double DAY_IN_SECONDS = 24.0 * 60.0 * 60.0;
    const int NUM_GEM_PACKS = 5;
    
    string m_impressionName = null;
    CTAAnalyticGenerator.CTACategory m_ctaCategory;
    string m_subcategory = null;

    float m_scrollTimeElapsed = 0f;
    float m_startVerticalScrollPos = 0f;
    /// <summary>
    /// A negative value means no smooth scroll is running; a value from 0 to 1 is the target
    /// normalised position that Update eases toward.
    /// </summary>
    float m_targetVerticalScrollPos = -1f;

    /// <summary>
    /// Opens the store, records impression analytics, then waits for the popup to close. The
    /// Subscription category with a name sends a subscription impression; any other category needs
    /// both a name and a subcategory, so a name alone sends nothing. The three values stay on the
    /// popup for the conversion event in OnPurchaseSucceeded.
    /// </summary>
    public static IEnumerator ShowCoroutineWithImpression(string impressionName = null, CTAAnalyticGenerator.CTACategory category = CTAAnalyticGenerator.CTACategory.IAP, string subcategory = null)
    {
        SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();
        yield return sceneManager.StartCoroutine(sceneManager.LoadPopupAysnc(PopupType.Store));
        // When no StorePopup is returned after loading, nothing is recorded and the coroutine ends
        // without waiting.
        StorePopup popup = sceneManager.GetCurrentPopup<StorePopup>();
        if (popup != null)
        {
            popup.m_impressionName = impressionName;
            popup.m_ctaCategory = category;
            popup.m_subcategory = subcategory;
            if (impressionName != null && category == CTAAnalyticGenerator.CTACategory.Subscription)
            {
                CTAAnalyticGenerator.SendSubscriptionEvent(impressionName, CTAAnalyticGenerator.CountType.Impression);
            }
            else if (impressionName != null && subcategory != null)
            {
                CTAAnalyticGenerator.GenerateCTAAnalyticEvent(impressionName, CTAAnalyticGenerator.CountType.Impression, category, subcategory);
            }

            yield return popup.WaitForClose();
        }
    }

    /// <summary>
    /// Same open-and-wait path, but the analytics fields are left unset.
    /// </summary>
    public static IEnumerator ShowCoroutine()
    {
        SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();
        yield return sceneManager.StartCoroutine(sceneManager.LoadPopupAysnc(PopupType.Store));
        StorePopup popup = sceneManager.GetCurrentPopup<StorePopup>();
        if (popup != null)
        {
            yield return popup.WaitForClose();
        }
    }

    protected override void Awake()
    {
        base.Awake();

        m_manager = ManagerCollection.Get<PurchaseManager>();

        // Caches the authored height before any offer fill changes it. Both the shrink and grow
        // paths in PopulateLimitedTimeOfferStoreItem start from this value, so reading it after a
        // fill would stack offer heights.
        m_topSectionDefaultHeight = m_topSection.sizeDelta.y;
    }

    public void Start()
    {
        // Fix incompleted maintainance purchases.
        m_manager.FixIncompletedTransactions();

        MelriLor.Core.Singleton<Tracking>.Instance.SendButtonActionEvent(FunnelData.FunnelType.Monetization, Tracking.Button.AccessedScreenWithButton);

        StartCoroutine(DelayQueuedScroll());
    }

    public void Update()
    {
        // Evaluate smooth scroll.
        m_scrollTimeElapsed += Time.deltaTime;
        // The timer above runs every frame, idle or not; ScrollToQueuedPosition zeroes it when a
        // scroll begins, and only a target of 0 or more is animated.
        if (m_targetVerticalScrollPos >= 0f)
        {
            float tNormalised = m_scrollTimeElapsed / m_scrollDurationSeconds;
            // Mathf.SmoothStep clamps t to 0..1 and eases in and out. Example: start 1, target
            // 0.75, duration 0.5s; at 0.25s t is 0.5 and the position is 0.875, and from 0.5s on
            // it is exactly 0.75.
            float scrollPos = Mathf.SmoothStep(m_startVerticalScrollPos, m_targetVerticalScrollPos, tNormalised);

            m_scrollRect.verticalNormalizedPosition = scrollPos;
            if (tNormalised >= 1f)
            {
                // Smooth scroll complete.
                m_targetVerticalScrollPos = -1f;
                // The queued position resets to Top, which CalculateNormalizedPosition maps to 1,
                // the top of the list.
                m_manager.SetQueueScoreState(PurchaseManager.StorePosition.Top);
            }
        }
    }

    /// <summary>
    /// Yields one frame, so ScrollToQueuedPosition reads the scroll rect and section positions on
    /// the next frame instead of inside Start.
    /// </summary>
    public IEnumerator DelayQueuedScroll()
    {
        yield return null;
        ScrollToQueuedPosition();
    }

    /// <summary>
    /// Each fill method updates, reuses or hides its existing UI rather than adding more, so
    /// refilling on every focus does not duplicate items.
    /// </summary>
    public override void OnPopupFocused()
    {
        PopulateGemPacks();
        PopulateLimitedTimeOfferStoreItem();
        PopulateMonthlyCards();
        PopulateSubscription();
        PopulateOfferwall();
    }

    void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so the static event reaches this popup only
        // while it is enabled.
        PurchaseManager.PurchaseAwarded += OnPurchaseSucceeded;

        // Reset chest capping if a new day occurs while a purchase popup is open
        // as this logic is only refreshed at Store popup Window gain focus (OnPopupFocused)
        ManagerCollection.Get<ChestCapManager>().ResetChestCounterIfNewDay();

        // Exactly one of the subscription card and the monthly investment card is active, chosen
        // by the restriction flag; PopulateSubscription and CalculateNormalizedPosition test which
        // one is active rather than reading the flag.
        ActivateSubscriptionOrMonthlyInvestment();

        // On open offerwall cta's refresh the remaining offers
        MelriLor.Advertising.Advertising.LoadOfferCredits();
    }

    void OnDisable()
    {
        PurchaseManager.PurchaseAwarded -= OnPurchaseSucceeded;
    }

    void SnapToQueuedPosition()
    {
        SnapToPosition(m_manager.QueuedStoreState);
    }

    /// <summary>
    /// Starts the eased scroll from the current normalised position toward the queued section;
    /// Update does the animation and the queue reset.
    /// </summary>
    void ScrollToQueuedPosition()
    {
        m_scrollTimeElapsed = 0f;
        m_startVerticalScrollPos = m_scrollRect.verticalNormalizedPosition;
        m_targetVerticalScrollPos = CalculateNormalizedPosition(m_manager.QueuedStoreState);
    }

    /// <summary>
    /// Jumps straight to a section with no animation, then resets the queued position to Top.
    /// </summary>
    public void SnapToPosition(PurchaseManager.StorePosition position)
    {
        m_scrollRect.verticalNormalizedPosition = CalculateNormalizedPosition(position);

        // Just set to reset it if it has been configured.
        m_manager.SetQueueScoreState(PurchaseManager.StorePosition.Top);
    }

    /// <summary>
    /// Converts a section's local y position into ScrollRect.verticalNormalizedPosition, where 1 is
    /// the top of the content and 0 the bottom. The scrollable range is content height minus
    /// viewport height, and the section's downward offset is taken as a fraction of it. Example:
    /// content 3000, viewport 1000, section at local y -500 gives 1 - 500 / 2000 = 0.75. Results
    /// are clamped to 0..1; Top, or any position with no section, gives 1.
    /// </summary>
    float CalculateNormalizedPosition(PurchaseManager.StorePosition position)
    {
        // Calculate visible height.
        float visibleHeight = (m_scrollRect.transform as RectTransform).rect.height;

        // Calculate content height.
        float contentHeight = m_scrollRect.content.rect.height;

        // Find target section.
        RectTransform target = null;
        if (position == PurchaseManager.StorePosition.Gems)
        {
            target = m_gemsSection;
        }
        else if (position == PurchaseManager.StorePosition.Gold)
        {
            target = m_goldSection;
        }
        else if (position == PurchaseManager.StorePosition.Investment)
        {
            // Investment targets whichever of the subscription or investment card
            // ActivateSubscriptionOrMonthlyInvestment made active.
            if (m_subscription.gameObject.activeInHierarchy)
            {
                target = m_subscription.transform as RectTransform;
            }
            else
            {
                target = m_monthlyInvestment.transform as RectTransform;
            }
        }
        else if (position == PurchaseManager.StorePosition.MonthlyCard)
        {
            target = m_monthlyCard.transform as RectTransform;
        }

        if (target != null)
        {
            // Directly snap.
            float snapVPos = -target.localPosition.y;
            float visibilityBuffer = contentHeight - visibleHeight;

            float normaliseScroll = 1f - snapVPos / (visibilityBuffer);
            normaliseScroll = Mathf.Clamp01(normaliseScroll);

            return normaliseScroll;
        }

        return 1.0f;
    }

    void ActivateSubscriptionOrMonthlyInvestment()
    {
        var restrictions = ManagerCollection.Get<RestrictionsManager>();
        m_subscription.gameObject.SetActive(restrictions.Restrictions.EnableSubscriptionIAPs);
        m_monthlyInvestment.gameObject.SetActive(!restrictions.Restrictions.EnableSubscriptionIAPs);
    }

    /// <summary>
    /// Scans the whole catalogue for MonthlyCard products and matches each to a card by its
    /// expected identifier; a later match replaces an earlier one. The monthly card is hidden when
    /// it has no match. The investment card is shown or filled only when subscriptions are
    /// disabled, because otherwise the subscription card takes its place.
    /// </summary>
    void PopulateMonthlyCards()
    {
        string storeCategory = "MonthlyCard";
        MelriLor.Store.StoreProduct productCard = null;
        MelriLor.Store.StoreProduct productInvestment = null;
        for (int i = 0; i < m_manager.Catalogue.Products.Count; ++i)
        {
            MelriLor.Store.StoreProduct product = m_manager.Catalogue.Products[i];
            if (product.Category == storeCategory)
            {
                if (product.Identifier == m_monthlyCard.ExpectedProductIdentifier)
                {
                    productCard = product;
                }
                else if (product.Identifier == m_monthlyInvestment.ExpectedProductIdentifier)
                {
                    productInvestment = product;
                }
            }
        }

        m_monthlyCard.SetVisible(productCard != null);
        if (productCard != null)
        {
            m_monthlyCard.Populate(productCard);
        }

        var restrictions = ManagerCollection.Get<RestrictionsManager>();
        if (!restrictions.Restrictions.EnableSubscriptionIAPs)
        {
            m_monthlyInvestment.SetVisible(productInvestment != null);
            if (productInvestment != null)
            {
                m_monthlyInvestment.Populate(productInvestment);
            }
        }
    }

    /// <summary>
    /// Does nothing while the subscription card is inactive. When TryGetProduct finds nothing, the
    /// card keeps whatever it showed before.
    /// </summary>
    private void PopulateSubscription()
    {
        if (!m_subscription.gameObject.activeInHierarchy)
        {
            return;
        }

        string subscriptionProductCategory = "InvestmentScheme";
        MelriLor.Store.StoreProduct product = null;

        m_manager.Catalogue.TryGetProduct(subscriptionProductCategory, out product);

        if (product != null && m_subscription != null)
        {
            m_subscription.Populate(this, product, m_ctaCategory);
        }
    }

    void PopulateOfferwall()
    {
        m_offerwall.gameObject.Show();
    }

    /// <summary>
    /// Builds one store section per valid limited-time offer inside m_ltoDealSectionsContainer and
    /// grows m_topSection by each section's height. When the restriction flag is off, the method
    /// returns before touching anything, so existing sections stay as they are. Populators are
    /// matched to offers by list position and reused when they still hold the same offer; the
    /// others are destroyed and recreated from the offer's visual template.
    /// </summary>
    void PopulateLimitedTimeOfferStoreItem()
    {
        var restrictions = ManagerCollection.Get<RestrictionsManager>();
        if (!restrictions.Restrictions.EnableLimitedTimeEventInStore) {
            return;
        }

        var ltoManager = ManagerCollection.Get<LimitedTimeOfferManager>();

        var offers = ltoManager.GetTodaysOffers();
        // With no offers, the top section returns to its cached height and every populator is
        // destroyed, leaving an empty list.
        if (offers.Count == 0)
        {
            // No LTO. Shrink topmost main section.
            var size = m_topSection.sizeDelta;
            size.y = m_topSectionDefaultHeight;
            m_topSection.sizeDelta = size;

            // Cleanup leftover populators.
            for (int i = m_ltoDealPopulators.Count - 1; i >= 0; --i)
            {
                DestroyLtoDealPopulatorAt(i);
            }
            m_ltoDealPopulators.Clear();

            return;
        }

        // At least 1 LTO. Expand topmost main section.
        float topHeight = m_topSectionDefaultHeight;

        var lifetimeStats = ManagerCollection.Get<LifetimeStats>();
        // Example: with m_introDays 3 the threshold is 259200 seconds, so a player with 100000
        // seconds of play gets the new-user placement and one with 300000 gets the regular one.
        bool UsingNewUserTierSetup = lifetimeStats.TotalSeconds < DAY_IN_SECONDS * m_introDays;
        var precedingSection = UsingNewUserTierSetup ? m_ltoDealSectionsComeAfterForNewUsers : m_ltoDealSectionsComeAfter;
        // Offer i is later placed at this index plus i, so the sections follow the preceding
        // section in the order of today's offers.
        var newSiblingIndex = precedingSection == null ? 0 : precedingSection.GetSiblingIndex() + 1;

        for (int i = 0; i < offers.Count; ++i)
        {
            var offer = offers[i];
            // An offer that is null, has no bundle data or has expired gets no section, and any
            // populator at its position is destroyed.
            if (offer != null && offer.BundleData != null && !offer.IsExpired)
            {
                string productIdentifer = offer.ProductId;
                MelriLor.Store.StoreProduct ltoProduct = null;
                m_manager.Catalogue.TryGetProduct(productIdentifer, out ltoProduct);

                if (ltoProduct != null)
                {
                    IAPChestStoreItemPopulator ltoItemPopulator = null;
                    // The populator at position i is kept only if it still shows this same offer;
                    // otherwise its object is destroyed and the slot is cleared, so a new one is
                    // made below.
                    if (m_ltoDealPopulators.Count > i)
                    {
                        if (m_ltoDealPopulators[i] != null)
                        {
                            if (m_ltoDealPopulators[i].Offer == offer)
                            {
                                ltoItemPopulator = m_ltoDealPopulators[i];
                            }
                            else
                            {
                                Destroy(m_ltoDealPopulators[i].gameObject);
                                m_ltoDealPopulators[i] = null;
                            }
                        }
                    }

                    if (ltoItemPopulator == null)
                    {
                        // Find section UI prefab from the visual collection.
                        string storeSectionID = null;
                        // The bundle's section id wins over the event's. When neither is set, or
                        // the visual collection has no definition or template for the id, no
                        // populator is made and the offer is not shown.
                        if (!string.IsNullOrEmpty(offer.BundleData.StoreSectionID))
                        {
                            storeSectionID = offer.BundleData.StoreSectionID;
                        }
                        else if (!string.IsNullOrEmpty(offer.EventData.StoreSectionID))
                        {
                            storeSectionID = offer.EventData.StoreSectionID;
                        }

                        OfferVisualDefinition definition = null;
                        if (storeSectionID != null)
                        {
                            definition = m_ltoVisualsCollection.GetDefinitionByStringId(storeSectionID, true);
                        }

                        GameObject sectionTemplate = null;
                        if (definition != null)
                        {
                            sectionTemplate = definition.Template;
                        }

                        // Create populator instance.
                        if (sectionTemplate != null)
                        {
                            GameObject populatorObj = Instantiate(sectionTemplate, m_ltoDealSectionsContainer);
                            ltoItemPopulator = populatorObj.GetComponent<IAPChestStoreItemPopulator>();
                            // A template without the populator component is destroyed and logged,
                            // and the offer is skipped.
                            if (ltoItemPopulator == null)
                            {
                                Destroy(populatorObj);
                                DKCLog.Error("Store section prefab contains no IAPChestStoreItemPopulator: " + sectionTemplate.name);
                                continue;
                            }

                            // Reposition appropriately in store.
                            populatorObj.transform.SetSiblingIndex(newSiblingIndex + i);
                        }
                    }

                    // The result, null included, goes into slot i when that slot exists and is
                    // appended otherwise.
                    if (m_ltoDealPopulators.Count > i)
                    {
                        m_ltoDealPopulators[i] = ltoItemPopulator;
                    }
                    else
                    {
                        m_ltoDealPopulators.Add(ltoItemPopulator);
                    }

                    if (ltoItemPopulator != null)
                    {
                        ltoItemPopulator.Show();
                        ltoItemPopulator.Populate(ltoProduct, m_manager, offer);
                        // Example: a cached height of 400 and two shown sections of 300 each give
                        // a top section 1000 tall.
                        topHeight += ltoItemPopulator.GetComponent<RectTransform>().sizeDelta.y;
                    }
                }
                else
                {
                    // No catalogue product exists for this offer, so its section is removed.
                    DestroyLtoDealPopulatorAt(i);
                }
            }
            else
            {
                DestroyLtoDealPopulatorAt(i);
            }
        }

        // Cleanup leftover populators.
        for (int i = m_ltoDealPopulators.Count - 1; i >= offers.Count; --i)
        {
            // Entries beyond today's offer count belong to offers no longer returned; walking
            // backward lets RemoveAt shrink the list without skipping an index.
            if (m_ltoDealPopulators[i] != null)
            {
                Destroy(m_ltoDealPopulators[i].gameObject);
            }
            m_ltoDealPopulators.RemoveAt(i);
        }

        // Update section height.
        var topSectionSize = m_topSection.sizeDelta;
        topSectionSize.y = topHeight;
        m_topSection.sizeDelta = topSectionSize;
    }

    /// <summary>
    /// Destroys the object at an index if there is one, but keeps the slot as null so the list
    /// length is unchanged; out-of-range indexes are ignored.
    /// </summary>
    private void DestroyLtoDealPopulatorAt(int index)
    {
        if (m_ltoDealPopulators.Count > index && m_ltoDealPopulators[index] != null)
        {
            Destroy(m_ltoDealPopulators[index].gameObject);
            m_ltoDealPopulators[index] = null;
        }
    }

    /// <summary>
    /// The featured sale slot shows the next discount tier (DiscoutLadderIndex + 1), and every
    /// other pack from 1 to NUM_GEM_PACKS fills m_gemPackPopulators in order. Example: ladder index
    /// 2 makes pack 3 the sale item, and slots 0 to 3 get packs 1, 2, 4 and 5. Past the last tier,
    /// say at index 5, the sale item is hidden, the plain main offer shows pack 5, and slots 0 to 3
    /// get packs 1 to 4.
    /// </summary>
    void PopulateGemPacks()
    {
        // Get the next discount tier.
        int discountIndex = m_manager.DiscoutLadderIndex + 1;

        // Discount the next tier if any unpurchased tiers remain.
        if (discountIndex <= NUM_GEM_PACKS)
        {
            PopulateGemPack(m_mainGemPackOfferSale, discountIndex, true);
        }
        else
        {
            discountIndex = NUM_GEM_PACKS;
            m_mainGemPackOfferSale.Hide();
            PopulateGemPack(m_mainGemPackOffer, NUM_GEM_PACKS, false);
        }

        // Regular gem pack items.
        int storeIndex = 0;
        for (int packIndex = 1; packIndex <= NUM_GEM_PACKS; ++packIndex)
        {
            if (packIndex == discountIndex)
            {
                continue;
            }

            PopulateGemStoreSlot(storeIndex, packIndex, false);
            storeIndex++;
        }
    }

    /// <summary>
    /// m_gemPackPopulators needs an entry at every storeIndex that PopulateGemPacks produces, four
    /// in the examples above.
    /// </summary>
    bool PopulateGemStoreSlot(int storeIndex, int packIndex, bool discounted)
    {
        return PopulateGemPack(m_gemPackPopulators[storeIndex], packIndex, discounted);
    }

    /// <summary>
    /// Looks up "GemPack" plus the index, for example GemPack3, and for a discounted slot also
    /// GemPack3Discount. A discounted slot is shown if either product exists, and a regular slot
    /// only if its own product exists. Otherwise the item is hidden and false is returned.
    /// </summary>
    bool PopulateGemPack(IAPGemStoreItemPopulator gemPack, int packIndex, bool discounted)
    {
        // Get products.
        if (!discounted)
        {
            string productPackIdentifier = string.Format("GemPack{0}", packIndex);
            MelriLor.Store.StoreProduct productPack = null;
            m_manager.Catalogue.TryGetProduct(productPackIdentifier, out productPack);

            if (productPack != null)
            {
                gemPack.Populate(this, productPack, null);
                return true;
            }
        }
        else
        {
            string productPackIdentifier = string.Format("GemPack{0}", packIndex);
            MelriLor.Store.StoreProduct productPack = null;
            m_manager.Catalogue.TryGetProduct(productPackIdentifier, out productPack);

            string productDiscountIdentifier = string.Format("GemPack{0}Discount", packIndex);
            MelriLor.Store.StoreProduct productDiscountPack = null;
            m_manager.Catalogue.TryGetProduct(productDiscountIdentifier, out productDiscountPack);

            if (productPack != null || productDiscountPack != null)
            {
                gemPack.Populate(this, productPack, productDiscountPack);
                return true;
            }
        }

        gemPack.Hide();
        return false;
    }

    /// <summary>
    /// Every gem item purchase uses the fixed path "store" with the item's own product, reward and
    /// purchasing name.
    /// </summary>
    public void PurchaseItem(IAPGemStoreItemPopulator storeItem)
    {
        // Determine purchase path.
        string purchasePath = "store";

        // Purchase.
        m_manager.PurchaseProductWithReward(storeItem.Product, storeItem.Reward, storeItem.PurchasingName, purchasePath, false);
        
        // track button event
        MelriLor.Core.Singleton<Tracking>.Instance.SendButtonActionEvent(FunnelData.FunnelType.Monetization, Tracking.Button.PressesButton);
    }

    /// <summary>
    /// A limited-time offer purchase only rebuilds the offer sections. Any other purchase sends at
    /// most one conversion event, then clears the impression name and subcategory, so the
    /// non-subscription conversion branch cannot fire again in this visit. It then refills gem
    /// packs and monthly cards, so the tier and card state are read again.
    /// </summary>
    void OnPurchaseSucceeded(MelriLor.Store.StoreProduct product, Chest chest, RewardDefinition reward)
    {
        if (product.Category == "LimitedTimeOfferEvent")
        {
            PopulateLimitedTimeOfferStoreItem();
        }
        else
        {
            if (product.Identifier.Contains("Investment") && m_ctaCategory == CTAAnalyticGenerator.CTACategory.Subscription)
            {
                CTAAnalyticGenerator.SendSubscriptionEvent(m_impressionName, CTAAnalyticGenerator.CountType.Conversion);
            }
            else if (m_impressionName != null && m_subcategory != null)
            {
                CTAAnalyticGenerator.GenerateCTAAnalyticEvent(m_impressionName, CTAAnalyticGenerator.CountType.Conversion, m_ctaCategory, m_subcategory);
            }

            m_impressionName = null;
            m_subcategory = null;
            PopulateGemPacks();
            PopulateMonthlyCards();
        }

        MelriLor.Core.Singleton<Tracking>.Instance.SendPurchaseSuccessEvent(false);
    }

    public void ShowOfferwall()
    {
        StartCoroutine(ShowOfferwallCoroutine());
    }

    /// <summary>
    /// Shows the offerwall loading popup, and opens the advertising offerwall only after that popup
    /// closes.
    /// </summary>
    public IEnumerator ShowOfferwallCoroutine()
    {
        SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();
        yield return sceneManager.StartCoroutine(sceneManager.LoadPopupAysnc(PopupType.OfferwallLoadingPopup));
        OfferwallLoadingPopup popup = sceneManager.GetCurrentPopup<OfferwallLoadingPopup>();

        yield return popup.WaitForClose();

        AdvertisingManager adManager = ManagerCollection.Get<AdvertisingManager>();
        adManager.ShowOfferwall();
    }
}
