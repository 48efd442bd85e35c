using System.Collections;
using AppServer;
using MelriLor.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown when the player's raid energy is spent: shows when it refills by itself, and offers to refill it now for gems.
/// The app server refills it (event/reset_energy); PopupResult tells the raid start what the player chose.
/// </summary>
public class EnergyPurchasePopup : Popup
{
    public enum Result
    {
        NotPurchased,
        Purchased,
        CantAffordPurchase
    }

    [SerializeField]
    private SmartText m_costText;

    [SerializeField]
    private Text m_refillTimeText;

    [SerializeField]
    private DKCButton m_purchaseButton;

    private Result m_result = Result.NotPurchased;
    private bool m_isPurchasing = false;
    private int m_displayedSeconds = -1;

    public Result PopupResult
    {
        get { return m_result; }
    }

    private void OnEnable()
    {
        m_costText.SetText(string.Format("<img=premium/> {0}", ManagerCollection.Get<EnergyManager>().RefillGemCost));
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
    }

    private void Update()
    {
        double secondsLeft = ManagerCollection.Get<EnergyManager>().ResetTimeStamp - DKCTime.UtcNowTimestamp;
        int seconds = Mathf.Max(0, (int)System.Math.Ceiling(secondsLeft));
        if (seconds != m_displayedSeconds)
        {
            m_displayedSeconds = seconds;
            m_refillTimeText.SetText(TimeFormatter.TimeToString(seconds));
        }
    }

    /// <summary>Refill button: pays the gems and refills the energy.</summary>
    public void _Purchase()
    {
        if (!m_isPurchasing)
        {
            StartCoroutine(PurchaseRoutine());
        }
    }

    /// <summary>Close button: no refill.</summary>
    public void _Cancel()
    {
        m_result = Result.NotPurchased;
        Close();
    }

    private IEnumerator PurchaseRoutine()
    {
        EnergyManager energy = ManagerCollection.Get<EnergyManager>();
        int cost = energy.RefillGemCost;
        Wallet premiumWallet = SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency);

        if (!premiumWallet.CanAfford(cost))
        {
            m_result = Result.CantAffordPurchase;
            SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();
            CloseNow();
            // Run on the scene manager: this popup's scene is being unloaded
            sceneManager.StartCoroutine(NotEnoughGemsPopup.ShowCoroutine(sceneManager, null, CTAAnalyticGenerator.CTACategory.IAP));
            yield break;
        }

        m_isPurchasing = true;
        m_purchaseButton.SetState(DKCButton.ButtonStates.Disabled);

        AsyncOperation<EventService.ResetEnergyResult> operation = ManagerCollection.Get<OnlineServiceManager>().GetService<EventService>().ResetEnergy();
        yield return StartCoroutine(operation.RetryableWait(true));

        m_isPurchasing = false;
        m_purchaseButton.SetState(DKCButton.ButtonStates.Normal);

        if (operation.IsSuccessful)
        {
            // The server's energy state is the one that counts
            energy.ParseEnergyRequest(operation.Request);
            SingletonInstance<Profile>.Instance.QueueSave(energy);
        }

        if (operation.IsSuccessful && operation.Data.Reset)
        {
            premiumWallet.Spend(cost, EconomyTracking.Context.PvP_Event);
            m_result = Result.Purchased;
            Close();
        }
        else
        {
            DKCLog.Warning("EnergyPurchasePopup: the energy refill failed");
            m_result = Result.NotPurchased;
        }
    }
}
