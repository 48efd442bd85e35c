/*
 * Shows the contents, price and buy button for a chest. ShowPopup starts ShowCoroutine on the
 * caller's MonoBehaviour, which loads the popup, copies the display type, collectable and purchase
 * callback into it, fills it with Populate and then waits until it closes. Populate reads the
 * chest and reward definitions from the managers to choose the icons, currency text, rarity rows
 * and which buy button shows. _PurchasedPressed runs the caller's callback and closes; no currency
 * is spent in this class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChestInfoPopup : Popup
{
    [SerializeField]
    private BasicTopBar m_topbar;

    [SerializeField]
    private DKCButton m_gemBuyButton;

    [SerializeField]
    private DKCButton m_keyBuyButton;

    [SerializeField]
    private ChestImagePopulator m_chestPopulator;
    
    [SerializeField]
    private Text m_nameText;

    [SerializeField]
    private GameObject m_monsterIcon;

    [SerializeField]
    private GameObject m_spellIcon;

    [SerializeField]
    private GameObject m_trapIcon;

    [SerializeField]
    private Text m_goldGemsText;

    [SerializeField]
    private CollectablePopulator m_collectablePopulator;

    [SerializeField]
    private List<MonsterChestRarity> m_chestRaritys = new List<MonsterChestRarity>();

    [SerializeField]
    private GameObject m_chestPurchaseLimit;

    /// <summary>
    /// Optional action run by _PurchasedPressed; ShowCoroutine sets it only when the caller passes
    /// one.
    /// </summary>
    private Action purchasedCallback;
    private Chest m_chest;
    private ICollectable m_collectable;
    /// <summary>
    /// Must be set before Populate runs; Off hides both buy buttons.
    /// </summary>
    private ChestInfoDisplayType m_displayType;

    private void Start()
    {
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
    }

    /// <summary>
    /// Static entry point. The coroutine runs on the caller's MonoBehaviour because the popup
    /// instance exists only after its load finishes. By default it shows info only, with no
    /// callback or collectable.
    /// </summary>
    public static void ShowPopup(MonoBehaviour coroutineRunner, Chest chest, ChestInfoDisplayType displayType = ChestInfoDisplayType.InfoOnly, Action purchasedCallback = null, ICollectable collectable = null)
    {
        coroutineRunner.StartCoroutine(ShowCoroutine(coroutineRunner, chest, displayType, purchasedCallback, collectable));
    }
    
    public static IEnumerator ShowCoroutine(MonoBehaviour coroutineRunner, Chest chest, ChestInfoDisplayType displayType, Action purchasedCallback, ICollectable collectable)
    {
        SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();
        // Waits for the async popup load to finish before looking up the instance.
        yield return coroutineRunner.StartCoroutine(sceneManager.LoadPopupAysnc(PopupType.ChestInfo));
        
        // If the lookup fails, nothing is shown and the coroutine ends without waiting.
        ChestInfoPopup popup = sceneManager.GetCurrentPopup<ChestInfoPopup>();
        if(popup != null)
        {
            sceneManager.SetUIState(PopupType.GemsToGold);
            
            if(purchasedCallback != null)
            {
                popup.purchasedCallback = purchasedCallback;
            }

            // These fields must be set before Populate, which reads them to pick the buy button
            // and the collectable section.
            popup.m_displayType = displayType;
            popup.m_collectable = collectable;
            popup.Populate(chest);
            
            // Yielding here means a caller that yields ShowCoroutine resumes only after the popup
            // has closed.
            yield return popup.WaitForClose();
        }
    }

    public void Populate(Chest chest)
    {
        m_chest = chest;

        // A null chest and a chest with no definition take the same path: log a warning and close.
        ChestDefinition chestInfo = m_chest != null ? m_chest.Definition : null;
        if(chestInfo == null)
        {
            DKCLog.Warning("Chest specified for monster chest is invalid");
            Close();
            return;
        }

        RewardDefinition reward = ManagerCollection.Get<RewardManager>().FindReward(chestInfo.RewardID);
        if(reward == null)
        {
            DKCLog.Warning("Chest specified for monster chest is invalid");
            Close();
            return;
        }
        
        m_chestPopulator.SetChest(chestInfo.Type);

        m_nameText.text = LocalisationStrings.GetFullChestName(chestInfo);
        Color chestColour = ManagerCollection.Get<ChestManager>().Visuals.GetColourForChestType(chestInfo.Type);
        m_nameText.color = chestColour;

        m_monsterIcon.SetActive(reward.MinimumMonsterCollectableRewards > 0);
        m_spellIcon.SetActive(reward.MinimumSpellCardCollectableRewards > 0);
        m_trapIcon.SetActive(reward.MinimumTrapCollectableRewards > 0);

        // Currency text follows the reward minimums: both above zero shows gold and gems, only
        // premium shows gems, only soft shows gold, and neither hides the text. For example,
        // PremiumCurrencyMin 0 and SoftCurrencyMin 500 picks POPUP_GOLD.
        if(reward.PremiumCurrencyMin > 0 && reward.SoftCurrencyMin > 0)
        {
            m_goldGemsText.SetLocalisedText("POPUP_GOLD_AND_GEMS");
            m_goldGemsText.gameObject.SetActive(true);
        }
        else if(reward.PremiumCurrencyMin > 0)
        {
            m_goldGemsText.SetLocalisedText("POPUP_GEMS");
            m_goldGemsText.gameObject.SetActive(true);
        }
        else if(reward.SoftCurrencyMin > 0)
        {
            m_goldGemsText.SetLocalisedText("POPUP_GOLD");
            m_goldGemsText.gameObject.SetActive(true);
        }
        else
        {
            m_goldGemsText.gameObject.SetActive(false);
        }

        for(int i = 0; i < m_chestRaritys.Count; i++)
        {
            m_chestRaritys[i].Initialise(chestInfo);
        }

        // The limit badge starts hidden and can be shown again only on the premium-currency path
        // below.
        if(m_chestPurchaseLimit != null)
        {
            m_chestPurchaseLimit.SetActive(false);
        }

        // Buy button choice: Off hides both; premium currency shows the gem button; raid keys show
        // the key button; any other purchase currency leaves both buttons as they were.
        if(m_displayType == ChestInfoDisplayType.Off)
        {
            m_gemBuyButton.gameObject.SetActive(false);
            m_keyBuyButton.gameObject.SetActive(false);
        }
        else if(chestInfo.PurchaseCurrency == Currency.PremiumCurrency)
        {
            m_gemBuyButton.SetSpecifiedText(String.Format("{0} {1}", "<img=premium/>", chestInfo.PurchaseCost.ToStringStandard()));
            
            ChestCapManager chestCapManager = ManagerCollection.Get<ChestCapManager>();
            // The chest counts as capped only when a cap manager exists and its cap is both
            // enabled and reached.
            bool capped = chestCapManager != null && chestCapManager.IsCapEnabled && chestCapManager.IsCapped;

            if(m_chestPurchaseLimit != null)
            {
                m_chestPurchaseLimit.SetActive(chestCapManager.IsCapEnabled);
            }

            Wallet gemWallet = Profile.Instance.GetWallet(Currency.PremiumCurrency);
            bool canAfford = gemWallet.CanAfford(chestInfo.PurchaseCost);

            // Capped wins over affordable, so a capped chest is disabled even if the wallet could
            // pay. Otherwise the button gets CTA styling when affordable and Normal when not.
            if(capped)
            {
                m_gemBuyButton.SetState(DKCButton.ButtonStates.Disabled);
            }
            else if(canAfford)
            {
                m_gemBuyButton.SetState(DKCButton.ButtonStates.CTA);
            }
            else
            {
                m_gemBuyButton.SetState(DKCButton.ButtonStates.Normal);
            }

            m_gemBuyButton.gameObject.SetActive(true);
            m_keyBuyButton.gameObject.SetActive(false);
        }
        else if(chestInfo.PurchaseCurrency == Currency.RaidKeyCurrency)
        {
            m_keyBuyButton.SetSpecifiedText(String.Format("{0} {1}", "<img=attack_key/>", chestInfo.PurchaseCost.ToStringStandard()));

            Wallet gemWallet = Profile.Instance.GetWallet(Currency.RaidKeyCurrency);
            // Affordability is checked against the raid-key wallet, and no cap applies to key
            // purchases.
            bool canAfford = gemWallet.CanAfford(chestInfo.PurchaseCost);

            if(canAfford)
            {
                m_keyBuyButton.SetState(DKCButton.ButtonStates.CTA);
            }
            else
            {
                m_keyBuyButton.SetState(DKCButton.ButtonStates.Normal);
            }

            m_keyBuyButton.gameObject.SetActive(true);
            m_gemBuyButton.gameObject.SetActive(false);
        }

        // The collectable section shows only when a collectable was passed to ShowPopup.
        if(m_collectable == null)
        {
            m_collectablePopulator.SetVisible(false);
        }
        else
        {
            m_collectablePopulator.SetVisible(true);
            m_collectablePopulator.Populate(m_collectable);
        }

        // The top bar is set up last, after the early-close checks have passed.
        m_topbar.Initialize(this);
    }

    public void _PurchasedPressed()
    {
        // Nothing happens if Populate never received a chest.
        if(m_chest == null)
        {
            return;
        }

        if(purchasedCallback != null)
        {
            purchasedCallback();
        }

        Close();
    }
    
    public override void Close()
    {
        // Plays the popup sound before closing, including when Populate closes early.
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
        base.Close();
    }
}
