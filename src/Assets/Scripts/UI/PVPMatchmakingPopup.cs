/*
 * Shows a searching animation while a PvP opponent is found, then a matchup page comparing the
 * local player with the opponent. OnEnable resets the popup to the searching page. Populate fills
 * both sides and starts a coroutine that speeds up the search animation and reveals the matchup
 * once it finishes. Backing out before the popup's own animation completes raises the static abort
 * flag instead of acting as confirm.
 */
using UnityEngine;
using MelriLor.UI;
using UnityEngine.UI;
using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.Localisation;
using System.Collections;

public class PVPMatchmakingPopup : Popup, IAnimationStateCompleteListener
{
    [SerializeField]
    PVPMatchmakingAnim m_searchingPage;

    [SerializeField]
    GameObject m_matchupPage;

    [Header("Matchup")]
    [SerializeField]
    Text m_localNameText;

    [SerializeField]
    Text m_opponentNameText;

    [SerializeField]
    SmartText m_localMelrilorID;

    [SerializeField]
    SmartText m_opponentMelrilorID;

    [SerializeField]
    SmartText m_yourPowerLevelText;

    [SerializeField]
    SmartText m_opponentPowerLevelText;

    [SerializeField]
    Text m_yourRankText;

    [SerializeField]
    Text m_opponentRankText;

    [SerializeField]
    GameObject m_opponentRaidCrown;

    [SerializeField]
    Image m_localLevelEmblemImage;

    [SerializeField]
    Image m_opponentLevelEmblemImage;

    [SerializeField]
    Sprite[] m_levelEmblems;

    /// <summary>
    /// Static, so it outlives this popup; it is cleared on every enable and set when the player
    /// backs out early.
    /// </summary>
    static bool s_shouldAbort = false;
    public static bool ShouldAbort
    {
        get
        {
            return s_shouldAbort;
        }
        set
        {
            s_shouldAbort = value;
        }
    }

    /// <summary>
    /// Set by this popup's own animation callback; it decides whether back acts as confirm or as
    /// abort.
    /// </summary>
    bool m_animationCompleted;

    #region Unity Lifecycle

    public void OnEnable()
    {
        s_shouldAbort = false;
        m_searchingPage.Show();
        m_matchupPage.Hide();
    }

    /// <summary>
    /// Both ID labels are shown only for IDs above zero. A local rank of -1 means the player has no
    /// rank yet, so the no-rank text is shown instead of a number.
    /// </summary>
    public void Populate(PvPRaidSetup setup, LeaderboardEntry opponent)
    {
        var rank = LeaderboardEventManagerUtilities.GetLocalPlayerCurrentRank();

        if (string.IsNullOrEmpty(opponent.alias))
        {
            m_opponentNameText.SetText(Singleton<Localisation>.Instance.Translate("PVP_ANONYMOUS"));
        }
        else
        {
            m_opponentNameText.SetText(opponent.alias);
        }

        m_localNameText.SetText((string)KeyValueStorage.GetValue("dkc.pvp.name", Singleton<Localisation>.Instance.Translate("NAME_MANAGER")));

        long localPCubedID = App.LoadedPCubedID;

        if (localPCubedID > 0)
        {
            m_localMelrilorID.text = "MelriLor Plus ID: " + localPCubedID.ToString();
        }
        else
        {
            m_localMelrilorID.text = string.Empty;
        }

        if (opponent.id > 0)
        {
            m_opponentMelrilorID.text = "MelriLor Plus ID: " + opponent.id.ToString();
        }
        else
        {
            m_opponentMelrilorID.text = string.Empty;
        }

        m_yourPowerLevelText.text = string.Format("<img=power_level/> {0}", setup.AttackerPowerLevel.ToStringStandard());
        m_opponentPowerLevelText.text = string.Format("<img=power_level/> {0}", setup.OpponentPowerLevel.ToStringStandard());
        
        if (rank != -1)
        {
            m_yourRankText.text = string.Format("#{0}", rank.ToStringStandard());
        }
        else
        {
            m_yourRankText.text = Singleton<Localisation>.Instance.Translate("PVP_HUB_NORANK");
        }

        m_opponentRankText.text = string.Format("#{0}", opponent.rank.ToStringStandard());

        PlayerLevel playerLevel = ManagerCollection.Get<PlayerLevel>();

        int localLevel = playerLevel.DetermineLevel();
        // Levels map to emblems starting at index 0 and clamp at the end of the array. With 8
        // emblems, level 1 gives index 0 and level 12 gives index 7.
        int spriteIndex = Mathf.Clamp(localLevel - 1, 0, m_levelEmblems.Length - 1);
        this.m_localLevelEmblemImage.sprite = m_levelEmblems[spriteIndex];

        // The opponent's level is shifted down by one and clamped the same way as the local level.
        int opponentLevel = opponent.u.level - 1;
        int opponentSpriteIndex = Mathf.Clamp(opponentLevel, 0, m_levelEmblems.Length - 1);

        this.m_opponentLevelEmblemImage.sprite = m_levelEmblems[opponentSpriteIndex];

        m_opponentRaidCrown.SetVisible(opponent.IsSubscriber);

        StartCoroutine(TransitionToMatchMade());
    }

    /// <summary>
    /// Triples the search animation speed, then waits for it to report completion before showing
    /// the matchup page.
    /// </summary>
    IEnumerator TransitionToMatchMade()
    {
        m_searchingPage.SetSpeed(3f);

        yield return new WaitUntil(() => m_searchingPage.IsComplete);

        m_matchupPage.Show();
    }

    public void OkayButtonPressed()
    {
        Close();
    }

    #endregion

    public override void OnAnimationComplete(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnAnimationComplete(animator, stateInfo, layerIndex);
        m_animationCompleted = true;
    }

    /// <summary>
    /// Always consumes the back press, whichever branch runs.
    /// </summary>
    public override bool BackPressed()
    {
        if (IsOpen && m_animationCompleted)
        {
            OkayButtonPressed();
        }
        else
        {
            s_shouldAbort = true;
            Close();
        }

        return true;
    }

    public void ShowMatchUpOpponent()
    {
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.RaidMatchUp);
    }
}
