using System.Collections;
using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player their monthly card has only a few daily payouts left, and offers to top it up in the store.
/// </summary>
public class MonthlyCardUpsellPopup : Popup
{
    private const string ImpressionName = "MonthlyCardUpsell";

    [SerializeField]
    private Text m_daysRemainingText;

    private int m_daysRemaining;

    public static IEnumerator ShowCoroutine(MonoBehaviour coroutineRunner, int daysRemaining)
    {
        SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();
        yield return coroutineRunner.StartCoroutine(sceneManager.LoadPopupAysnc(PopupType.MonthlyCardUpsell));

        MonthlyCardUpsellPopup popup = sceneManager.GetCurrentPopup<MonthlyCardUpsellPopup>();
        if (popup != null)
        {
            popup.Populate(daysRemaining);
            yield return popup.WaitForClose();
        }
    }

    private void Populate(int daysRemaining)
    {
        m_daysRemaining = daysRemaining;

        string daysKey = m_daysRemaining == 1 ? "SINGLEDAY_REMAINING" : "DAYS_REMAINING";
        m_daysRemainingText.SetText(string.Format("{0} {1}. {2}", m_daysRemaining, Localisation.Instance.Translate(daysKey),
            Localisation.Instance.Translate("MONTHLY_CARD_EXPIRE_SOON")));

        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
    }

    /// <summary>Top-up button: opens the store at the monthly cards.</summary>
    public void _Store()
    {
        ManagerCollection.Get<PurchaseManager>().SetQueueScoreState(PurchaseManager.StorePosition.MonthlyCard);

        CloseNow();
        ManagerCollection.Get<SceneTransitionManager>().StartCoroutine(
            StorePopup.ShowCoroutineWithImpression(ImpressionName, CTAAnalyticGenerator.CTACategory.Subscription));
    }
}
