/*
 * Popup for one limited time offer. It is loaded through a ShowCoroutine overload, which sets the
 * offer and origin, optionally spawns a visuals prefab, and then calls Populate. Populate checks
 * the store, the offer and the product before it hands them to the chest populator, and it closes
 * the popup if any check fails. While the popup is enabled it listens for successful purchases and
 * closes when its own product is bought. The origin is passed through to tracking.
 */
using System;
using System.Collections;
using MelriLor.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MelriLor.Store;
using MelriLor.UI;

public class LimitedTimeOfferPopup : Popup
{
    /// <summary>
    /// The enum names are sent as tracking strings through ToString, so renaming a value changes
    /// the reported origin. none suppresses origin-based events.
    /// </summary>
    public enum Origin : int
    {
        none = 0,
        store,
        NUFpopup,
        popup,
        icon
    }

    [SerializeField] private IAPChestStoreItemPopulator m_chestStoreItem;

    private PurchaseManager m_store;
    private LimitedTimeOffer m_offer;
    private StoreProduct m_product;
    private Origin m_purchaseOrigin;

    private GameObject m_visualPrefab;
    private GameObject m_visualsInstance;

    public LimitedTimeOffer Offer => m_offer;
    public Origin PurchaseOrigin => m_purchaseOrigin;

    public static IEnumerator ShowCoroutine(MonoBehaviour coroutineRunner, PopupType popupType, Origin origin, LimitedTimeOffer offer)
    {
        var sceneManager = ManagerCollection.Get<SceneTransitionManager>();

        // Waits for the popup scene to load before it looks up the popup instance. If the lookup
        // fails, the coroutine ends without showing anything.
        yield return coroutineRunner.StartCoroutine(sceneManager.LoadPopupAysnc(popupType));

        LimitedTimeOfferPopup popup = sceneManager.GetCurrentPopup<LimitedTimeOfferPopup>();
        if (popup != null)
        {
            popup.m_offer = offer;
            popup.m_purchaseOrigin = origin;

            popup.Populate();

            yield return popup.WaitForClose();
        }
    }

    public static IEnumerator ShowCoroutine(MonoBehaviour coroutineRunner, PopupType popupType, GameObject visualPrefab, Origin origin, LimitedTimeOffer offer, Action<String> callback)
    {
        var sceneManager = ManagerCollection.Get<SceneTransitionManager>();

        yield return coroutineRunner.StartCoroutine(sceneManager.LoadPopupAysnc(popupType));

        LimitedTimeOfferPopup popup = sceneManager.GetCurrentPopup<LimitedTimeOfferPopup>();
        if (popup != null)
        {
            popup.m_offer = offer;
            popup.m_purchaseOrigin = origin;
            popup.m_visualPrefab = visualPrefab;   

            popup.Populate();

            // The callback runs after Populate even when Populate has closed the popup. It
            // dereferences offer, so this overload needs a non-null offer.
            callback?.Invoke(offer.ProductId);

            yield return popup.WaitForClose();
        }
    }

    protected void Start()
    {
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
    }

    protected void Populate()
    {
        DKCLog.Debug($"Populating {m_offer}");

        m_store = ManagerCollection.Get<PurchaseManager>();
        if (!m_store)
        {
            DKCLog.Error("Could not find store manager");
            Close();
            return;
        }

        // An offer with no bundle data, or one that has expired, closes the popup before any UI is
        // filled.
        if (m_offer == null || Offer.BundleData == null || m_offer.IsExpired)
        {
            DKCLog.Error("Offer expired or is not valid");
            Close();
            return;
        }

        if (!m_store.TryGetProduct(m_offer.ProductId, out m_product))
        {
            DKCLog.Error("Could not find product in catalogue");
            Close();
            return;
        }

        // Visuals are spawned before the populator null check, because SpawnVisuals replaces
        // m_chestStoreItem with the populator from the prefab.
        if(m_visualPrefab != null)
        {
            SpawnVisuals(m_visualPrefab);
        }

        if (m_chestStoreItem == null)
        {
            DKCLog.Error("No store item populator defined");
            Close();
            return;
        }

        if (!m_chestStoreItem.Populate(m_product, m_store, m_offer))
        {
            Close();
            DKCLog.Error("Failed to populate store item");
            return;
        }

        Singleton<Tracking>.Instance.SendButtonActionEvent(FunnelData.FunnelType.Monetization, Tracking.Button.AccessedScreenWithButton);
        if (m_offer.IsFirstTimeOffer)
        {
            Singleton<Tracking>.Instance.SendButtonActionEvent(FunnelData.FunnelType.FirstTimeOffer, Tracking.Button.AccessedScreenWithButton);
        }
        else
        {
            // Only offers that are not first-time offers with a known origin send the CTA
            // impression event.
            if (m_purchaseOrigin != Origin.none)
            {
                CTAAnalyticGenerator.SendLimitedTimeOfferEvent(m_purchaseOrigin.ToString(), m_offer.GetCTAEventImpressionName(), "Buy Pressed", CTAAnalyticGenerator.CountType.Impression);
            }

            Singleton<Tracking>.Instance.SendFunnelEvent(FunnelData.FunnelType.LTEAcquire, 1, 0, m_offer.EventData.RewardID, m_offer.GetTrackingFunnelVersionOverride());
        }
    }

    /// <summary>
    /// Replaces any earlier visuals instance, then points the populator, the animator and the
    /// visuals' back-reference at the new instance. Awake is called again after these fields are
    /// swapped.
    /// </summary>
    void SpawnVisuals(GameObject prefab)
    {
        if(m_visualsInstance != null)
        {
            DKCLog.Warning("Spawning visuals for limited time offer popup again.");
            Destroy(m_visualsInstance);                        
        }
        m_visualsInstance = Instantiate(prefab, gameObject.transform);
        LimitedTimeOfferPopupVisuals visuals = m_visualsInstance.GetComponent<LimitedTimeOfferPopupVisuals>();
        visuals.Popup = this;
        m_chestStoreItem = visuals.ChestStoreItemPopulator;
        m_popAnimator = m_visualsInstance.GetComponent<Animator>();

        Awake();
    }

    protected void Update()
    {
        // Calling Populate again on an expired offer fails its expiry check, which closes the
        // popup.
        if (m_offer != null && m_offer.IsExpired)
        {
            Populate();
        }
    }

    private void OnEnable()
    {
        PurchaseManager.PurchaseSucceeded += OnPurchaseSucceeded;

        // Runs every time the popup is enabled, after the success handler is subscribed.
        ManagerCollection.Get<PurchaseManager>().FixIncompletedTransactions();
    }

    private void OnDisable()
    {
        // Unsubscribes so that a disabled popup doesn't react to other purchases.
        PurchaseManager.PurchaseSucceeded -= OnPurchaseSucceeded;
    }

    public void _Purchase()
    {
        // The purchase request goes out first, and the button tracking events follow.
        m_chestStoreItem.Purchase(m_purchaseOrigin);

        Singleton<Tracking>.Instance.SendButtonActionEvent(FunnelData.FunnelType.Monetization, Tracking.Button.PressesButton);
        if (m_offer.IsFirstTimeOffer)
        {
            Singleton<Tracking>.Instance.SendButtonActionEvent(FunnelData.FunnelType.FirstTimeOffer, Tracking.Button.PressesButton);
        }
        else if (m_purchaseOrigin != Origin.none)
        {
            CTAAnalyticGenerator.SendLimitedTimeOfferEvent(m_purchaseOrigin.ToString(), m_offer.GetCTAEventImpressionName(), "Buy Pressed", CTAAnalyticGenerator.CountType.Conversion);
        }
    }

    void OnPurchaseSucceeded(StoreProduct product, Chest chest, RewardDefinition reward)
    {
        // Only a successful purchase of the product this popup shows closes it.
        if (m_product == product)
        {
            Singleton<Tracking>.Instance.SendPurchaseSuccessEvent(m_offer.IsFirstTimeOffer);
            CloseNow();
        }
    }

    public override void Close()
    {
        if (m_chestStoreItem != null)
        {
            m_chestStoreItem.OnClose();
        }
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
        base.Close();
    }
    
}
