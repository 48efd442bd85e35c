using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using MelriLor.Core;
using MelriLor.Localisation;

using Clicker.Core;

/// <summary>
/// Popup offering two courier choices, each either a spell or a reward. Start drives the whole
/// flow: choose, check the connection, pay by video or gems, grant the reward, then close.
/// </summary>
public class CourierPopup : Popup
{
    public enum State
    {
        NONE = -1,
        Offline = 0,
        NoVideos,
        WaitingForVideo,
        WatchToSpin,
        PoweringUp,
        SpinAvailable,
        Spinning,

        MAX
    };

    [SerializeField] private CourierErrorMenu m_errorMenu = null;

    [SerializeField] private CourierSpellMenu m_spellMenu = null;

    [SerializeField] private Transform m_content = null;

    [SerializeField] private Text m_title = null;

    /// <summary>
    /// None means no choice has been made yet. PlayerMakesChoice keeps Start waiting for as long as
    /// the result is None.
    /// </summary>
    public enum ResultType
    {
        None,
        ChoseOne,
        ChoseTwo,
        Cancel
    }

    private ResultType m_resultType = ResultType.None;

    public ResultType Result
    {
        get { return m_resultType; }

        set { m_resultType = value; }
    }

    // The Advertising Manager controls any ads or IAP items provided to the player.
    private AdvertisingManager m_advertisingManager;

    // Spells the player can win through free or paid advertising.
    private SpellDefinition[] m_spellChoices = null;
    /// <summary>
    /// Index 0 is the left choice and index 1 the right one. GenerateRewards fills exactly one of
    /// the two arrays for each index, so the other array holds null there.
    /// </summary>
    private RewardContent[] m_rewardChoices = null;

    private void OnEnable()
    {
        SoundManager soundManager = ManagerCollection.Get<SoundManager>();
        soundManager.PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);

        RestrictionsManager restrictionsManager = ManagerCollection.Get<RestrictionsManager>();
        string localised = "";
        // When this restriction is set, the header text refers to gems instead of videos.
        if (restrictionsManager.Restrictions.ReplaceIVIWithPremiumCurrency)
        {
            localised = Singleton<Localisation>.Instance.Translate("SPELL_IVI_COURIER_HEADER_GEMS");
        }
        else
        {
            localised = Singleton<Localisation>.Instance.Translate("SPELL_IVI_COURIER_HEADER");
        }
        m_title.SetText(localised);
    }

    protected override void Awake()
    {
        base.Awake();

        // Get a reference to the advertising manager.
        m_advertisingManager = ManagerCollection.Get<AdvertisingManager>();

        Singleton<Tracking>.Instance.SendButtonActionEvent(FunnelData.FunnelType.IVI, Tracking.Button.AccessedScreenWithButton);
    }

    /// <summary>
    /// Runs as a coroutine. Every exit path calls FinishAllIVICouriers before closing, whether the
    /// player cancelled, was offline, lacked gems or completed the flow.
    /// </summary>
    private IEnumerator Start()
    {
        PresentManager presentManager = ManagerCollection.Get<PresentManager>();

        // Counts the popup impression once per Start, before the player has chosen anything.
        CTAAnalyticGenerator.SendIVIPopupEvent(CTAAnalyticGenerator.CountType.Impression);

        m_errorMenu.SetVisible(false);
        m_spellMenu.SetVisible(true);

        // Generate some rewards for the player to choose from.
        GenerateRewards();

        // Populate the choosing scene with some information about the spells.
        m_spellMenu.Populate(m_spellChoices, m_rewardChoices);

        // Wait for the player to make their choice or dismiss the popup.
        yield return new WaitWhile(PlayerMakesChoice);

        // If the player cancels the popup, skip the normal process and close it.
        if (Result == ResultType.Cancel)
        {
            presentManager.FinishAllIVICouriers();

            Close();

            SoundManager soundManager = ManagerCollection.Get<SoundManager>();
            soundManager.PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);

            // End the routine here.
            yield break;
        }

        // Check online.
        OnlineServiceManager onlineServiceManager = ManagerCollection.Get<OnlineServiceManager>();
        bool isOnline = onlineServiceManager.IsInternetConnected();
        if (isOnline == false)
        {
            // Show the failed screen.
            Result = ResultType.None;
            // Result was set back to None on the line above so that the next wait blocks until the
            // error menu sets a new result. Without that reset, the choice already made would end
            // the wait at once.
            m_spellMenu.SetVisible(false);
            m_errorMenu.SetVisible(true);
            yield return new WaitWhile(PlayerMakesChoice);

            // Close the popup.
            presentManager.FinishAllIVICouriers();
            Close();

            SoundManager soundManager = ManagerCollection.Get<SoundManager>();
            soundManager.PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);

            yield break;
        }

        // Hide the content.
        UIExtensions.Hide(m_content);

        // If srding via advertising, request a video.
        CTAAnalyticGenerator.SendIVICompletionEvent(CTAAnalyticGenerator.CountType.Impression);
        // The mode decides how the reward is paid for: by a rewarded video, or at once through a
        // free chest or gems.
        if (m_advertisingManager.Mode == AdvertisingManager.AdvertisingMode.RewardsRequireVideos)
        {
            yield return StartCoroutine(WatchVideo());
        }
        else if (m_advertisingManager.Mode == AdvertisingManager.AdvertisingMode.ImmediateRewards)
        {
            // A free chest plays a video without charging gems, then moves the free-chest state
            // forward.
            if (presentManager.ChestIsFree == true)
            {
                // Try to immediately watch a video if it's available.
                yield return StartCoroutine(WatchVideo());

                // Advance the chest on next spin since there was a video available.
                presentManager.AdvanceFreeChest();
            }
            else
            {
                // Result can only be ChoseOne or ChoseTwo here, because None keeps the wait
                // running and Cancel has already returned.
                PresentDefinition choice = m_resultType == ResultType.ChoseOne ? presentManager.IVIChoiceOne : presentManager.IVIChoiceTwo;
                int diamondCost = choice.GemCost;
                Wallet w = Profile.Instance.GetWallet(Currency.PremiumCurrency);
                DKCLog.Log(w.Value);
                // Spend returns false when the wallet cannot cover the cost. The player is then
                // sent to the not-enough-gems flow and nothing is granted.
                bool couldSpend = w.Spend(diamondCost, EconomyTracking.Context.Gems_to_Bat_Conversion, null);
                if (couldSpend == true)
                {
                    DKCLog.Log(w.Value);
                    // Show as long as there's diamonds.
                    yield return StartCoroutine(WatchVideo());
                }
                else
                {
                    yield return StartCoroutine(NotEnoughGemsPopup.ShowCoroutine(this, "Bat_Not_Enough_Gems", CTAAnalyticGenerator.CTACategory.IAP));
                    presentManager.FinishAllIVICouriers();
                    CloseNow();
                    yield break;
                }
            }
        }

        // Don't store a video once we've claimed because we'll want a new one.
        m_advertisingManager.CacheVideo(shouldCacheVideo: false);

        // The reward, the watch record and the success analytics all depend on entitlement. When
        // it is false the popup still finishes the couriers and closes.
        if (m_advertisingManager.IsEntitledToReward == true)
        {
            // Get the reward based on the player's choices.
            if (Result == ResultType.ChoseOne)
            {
                // Index 0 matches ChoseOne and the left slot filled by GenerateRewards.
                GiveReward(0);
            }
            else if (Result == ResultType.ChoseTwo)
            {
                GiveReward(1);
            }

            // Record the user has watched.
            presentManager.UserWatchedIVI();

            // Flag that the player has chosen and won their reward.
            Singleton<Tracking>.Instance.SendButtonActionEvent(FunnelData.FunnelType.IVI, Tracking.Button.ButtonActionSucceeds);
            CTAAnalyticGenerator.SendIVICompletionEvent(CTAAnalyticGenerator.CountType.Conversion);
        }

        presentManager.FinishAllIVICouriers();

        CloseNow();
    }

    /// <summary>
    /// A slot holds either a spell or reward contents. A null spell means the reward contents are
    /// applied instead.
    /// </summary>
    private void GiveReward(int index)
    {
        if (m_spellChoices[index] != null)
        {
            // If the player has chosen to watch a video, spell the spell.
            ManagerCollection.Get<PresentManager>().StartSpell(m_spellChoices[index]);
        }
        else
        {
            // Or give them the trophies this time.
            ManagerCollection.Get<RewardManager>().ApplyRewardContents(m_rewardChoices[index], EconomyTracking.Context.Courier);
        }
    }

    /// <summary>
    /// Rebuilds both slots from the present manager's two IVI choices. An empty spell ID means that
    /// slot becomes reward contents created with the combined multiplier flags.
    /// </summary>
    private void GenerateRewards()
    {
        m_spellChoices = new SpellDefinition[2];
        m_rewardChoices = new RewardContent[2];

        PresentManager presentManager = ManagerCollection.Get<PresentManager>();

        const MultiplierTypes rewardMultiplier = MultiplierTypes.Spell | MultiplierTypes.Trophy | MultiplierTypes.Wheel | MultiplierTypes.OnlyOnline;

        if (presentManager.IVIChoiceOne.IVISpellID != string.Empty)
        {
            m_spellChoices[0] = ManagerCollection.Get<CharacterManager>().SpellDatabase.GetDefinitionByStringId(presentManager.IVIChoiceOne.IVISpellID);
        }
        else
        {
            m_rewardChoices[0] = ManagerCollection.Get<RewardManager>().CreateRewardContents(presentManager.IVIChoiceOne.RewardID, rewardMultiplier);
        }

        if (presentManager.IVIChoiceTwo.IVISpellID != string.Empty)
        {
            m_spellChoices[1] = ManagerCollection.Get<CharacterManager>().SpellDatabase.GetDefinitionByStringId(presentManager.IVIChoiceTwo.IVISpellID);
        }
        else
        {
            m_rewardChoices[1] = ManagerCollection.Get<RewardManager>().CreateRewardContents(presentManager.IVIChoiceTwo.RewardID, rewardMultiplier);
        }
    }

    /// <summary>
    /// Runs the advertising routine as a coroutine on this popup, so Start can wait for it to
    /// finish.
    /// </summary>
    private IEnumerator WatchVideo()
    {
        yield return StartCoroutine(m_advertisingManager.WatchVideoRoutine());
    }

    /// <summary>
    /// Returns true while no result is set. It is passed to WaitWhile, so the wait ends as soon as
    /// any button sets a result.
    /// </summary>
    public bool PlayerMakesChoice()
    {
        return Result == ResultType.None;
    }

    /// <summary>
    /// Cancelling sends no choice analytics, unlike the two choice handlers.
    /// </summary>
    public void ChooseCancelPopup()
    {
        m_resultType = ResultType.Cancel;
    }

    public void ChooseSpellOne()
    {
        m_resultType = ResultType.ChoseOne;
        Singleton<Tracking>.Instance.SendButtonActionEvent(FunnelData.FunnelType.IVI, Tracking.Button.PressesButton);
        CTAAnalyticGenerator.SendIVIPopupEvent(CTAAnalyticGenerator.CountType.Conversion);
        SendChoiceAnalytics(Result);
    }

    public void ChooseSpellTwo()
    {
        m_resultType = ResultType.ChoseTwo;
        Singleton<Tracking>.Instance.SendButtonActionEvent(FunnelData.FunnelType.IVI, Tracking.Button.PressesButton);

        CTAAnalyticGenerator.SendIVIPopupEvent(CTAAnalyticGenerator.CountType.Conversion);
        SendChoiceAnalytics(Result);
    }

    /// <summary>
    /// Only the two real choices are tracked, as index 0 or 1. None and Cancel are ignored.
    /// </summary>
    private void SendChoiceAnalytics(ResultType selection)
    {
        if (selection != ResultType.None && selection != ResultType.Cancel)
        {
            Tracking.TrackCourierChoice(m_spellChoices, selection == ResultType.ChoseOne ? 0 : 1);
        }
    }
}
