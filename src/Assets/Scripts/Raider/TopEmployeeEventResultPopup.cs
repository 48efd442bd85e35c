/*
 * A two-page popup for a finished leaderboard event. Populate plays the results sound, opens the
 * popup, marks the result as displayed, fills the local entry and the top three and resolves the
 * reward chest's type and icon; with no result or user score it logs and closes. ContinueClicked
 * fires the continue trigger and fills the second page with the local entry, the translated chest
 * name and the tier; ClaimClicked closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using MelriLor;
using MelriLor.Localisation;

public class TopEmployeeEventResultPopup : Popup {

   /// <summary>
   /// References for the first page: the top three entries and the local player's entry.
   /// </summary>
   [System.Serializable]
    public struct ResultsPageFields
    {
        [SerializeField] public LeaderboardEntryPopulator m_topEntry1;
        [SerializeField] public LeaderboardEntryPopulator m_topEntry2;
        [SerializeField] public LeaderboardEntryPopulator m_topEntry3;
        [SerializeField] public LeaderboardEntryPopulator m_localEntry;
    }

    /// <summary>
    /// References for the second page; FormerlySerializedAs keeps values saved under the old tier
    /// field name.
    /// </summary>
    [System.Serializable]
    public struct PaydayPageFields
    {
        [SerializeField] public LeaderboardEntryPopulator m_localEntry;
        [SerializeField] public Image m_chestIcon;
        [SerializeField] public LocaliseText m_chestNameText;
        [FormerlySerializedAs("m_tierDescriptionText")]
        [SerializeField] public LocaliseText m_tierText;
    }

    [SerializeField] private string m_continueTrigger = string.Empty;
    [SerializeField] private ResultsPageFields m_resultsPageFields;
    [SerializeField] private PaydayPageFields m_paydayPageFields;

    private TopEmployeeResult m_result = null;
    /// <summary>
    /// Set in Populate and read by ContinueClicked to name the chest.
    /// </summary>
    private ChestType m_chest;

    public void Populate(TopEmployeeResult result)
    {
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.RaidTournamentResults);
         
        m_popAnimator.SetTrigger(m_openTrigger);       
        if (result != null && result.UserScore != null)
        {
            result.Displayed = true;
            m_result = result;

            m_resultsPageFields.m_localEntry.Show();
            m_resultsPageFields.m_localEntry.Populate(m_result.UserScore);

            // Stays empty when the result has no final reward, and the chest lookup is made with
            // that empty ID.
            string chestID = string.Empty;
            if (m_result.FinalReward != null)
            {
                chestID = m_result.FinalReward.ChestID;
            }
            Chest chest = ManagerCollection.Get<ChestManager>().MakeChest(chestID);
            if (chest != null)
            {
                // A chest that cannot be made falls back to ChestType.None, which still selects a
                // closed sprite.
                m_chest = chest.Definition.Type;
            }
            else
            {
                m_chest = ChestType.None;
            }

            m_paydayPageFields.m_chestIcon.sprite = ManagerCollection.Get<ChestManager>().Visuals.GetClosedSpriteForChestType(m_chest);
            PopulateTopThree(m_result.TopScores, m_resultsPageFields.m_topEntry1, m_resultsPageFields.m_topEntry2, m_resultsPageFields.m_topEntry3);
        }
        else
        {
            DKCLog.Error("No results are ready! Why did this popup get shown?");
            Close();
        }
    }

    /// <summary>
    /// Shows the first three leaderboard entries in order and hides any slot without one: with two
    /// entries, entry1 and entry2 are filled and entry3 is hidden.
    /// </summary>
    public void PopulateTopThree(List<LeaderboardEntry> leaderboard, LeaderboardEntryPopulator entry1, LeaderboardEntryPopulator entry2, LeaderboardEntryPopulator entry3)
    {
        if (leaderboard.Count > 0)
        {
            entry1.Show();
            entry1.Populate(leaderboard[0]);
        }
        else
        {
            entry1.Hide();
        }
        if (leaderboard.Count > 1)
        {
            entry2.Show();
            entry2.Populate(leaderboard[1]);
        }
        else
        {
            entry2.Hide();
        }
        if (leaderboard.Count > 2)
        {
            entry3.Show();
            entry3.Populate(leaderboard[2]);
        }
        else
        {
            entry3.Hide();
        }
    }

    /// <summary>
    /// Needs an earlier Populate that stored a result; m_result and m_chest come from there.
    /// </summary>
    public void ContinueClicked()
    {
        m_popAnimator.SetTrigger(m_continueTrigger);
        m_paydayPageFields.m_localEntry.Populate(m_result.UserScore);

        string chestName = LocalisationStrings.GetChestName(m_chest);
        string localisedChestName = MelriLor.Core.Singleton<MelriLor.Localisation.Localisation>.Instance.Translate(chestName);
        int userTier = m_result.UserScore.Tier;

        // The chest name text receives the translated name as its parameter, then OnLocalise
        // redraws it.
        m_paydayPageFields.m_chestNameText.Parameters = new object[] { localisedChestName };
        m_paydayPageFields.m_chestNameText.OnLocalise();

        // The tier text gets the tournament tier key with the user's tier as its parameter.
        m_paydayPageFields.m_tierText.SetKey(LocalisationStrings.TournamentTier);
        m_paydayPageFields.m_tierText.Parameters = new object[] { userTier };

        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
    }

    public void ClaimClicked()
    {
        Close();
    }
}
