/*
 * Fills a PvP results popup from the local and remote player results. The local name comes from
 * the signed-in user's alias, or from a localised default if no name is found. A headline is
 * picked from the local score measured against the largest generator group. The win, lose or draw
 * panel is picked by comparing the two scores. Which key, points and prestige panels show depends
 * on whether the local score is above zero, whether more keys can be earned and how much prestige
 * the last raid earned. Every outcome starts the PlaySounds coroutine, which swaps the music for a
 * short sting and then for the popup music.
 */
using Clicker.Core;
using UnityEngine;
using MelriLor;
using System.Collections;
using MelriLor.UI;
using UnityEngine.UI;

public class AttackResultsPopup : Popup
{
    [SerializeField]
    private Text m_localName;

    [SerializeField]
    private Text m_remoteName;

    [SerializeField]
    private GameObject m_remoteRaidCrown;

    [SerializeField]
    private Text m_resultTitle;

    [SerializeField]
    private MonsterCollectionDungeonBanner m_locationBanner;

    [SerializeField]
    private GameObject m_winParent;
    [SerializeField]
    private GameObject m_loseParent;
    [SerializeField]
    private GameObject m_drawParent;

    [SerializeField]
    private GameObject m_prestigeEarnedParent;

    [SerializeField]
    private GameObject m_payoffParent;
    [SerializeField]
    private SmartText m_prestigeGainedText;

    [SerializeField]
    private Text m_keysEarnedText;
    [SerializeField]
    private Text m_pointsText;
    [SerializeField]
    private Text m_pointsLostText;
    [SerializeField]
    private GameObject m_continueWithoutKeysButton;
    [SerializeField]
    private GameObject m_continueWithKeysButton;
    [SerializeField]
    private GameObject m_withKeysParent;
    [SerializeField]
    private GameObject m_pointsOnlyParent;

    [SerializeField]
    private Text[] m_employeesSurvived;
    [SerializeField]
    private GameObject[] m_employeesSurvivedParents;

    // Methods.

    public void Populate(PVPResultPlayerPopulator.Result local, PVPResultPlayerPopulator.Result remote)
    {

        // The alias replaces any name already in local, but only when a current user exists.
        MelriLor.PCubed.Services.UserService userService = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<MelriLor.PCubed.Services.UserService>();
        if (userService != null && userService.CurrentUser != null)
        {
            local.Name = userService.CurrentUser.Alias;
        }

        // This runs after the alias step, so the default is used only when neither the incoming
        // result nor the user gave a name.
        if (string.IsNullOrEmpty(local.Name))
        {
            local.Name = MelriLor.Core.Singleton<MelriLor.Localisation.Localisation>.Instance.Translate("NAME_MANAGER");
        }

        m_localName.SetText(local.Name);
        m_remoteName.SetText(remote.Name);
        m_remoteRaidCrown.SetVisible(remote.IsSubscribed);

        int mostTroopsSent = ManagerCollection.Get<CurrencyGeneratorManager>().MaxGeneratorsPerGroup;
        // This is integer division. Example: a maximum of 6 gives 3, and a maximum of 5 gives 2.
        int highestTie = mostTroopsSent / 2;
        string resultMessage = string.Empty;
        // The checks run in order. With a maximum of 6: score 6 gives result 1, 3 gives result 3,
        // 4 or 5 gives result 2, 0 gives result 5, and 1 or 2 gives result 4. If the maximum were
        // 0, a score of 0 would match the first branch.
        if (local.Score == mostTroopsSent)
        {
            // total damage
            resultMessage = "PVP_ATTACK_RESULT_1";
        }
        else if (local.Score == highestTie)
        {
            // locked draw
            resultMessage = "PVP_ATTACK_RESULT_3";
        }
        else if (local.Score > highestTie)
        {
            // major damage
            resultMessage = "PVP_ATTACK_RESULT_2";
        }
        else if (local.Score == 0)
        {
            // total KO
            resultMessage = "PVP_ATTACK_RESULT_5";
        }
        else
        {
            // minor damage
            resultMessage = "PVP_ATTACK_RESULT_4";
        }
        m_resultTitle.SetLocalisedText(resultMessage);

        int location = remote.Location;
        m_locationBanner.Initialise(location);

        // A draw and a loss both play the defeat sound. Only a higher local score shows the win
        // panel.
        if (local.Score == remote.Score)
        {
            m_winParent.Hide();
            m_loseParent.Hide();
            m_drawParent.Show();
            StartCoroutine(PlaySounds(SFXAudioKey.RaidAIDefeat));
        }
        else if (local.Score > remote.Score)
        {
            m_winParent.Show();
            m_loseParent.Hide();
            m_drawParent.Hide();
            StartCoroutine(PlaySounds(SFXAudioKey.RaidAIVictory));
        }
        else
        {
            m_winParent.Hide();
            m_loseParent.Show();
            m_drawParent.Hide();
            StartCoroutine(PlaySounds(SFXAudioKey.RaidAIDefeat));
        }

        // Any score above zero counts as a result, whether the local player won, lost or drew.
        bool hadResult = local.Score > 0;

        bool canEarnMoreKeys = ManagerCollection.Get<EnergyManager>().CanEarnMoreKeys();

        // The conditions are complements, so exactly one of the with-keys and points-only panels
        // is visible.
        m_withKeysParent.SetVisible(canEarnMoreKeys && hadResult);
        m_pointsOnlyParent.SetActive(!canEarnMoreKeys || !hadResult);
        // Exactly one continue button shows: the one without keys only when the score is zero.
        m_continueWithoutKeysButton.SetVisible(!hadResult);
        m_continueWithKeysButton.SetVisible(hadResult);

        // Display prestige for player and Time of Payoff for opponent.
        double prestigeGained = ManagerCollection.Get<PrestigeManager>().GetLastPVPRaidPrestigeEarnAmount();
        // Prestige shows only on a win that earned at least 1 prestige while keys can still be
        // earned. Otherwise the payoff panel takes its place.
        if (local.Score > remote.Score
            && prestigeGained >= 1
            && canEarnMoreKeys)
        {
            m_prestigeEarnedParent.Show();
            m_prestigeGainedText.Show();
            m_payoffParent.Hide();
            m_prestigeGainedText.SetText("<img=prestige/> " + prestigeGained.CurrencyToString(0, true, false));
        }
        else
        {
            m_prestigeGainedText.Hide();
            m_prestigeEarnedParent.Hide();
            m_payoffParent.Show();
        }

        // Both points labels get the same text. The singular key is used only when the score is
        // exactly 1.
        m_keysEarnedText.SetText("+" + local.Score.ToStringStandard());
        if (local.Score == 1)
        {
            m_pointsText.SetText(MelriLor.Core.Singleton<MelriLor.Localisation.Localisation>.Instance.TranslateWithParameter("PVP_POINT_SINGULAR", local.Score.ToStringStandard()));
            m_pointsLostText.SetText(MelriLor.Core.Singleton<MelriLor.Localisation.Localisation>.Instance.TranslateWithParameter("PVP_POINT_SINGULAR", local.Score.ToStringStandard()));
        }
        else
        {
            m_pointsText.SetText(MelriLor.Core.Singleton<MelriLor.Localisation.Localisation>.Instance.TranslateWithParameter("PVP_POINT_MULTIPLE", local.Score.ToStringStandard()));
            m_pointsLostText.SetText(MelriLor.Core.Singleton<MelriLor.Localisation.Localisation>.Instance.TranslateWithParameter("PVP_POINT_MULTIPLE", local.Score.ToStringStandard()));
        }

        // employees
        if (m_employeesSurvived != null && m_employeesSurvived.Length > 0)
        {
            // Example: 5 sent with 2 casualties gives 3 survivors.
            int employeesSurvived = local.TotalSent - local.Casualties;
            // The section is hidden only when there are no survivors and parent objects are
            // assigned. With zero survivors and no parents, the labels show "0" instead.
            if (employeesSurvived == 0 && m_employeesSurvivedParents != null && m_employeesSurvivedParents.Length > 0)
            {
                // nobody survived, we don't want to show the employees summary at all.
                for (int i = 0; i < m_employeesSurvivedParents.Length; ++i)
                {
                    m_employeesSurvivedParents[i].Hide();
                }
            }
            else
            {
                string employees = employeesSurvived.ToStringStandard();
                string localizationKey = local.Score == 1 ? "PVP_POINT_SINGULAR" : "PVP_POINT_MULTIPLE";
                string translation = MelriLor.Core.Singleton<MelriLor.Localisation.Localisation>.Instance.TranslateWithParameter(localizationKey, employees);
                // Every survivor label gets the same translated string.
                for (int i = 0; i < m_employeesSurvived.Length; ++i)
                {
                    m_employeesSurvived[i].SetText(translation);
                }
            }
        }
    }

    private IEnumerator PlaySounds(SFXAudioKey summarySound)
    {
        ManagerCollection.Get<MusicManager>().StopCurrentSong();
        ManagerCollection.Get<SoundManager>().PlaySoundType(summarySound);
        // WaitForSecondsRealtime ignores Time.timeScale, so the 2-second gap still holds if the
        // game is paused or slowed.
        yield return new WaitForSecondsRealtime(2.0f);
        ManagerCollection.Get<MusicManager>().PlayMusic(MusicKey.PVPPopup);
    }

    public void OkayButtonPressed()
    {
        // Closing is the only thing this button does. The popup is not reset.
        this.Close();
    }
}
