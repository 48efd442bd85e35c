/*
 * Shows the not-enough-gems popup and sends the store on to the gems section. ShowCoroutine loads
 * the popup scene, then finds the loaded popup and copies in the analytics details. It then
 * populates the popup and yields until the popup closes. The impression name, category and
 * subcategory stored on the popup are shared by Populate and _Store, which report impression and
 * conversion events with them.
 */
using MelriLor.PCubed;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A popup to prompt the player to buy gems or offer them gems for free. Created since there's nowhere to investigate when it comes to how the popups scenes are populated.
/// </summary>
public class NotEnoughGemsPopup : Popup
{
    private string                   m_impressionName;
    private CTAAnalyticGenerator.CTACategory m_category;
    private string                   m_subcategory;
    
    /// <summary>
    /// Must be run as a coroutine by a caller that stays alive; the same runner also drives the
    /// scene load.
    /// </summary>
    public static IEnumerator ShowCoroutine(MonoBehaviour coroutineRunner, string impressionName = null, CTAAnalyticGenerator.CTACategory category = CTAAnalyticGenerator.CTACategory.IAP, string subcategory = null)
    {
        SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();
        yield return coroutineRunner.StartCoroutine(sceneManager.LoadPopupAysnc(PopupType.NotEnoughGems));

        NotEnoughGemsPopup popup = sceneManager.GetCurrentPopup<NotEnoughGemsPopup>();
        // If the loaded scene does not hold this popup type, the coroutine ends without populating
        // or waiting.
        if (popup != null)
        {
            popup.m_impressionName = impressionName;
            popup.m_category       = category;
            popup.m_subcategory    = subcategory;
            popup.Populate();

            yield return popup.WaitForClose();
        }
    }

    private void Populate()
    {
        // Analytics events are sent only when both the impression name and the subcategory were
        // given; the category alone is not enough.
        if (m_impressionName != null && m_subcategory != null)
        {
            CTAAnalyticGenerator.GenerateCTAAnalyticEvent(m_impressionName, CTAAnalyticGenerator.CountType.Impression, m_category, m_subcategory);
        }

        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
    }

    /// <summary>
    /// Sends a conversion event, points the store at its gems section, then closes and opens the
    /// store popup.
    /// </summary>
    public void _Store()
    {
        if (m_impressionName != null && m_subcategory != null)
        {
            CTAAnalyticGenerator.GenerateCTAAnalyticEvent(m_impressionName, CTAAnalyticGenerator.CountType.Conversion, m_category, m_subcategory);
        }

        ManagerCollection.Get<PurchaseManager>().SetQueueScoreState(PurchaseManager.StorePosition.Gems);
        CloseNow();
        // Runs on the SceneTransitionManager because this popup has just been closed. A null
        // impression name becomes "_Store" when concatenated.
        ManagerCollection.Get<SceneTransitionManager>().StartCoroutine(StorePopup.ShowCoroutineWithImpression(m_impressionName + "_Store", m_category, m_subcategory));
    }


}
