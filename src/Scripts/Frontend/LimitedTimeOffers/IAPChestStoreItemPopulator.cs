/*
 * Shows one chest product in the store or in a limited time offer and starts its purchase.
 * Populate stores the product, store manager and optional offer, then resolves a chest ID and
 * builds the chest with its contents. It fills the title, chest name, rarity widgets, bonus
 * currency rows, a featured character and the cost from the chest's combined content. While an
 * offer is set, Update redraws the countdown once per whole second. Purchase relies on the fields
 * Populate set and returns early until Populate has run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Core;
using MelriLor.Store;
using MelriLor.UI;

public class IAPChestStoreItemPopulator : MonoBehaviour
{
    // The origin for when purchases are not event limited time offers
    [SerializeField] private LimitedTimeOfferPopup.Origin m_defaultPurchaseOrigin;
    [SerializeField] private OfferCharacterPopulator m_characterPopulator;
    [SerializeField] private MelriLor.Localisation.LocaliseText m_titleText;
    [SerializeField] private MelriLor.Localisation.LocaliseText m_chestText;
    [SerializeField] private Text m_timerText;
    [SerializeField] private SmartText m_additionalTimerText;
    [SerializeField] private StoreItemText m_costText;

    [Header("Hiring bonus")]
    [SerializeField] private GameObject m_premiumCurrencyBonus;
    [SerializeField] private SmartText m_premiumText;
    [SerializeField] private Text m_premiumTextOnlyText;

    [SerializeField] private GameObject m_keysCurrencyBonus;
    [SerializeField] private Text m_keysTextOnlyText;

    [SerializeField] private GameObject m_poisonCurrencyBonus;
    [SerializeField] private Text m_poisonTextOnlyText;

    [SerializeField] private GameObject m_softCurrencyBonus;
    [SerializeField] private SmartText m_softText;
    [SerializeField] private Text m_softTextOnlyText;

    private StoreProduct m_product;
    private PurchaseManager m_store;
    private Chest m_chest;
    private LimitedTimeOffer m_offer;
    private int m_prevSecondsRemaining;
    private RewardContent m_combinedContent;
    /// <summary>
    /// Filled once in Awake with every MonsterChestRarity under this object. Populate initialises
    /// each with the current chest's definition.
    /// </summary>
    private List<MonsterChestRarity> m_chestRaritys = new List<MonsterChestRarity>();

    public Chest RewardChest
    {
        get { return m_chest; }
    }

    public StoreProduct Product
    {
        get { return m_product; }
    }

    public LimitedTimeOffer Offer
    {
        get { return m_offer; }
    }

    private void Awake()
    {
        // Runs once, so rarity components added under this object after Awake are never
        // initialised by Populate.
        GetComponentsInChildren<MonsterChestRarity>(m_chestRaritys);
    }

    /// <summary>
    /// Returns false when no chest ID can be found or the chest can't be built.
    /// LimitedTimeOfferPopup closes itself on false. The three fields must be set before
    /// GetChestID, because it reads m_product and m_offer.
    /// </summary>
    public bool Populate(StoreProduct product, PurchaseManager storeManager, LimitedTimeOffer offer = null)
    {
        m_store = storeManager;
        m_product = product;
        m_offer = offer;

        string chestId = GetChestID();
        if (chestId == null)
        {
            DKCLog.Error("Could not find chest_id property in {0}", m_product.name);
            return false;
        }

        m_chest = ManagerCollection.Get<ChestManager>().MakeChest(chestId);
        if (m_chest == null)
        {
            DKCLog.Error("Missing chest {0}", chestId);
            return false;
        }

        // Contents are created before GetCombinedContent is read below, so the currency rows and
        // character come from this chest.
        m_chest.CreateChestContents(EconomyTracking.Context.Debug, offer);

        for (int i = 0; i < m_chestRaritys.Count; i++)
        {
            m_chestRaritys[i].Initialise(m_chest.Definition);
        }

        // The title is only set when the product has a "key" property. Otherwise it keeps whatever
        // text it already had.
        if (m_titleText != null && product.Properties.ContainsKey("key"))
        {
            m_titleText.SetKey(product.Properties["key"]);
        }

        if (m_chestText != null)
        {
            m_chestText.SetKey(LocalisationStrings.GetChestNameFull(m_chest.Definition.Type));
        }

        string timeString = string.Empty;
        if (m_offer != null)
        {
            double startTime = m_offer.SecondsRemaining;
            timeString = startTime.TimeToString();
            // Seeds the last drawn second so Update doesn't redraw the same value. For example,
            // 125.7 seconds draws as 125, and Update next redraws when the floor reaches 124.
            // Unlike Update, this path doesn't clamp at zero.
            m_prevSecondsRemaining = (int)System.Math.Floor(startTime);
        }

        if (m_timerText != null)
        {
            // Both timer texts are hidden when there is no offer, and then they are given an empty
            // string.
            m_timerText.gameObject.SetActive(m_offer != null);
            m_timerText.SetText(timeString);
        }

        if (m_additionalTimerText != null)
        {
            m_additionalTimerText.gameObject.SetActive(m_offer != null);
            m_additionalTimerText.SetLocalisedTextParams(timeString);
        }

        m_combinedContent = m_chest.GetCombinedContent();

        // Each currency row below works the same way. A positive amount shows its container and
        // writes the amount. Zero or less hides the container and leaves its texts unchanged.
        if (m_combinedContent.PremiumCurrency > 0)
        {
            if (m_premiumCurrencyBonus != null)
            {
                m_premiumCurrencyBonus.Show();
            }

            if (m_premiumText != null)
            {
                // The rich-text tag in front of the amount puts the currency icon before the
                // number in the SmartText.
                m_premiumText.SetText(string.Format("{0}{1}", "<img=premium/>", m_combinedContent.PremiumCurrency.CurrencyToString()));
            }

            if (m_premiumTextOnlyText != null)
            {
                m_premiumTextOnlyText.SetText(m_combinedContent.PremiumCurrency.CurrencyToString());
            }
        }
        else if (m_premiumCurrencyBonus != null)
        {
            m_premiumCurrencyBonus.Hide();
        }

        if (m_combinedContent.RaidKeysCurrency > 0)
        {
            if (m_keysCurrencyBonus != null)
            {
                m_keysCurrencyBonus.Show();
            }

            if (m_keysTextOnlyText != null)
            {
                m_keysTextOnlyText.SetText(m_combinedContent.RaidKeysCurrency.CurrencyToString());
            }
        }
        else if (m_keysCurrencyBonus != null)
        {
            m_keysCurrencyBonus.Hide();
        }

        if (m_combinedContent.PoisonCurrency > 0)
        {
            if (m_poisonCurrencyBonus != null)
            {
                m_poisonCurrencyBonus.Show();
            }

            if (m_poisonTextOnlyText != null)
            {
                m_poisonTextOnlyText.SetText(m_combinedContent.PoisonCurrency.CurrencyToString());
            }
        }
        else if (m_poisonCurrencyBonus != null)
        {
            m_poisonCurrencyBonus.Hide();
        }

        if (m_combinedContent.SoftCurrency > 0)
        {
            if (m_softCurrencyBonus != null)
            {
                m_softCurrencyBonus.Show();
            }

            if (m_softText != null)
            {
                m_softText.SetText(string.Format("{0}{1}", "<img=soft/>", m_combinedContent.SoftCurrency.CurrencyToString()));
            }

            if (m_softTextOnlyText != null)
            {
                m_softTextOnlyText.SetText(m_combinedContent.SoftCurrency.CurrencyToString());
            }
        }
        else if (m_softCurrencyBonus != null)
        {
            m_softCurrencyBonus.Hide();
        }

        if (m_characterPopulator != null)
        {
            CharacterReward characterReward = null;
            if (m_offer != null)
            {
                // With an offer, the featured reward is the entry whose ID matches the offer's
                // RewardID, taken from the list that fits the offer type. Any other type leaves
                // characterReward null, so the populator is hidden.
                switch (offer.EventData.RewardType)
                {
                    case LimitedTimeOfferDefinition.LimitedTimeOfferType.Monster:
                        characterReward = GetRewardWithID(m_combinedContent.Characters, m_offer.EventData.RewardID);
                        break;
                    case LimitedTimeOfferDefinition.LimitedTimeOfferType.Trap:
                        characterReward = GetRewardWithID(m_combinedContent.Traps, m_offer.EventData.RewardID);
                        break;
                    case LimitedTimeOfferDefinition.LimitedTimeOfferType.SpellCard:
                        characterReward = GetRewardWithID(m_combinedContent.Spells, m_offer.EventData.RewardID);
                        break;
                }
            }
            else if (m_combinedContent.Characters != null && m_combinedContent.Characters.Count > 0)
            {
                // Without an offer, the first character in the combined content is featured.
                characterReward = m_combinedContent.Characters[0];
            }

            if (characterReward == null)
            {
                DKCLog.Info("Could not find character property in this reward", m_chest.Definition.RewardID);
                m_characterPopulator.Hide();
            }
            else
            {
                m_characterPopulator.Populate(characterReward, offer);
            }
        }

        if (m_costText != null)
        {
            // The offer's bundle name is passed only for offers. Plain store items pass null.
            m_costText.PopulateText(product, offer != null ? offer.BundleName : null);
        }

        return true;
    }

    /// <summary>
    /// Linear search that returns the first reward whose ID equals id. It returns null for a null
    /// list or when nothing matches.
    /// </summary>
    private CharacterReward GetRewardWithID(List<CharacterReward> rewards, string id)
    {
        if (rewards != null)
        {
            for (int i = 0; i < rewards.Count; i++)
            {
                if (rewards[i].ID == id)
                {
                    return rewards[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Event offer products take the chest from the offer's bundle data when it exists, and
    /// otherwise ask LimitedTimeOfferManager, which may receive a null offer. Other products read
    /// their "chest_id" property. If that property is missing the result is null, and Populate
    /// fails.
    /// </summary>
    private string GetChestID()
    {
        string chestID = null;
        if (m_product.Category == "LimitedTimeOfferEvent")
        {
            if (m_offer == null || m_offer.BundleData == null)
            {
                LimitedTimeOfferManager ltoManager = ManagerCollection.Get<LimitedTimeOfferManager>();
                chestID = ltoManager.GetChestID(m_offer, m_product);
            }
            else
            {
                chestID = m_offer.BundleData.ChestID;
            }
        }
        else
        {
            m_product.Properties.TryGetValue("chest_id", out chestID);
        }

        return chestID;
    }

    private void Update()
    {
        if (m_offer != null)
        {
            double timeRemaining = m_offer.SecondsRemaining;
            // Clamps negative time so an expired offer shows zero. For example, -0.4 s becomes 0,
            // so the display stops changing.
            if (timeRemaining < 0)
            {
                timeRemaining = 0;
            }

            int timeRemainingSeconds = (int)System.Math.Floor(timeRemaining);
            if (m_prevSecondsRemaining != timeRemainingSeconds)
            {
                m_prevSecondsRemaining = timeRemainingSeconds;
                string timeString = timeRemaining.TimeToString();

                if (m_timerText != null)
                {
                    m_timerText.SetText(timeString);
                }

                if (m_additionalTimerText != null)
                {
                    m_additionalTimerText.SetLocalisedTextParams(timeString);
                }
            }
        }
    }

    /// <summary>
    /// Button entry point. It uses the origin set in the inspector.
    /// </summary>
    public void _Purchase()
    {
        Purchase(m_defaultPurchaseOrigin);
    }

    public void Purchase(LimitedTimeOfferPopup.Origin origin)
    {
        // Populate sets both fields, so a purchase before Populate does nothing.
        if (m_store == null || m_product == null)
        {
            return;
        }

        // Origin.none is sent as a null origin string. Any other origin is sent as its enum name.
        string originPurchaseString = origin != LimitedTimeOfferPopup.Origin.none ? origin.ToString() : null;
        if (m_offer == null)
        {
            // Plain store items pass no chest or bundle name to the purchase.
            m_store.PurchaseProductWithChest(m_product, null, null, originPurchaseString, false);
        }
        else
        {
            // Offer purchases build a new chest from the chest ID instead of reusing m_chest. If
            // MakeChest returns null, nothing is purchased.
            Chest chestToPurchase = ManagerCollection.Get<ChestManager>().MakeChest(GetChestID());
            if (chestToPurchase != null)
            {
                m_store.PurchaseProductWithChest(m_product, chestToPurchase, m_offer.BundleName, originPurchaseString, false);

                // The LTEAcquire funnel event is sent straight after PurchaseProductWithChest
                // returns, and only when the offer's reward resolves to a collectable.
                ICollectable offerReward = m_offer.EventData.RewardType.GetCollectable(m_offer.EventData.RewardID);
                if (offerReward != null)
                {
                    Singleton<Tracking>.Instance.SendFunnelEvent(FunnelData.FunnelType.LTEAcquire, offerReward.CalculateTotalDuplicatesAcquired(), 0, offerReward.Id, m_offer.GetTrackingFunnelVersionOverride());
                }
            }
        }
    }

    /// <summary>
    /// Forwarded from LimitedTimeOfferPopup.Close so the character display can clean up.
    /// </summary>
    public void OnClose()
    {
        if (m_characterPopulator != null)
        {
            m_characterPopulator.OnClose();
        }
    }
}
