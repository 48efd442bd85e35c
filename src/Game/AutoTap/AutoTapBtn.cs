/*
 * Shows the auto-tap purchase button during a raid and charges for it: in poison currency when the
 * wallet can afford the poison cost, otherwise in premium currency. Awake loads both prices and
 * writes them into the price labels. RaidStart stores the raid, shows the button, hooks Refresh to
 * poison wallet changes and forces a first refresh. Refresh shows whichever price set applies and
 * logs impressions, while OnClick pays, starts AutoTapManager for the raid and hides the button.
 * Only Audit raids are handled; any other raid logs an error.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoTapBtn : MonoBehaviour
{
    [SerializeField]
    private Text[] m_poisonTexts;
    [SerializeField]
    private Text[] m_premiumTexts;

    /// <summary>
    /// True while Refresh is subscribed to the poison wallet; RaidStart sets it once, and
    /// Deactivate clears it when it unsubscribes.
    /// </summary>
    private bool m_initialized;
    private Raid m_currentRaid;

    /// <summary>
    /// Last result of Refresh: OnClick uses it to pick the payment path, and Refresh compares
    /// against it to detect a change.
    /// </summary>
    private bool m_poisonAvailable;
    /// <summary>
    /// These defaults are kept only when no AuditManager is registered; Awake otherwise replaces
    /// both.
    /// </summary>
    private double m_poisonCost = 3;
    private double m_premiumCost = 2;

    private void Awake()
    {
        AuditManager auditManager = ManagerCollection.Get<AuditManager>();
        if (auditManager!=null)
        {
            m_poisonCost = auditManager.RaidValues.AutoTapPoisonCost;
            m_premiumCost = auditManager.RaidValues.PoisonGemSkipCost;
        }

        for (int i = 0; i < m_poisonTexts.Length; ++i)
        {
            m_poisonTexts[i].text = m_poisonCost.ToString();
        }

        for (int i = 0; i < m_premiumTexts.Length; ++i)
        {
            m_premiumTexts[i].text = m_premiumCost.ToString();
        }
    }

    public void RaidStart(Raid raid)
    {
        m_currentRaid = raid;
        gameObject.SetActive(true);
        // Guard so a second RaidStart without RaidEnd does not add the handler twice, which would
        // run Refresh twice per wallet change.
        if (!m_initialized)
        {
            m_initialized = true;
            SingletonInstance<Profile>.Instance.GetWallet(Currency.PoisonCurrency).OnCurrencyChanged += Refresh;
        }
        // Passing true logs an impression at the start of each raid, even when availability
        // matches the value left over from the previous raid.
        Refresh(true);
    }

    public void RaidEnd()
    {
        m_currentRaid = null;
        Deactivate();
    }

    private void Deactivate()
    {
		gameObject.SetActive(false);
		m_initialized = false;
        SingletonInstance<Profile>.Instance.GetWallet(Currency.PoisonCurrency).OnCurrencyChanged -= Refresh;
    }

    /// <summary>
    /// Overload used as the wallet's OnCurrencyChanged handler; these refreshes log an impression
    /// only when affordability flips.
    /// </summary>
    private void Refresh()
    {
        Refresh(false);
    }

    private void Refresh(bool forceImpressionEvent)
    {
        Audit audit = m_currentRaid as Audit;
        if (audit == null)
        {
            DKCLog.Error("AutoTap not currently supported in PVP!");
            return;
        }

        Wallet poisonWallet = SingletonInstance<Profile>.Instance.GetWallet(Currency.PoisonCurrency);
        bool lastFrameValue = m_poisonAvailable;

        m_poisonAvailable = poisonWallet.CanAfford(m_poisonCost);

        for (int i = 0; i < m_poisonTexts.Length; ++i)
        {
            m_poisonTexts[i].gameObject.SetActive(m_poisonAvailable);
        }
        for (int i = 0; i < m_premiumTexts.Length; ++i)
        {
            m_premiumTexts[i].gameObject.SetActive(!m_poisonAvailable);
        }

        if (m_poisonAvailable)
        {
            // Example: true last time and true now logs nothing unless forced; false last time and
            // true now logs the poison impression.
            if (forceImpressionEvent || m_poisonAvailable != lastFrameValue)
            {
                CTAAnalyticGenerator.GenerateCTAAnalyticEvent("AutoTap_Button_With_Poison", CTAAnalyticGenerator.CountType.Impression, CTAAnalyticGenerator.CTACategory.FeatureConsumption, audit.Definition.ID);
            }
        }
        else if (forceImpressionEvent || m_poisonAvailable != lastFrameValue)
        {
            CTAAnalyticGenerator.GenerateCTAAnalyticEvent("AutoTap_Button_With_Gems", CTAAnalyticGenerator.CountType.Impression, CTAAnalyticGenerator.CTACategory.FeatureConsumption, audit.Definition.ID);
        }
    }

    public void OnClick()
    {
        if (m_currentRaid==null)
        {
            return;
        }

        Audit audit = m_currentRaid as Audit;
        if (audit == null)
        {
            DKCLog.Error("AutoTap not currently supported in PVP!");
            return;
        }

        if (m_poisonAvailable)
        {
            Wallet poisonWallet = SingletonInstance<Profile>.Instance.GetWallet(Currency.PoisonCurrency);
            // Unhooked before spending so the wallet change from Spend does not refresh a button
            // that is about to be hidden; it is hooked again below if the spend fails.
            poisonWallet.OnCurrencyChanged -= Refresh;
            if (poisonWallet.Spend(m_poisonCost, EconomyTracking.Context.Poison_Use))
            {
                CTAAnalyticGenerator.GenerateCTAAnalyticEvent("AutoTap_Button_With_Poison", CTAAnalyticGenerator.CountType.Conversion, CTAAnalyticGenerator.CTACategory.FeatureConsumption, audit.Definition.ID);
                ManagerCollection.Get<AutoTapManager>().Activate(m_currentRaid);
                Deactivate();
            }
            else
            {
                poisonWallet.OnCurrencyChanged += Refresh;
            }
        }
        else
        {
            //Spend poison from gem first if you don't have enough poison
            Wallet premiumWallet = SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency);
            // Gem path: once gems are spent, the poison cost is added to the poison wallet and
            // spent straight away, so the purchase is tracked as a conversion followed by a poison
            // use.
            if (premiumWallet.Spend(m_premiumCost, EconomyTracking.Context.Gems_to_Poison_Conversion))
            {
                SingletonInstance<Profile>.Instance.GetWallet(Currency.PoisonCurrency).OnCurrencyChanged -= Refresh;
                CTAAnalyticGenerator.GenerateCTAAnalyticEvent("AutoTap_Button_With_Gems", CTAAnalyticGenerator.CountType.Conversion, CTAAnalyticGenerator.CTACategory.FeatureConsumption, audit.Definition.ID);

                Wallet poisonWallet = SingletonInstance<Profile>.Instance.GetWallet(Currency.PoisonCurrency);
                poisonWallet.Add(m_poisonCost, EconomyTracking.Context.Gems_to_Poison_Conversion);
                poisonWallet.Spend(m_poisonCost, EconomyTracking.Context.Poison_Use);
                ManagerCollection.Get<AutoTapManager>().Activate(m_currentRaid);
                Deactivate();
            }
            else
            {
                // When the gem spend fails, the button and its wallet hook stay as they were and a
                // not-enough-gems popup is shown.
                StartCoroutine(NotEnoughGemsPopup.ShowCoroutine(this, "AutoTap_Not_Enough_Gems", CTAAnalyticGenerator.CTACategory.IAP, audit.Definition.ID));
            }
        }

        // Reached after every click on an Audit raid, whether or not a spend succeeded.
        SingletonInstance<Profile>.Instance.ProcessSaveQueueNow(true);
    }
}
