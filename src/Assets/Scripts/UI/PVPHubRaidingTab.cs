/*
 * Runs the raiding tab of the PvP hub. It shows keys, player level, the fomo store and a defense
 * button, and it starts raids, defense setup, defense-result popups and level-up popups. Members
 * that use the cached hub and managers rely on Initialise having run first. Starting a raid goes
 * through conflict and energy checks, then blocks hub input while an attack animation plays; the
 * animation-complete callback or a one-second failsafe in Update lifts that block. Scroll moves
 * and popups run as coroutines that first wait for the hub's main page, open popups or scene
 * switches to settle.
 */
using MelriLor;
using MelriLor.Core;
using MelriLor.Localisation;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class PVPHubRaidingTab : PVPTabContent, IAnimationStateCompleteListener
{
    [SerializeField]
    RaiderPicker m_attackerPicker;

    [SerializeField]
    DKCButton m_defenseSetupButton;

    [SerializeField]
    DKCButton m_defenseCollectButton;

    [SerializeField]
    CurrencyDisplay m_currencyDisplay;

    [SerializeField]
    PlayerLevelDetailsPopulator m_playerLevelDisplay;

    [SerializeField]
    OnDemandAnimator m_animator;

    [SerializeField]
    ScrollRect m_scrollRect;

    [SerializeField]
    FomoStorePopulator m_fomoStore;

    [SerializeField]
    DKCButton m_investButton;

    [SerializeField]
    Text m_investText;

    /// <summary>
    /// Cached by Initialise; the hub this tab sits under, used to switch its pages and to close it.
    /// </summary>
    PVPHubPopupNew m_pvpHub;
    LeaderboardEventManager m_leaderboardEventManager;
    OnlineServiceManager m_onlineServiceManager;
    SceneTransitionManager m_sceneTransitionManager;
    RaidManager m_raidManager;
    SoundManager m_soundManager;

    bool m_displayEventResults = false;
    bool m_postRaidSequence = false;
    /// <summary>
    /// True while the defense-results coroutine runs, so repeated collect clicks cannot open a
    /// second results popup.
    /// </summary>
    bool m_showDefenseResults = false;
    /// <summary>
    /// Seconds left before hub input is force-enabled after the attack animation starts; zero means
    /// no countdown is running.
    /// </summary>
    float m_failsafeTimer = 0f;

    public RaiderPicker RaiderPicker
    {
        get { return m_attackerPicker; }
    }

    #region Unity Lifecycle

    public override void Initialise()
    {
        m_pvpHub = GetComponentInParent<PVPHubPopupNew>();
        m_leaderboardEventManager = ManagerCollection.Get<LeaderboardEventManager>();
        m_onlineServiceManager = ManagerCollection.Get<OnlineServiceManager>();
        m_sceneTransitionManager = ManagerCollection.Get<SceneTransitionManager>();
        m_raidManager = ManagerCollection.Get<RaidManager>();
        m_soundManager = ManagerCollection.Get<SoundManager>();
    }

    void OnEnable()
    {
        // Paired with the removal in OnDisable, so the key display follows wallet changes only
        // while the tab is enabled.
        SingletonInstance<Profile>.Instance.GetWallet(Currency.RaidKeyCurrency).OnCurrencyChanged += OnCurrencyChanged;

        m_playerLevelDisplay.LeveledUp += OnLeveledUp;
        PopulateSubscriptionCarrot();
    }
    void OnDisable()
    {
        SingletonInstance<Profile>.Instance.GetWallet(Currency.RaidKeyCurrency).OnCurrencyChanged -= OnCurrencyChanged;

        m_playerLevelDisplay.LeveledUp -= OnLeveledUp;
    }

    /// <summary>
    /// Runs on every enable. Investors get a normal button and the subscribed text, and everyone
    /// else gets the call-to-action state. An impression is logged only for non-investors, and only
    /// while the IAP store area is available.
    /// </summary>
    void PopulateSubscriptionCarrot()
    {
        InvestorManager investorManager = ManagerCollection.Get<InvestorManager>();

        if (investorManager.IsInvestor)
        {
            m_investButton.SetState(DKCButton.ButtonStates.Normal);
            m_investText.SetText(Singleton<Localisation>.Instance.Translate("SUBSCRIPTION_CARROT_KEYS_SUBSCRIBED"));
        }
        else
        {
            m_investButton.SetState(DKCButton.ButtonStates.CTA);
            m_investText.SetText(Singleton<Localisation>.Instance.Translate("SUBSCRIPTION_CARROT_KEYS"));
        }

        bool IsStoreEnabled = ManagerCollection.Get<GameAreaManager>().GetArea(GameAreas.IAPStore).IsAvailable;
        if(!investorManager.IsInvestor && IsStoreEnabled)
        {
            CTAAnalyticGenerator.SendSubscriptionEvent("PVP [Get Now]", CTAAnalyticGenerator.CountType.Impression);
        }
    }

    public override void Populate()
    {

    }

    public override void RefreshTabContent()
    {
        // Clears the Attack flag that PlayStartRaidAnimation sets, before the tab is redrawn.
        m_animator.SetBool("Attack", false);
        base.RefreshTabContent();
        m_playerLevelDisplay.Populate();
        RefreshDefenseButton();
        m_fomoStore.Refresh();

        // At most one automatic scroll happens per refresh. A queued non-Top position scrolls to
        // the bottom (0) and is then reset to Top, so it happens once. Otherwise, once the keys
        // tutorial is done, unseen fomo offers scroll to 0.3 and are then marked seen.
        if (ManagerCollection.Get<PurchaseManager>().QueuedPvpStoreState != PurchaseManager.PVPHubPosition.Top)
        {
            StartCoroutine(RespositionToKeys());
        }
        else if (ManagerCollection.Get<TutorialManager>().IsTutorialFinished("PVP_ABOUT_KEYS") && !ManagerCollection.Get<FomoStoreManager>().HasSeenNewOffers)
        {
            StartCoroutine(RespositionToFomo());
        }
    }

    private IEnumerator RespositionToFomo()
    {
        yield return StartCoroutine(RepositionScrollAreaAfterNextFrame(0.3f));
        ManagerCollection.Get<FomoStoreManager>().MarkNewOffersAsSeen();
    }

    private IEnumerator RespositionToKeys()
    {
        yield return StartCoroutine(RepositionScrollAreaAfterNextFrame(0f));
        ManagerCollection.Get<PurchaseManager>().SetQueuePvpScoreState(PurchaseManager.PVPHubPosition.Top);
    }

    /// <summary>
    /// Waits one frame, then for the hub's Main page if a hub popup is current, then one more
    /// frame, and gives up if the content is hidden. It then eases from the top (1) toward the
    /// target over 0.15 seconds. Example with a target of 0.3: at 0.075 s, t is 0.5 and SmoothStep
    /// gives 0.65; the clamp keeps every value between 0.3 and 1.
    /// </summary>
    private IEnumerator RepositionScrollAreaAfterNextFrame(float verticalPosition)
    {
        yield return null;

        PVPHubPopupNew popup = ManagerCollection.Get<SceneTransitionManager>().GetCurrentPopup<PVPHubPopupNew>();

        if (popup != null)
        {
            yield return new WaitUntil(() => popup.CurrentPage != null && popup.CurrentPage.Type == PVPHubPopupNew.PageType.Main);
        }

        yield return null;

        if (!m_contentContainer.gameObject.activeSelf)
        {
            yield break;
        }

        float timeElapsed = 0f;
        float timeToMove = 0.15f;

        while (timeElapsed < timeToMove)
        {
            m_scrollRect.verticalNormalizedPosition = Mathf.Clamp(Mathf.SmoothStep(1f, verticalPosition, timeElapsed / timeToMove), verticalPosition, 1f);

            timeElapsed += Time.deltaTime;
            yield return null;
        }
    }

    void RefreshDefenseButton()
    {
        // The collect button replaces the setup button only when results with keys exist and the
        // raided-messages area is available. Exactly one of the two buttons is active afterwards.
        bool hasDefenceResults = m_leaderboardEventManager.HasDefenseResultsWithKeys() && App.Get<GameAreaManager>().GetArea(GameAreas.RaidedMessages).IsAvailable;

        m_defenseCollectButton.gameObject.SetActive(hasDefenceResults);
        m_defenseSetupButton.gameObject.SetActive(!hasDefenceResults);
    }

    void OnCurrencyChanged()
    {
        m_currencyDisplay.LerpCurrencyTo(Currency.RaidKeyCurrency, SingletonInstance<Profile>.Instance.GetWallet(Currency.RaidKeyCurrency).Value);
    }

    #endregion

    #region Raid

    public void _StartRaidClicked()
    {
        StartCoroutine(StartRaidCoroutine());
    }

    /// <summary>
    /// A running raid first raises the conflict popup, and the raid goes on only if that popup
    /// closes with continue confirmed. If the popup cannot be found, conflict stays true and
    /// nothing starts. When no more keys can be earned, the energy purchase popup is shown, and a
    /// not-purchased or can't-afford result ends the coroutine. The event must still be live before
    /// active raids are postponed and the animation plays.
    /// </summary>
    IEnumerator StartRaidCoroutine()
    {
        bool conflict = false;

        if (m_raidManager.ActiveRaidsCount() > 0)
        {
            conflict = true;
            yield return m_sceneTransitionManager.StartCoroutine(m_sceneTransitionManager.LoadPopupAysnc(PopupType.PvPConflict));

            PVPConflictPopup popup = m_sceneTransitionManager.GetCurrentPopup<PVPConflictPopup>();

            if (popup != null)
            {
                yield return popup.WaitForClose();

                conflict = !popup.ContinueConfirmed;
            }
        }

        EnergyManager energy = ManagerCollection.Get<EnergyManager>();
        if (!energy.CanEarnMoreKeys())
        {
            yield return m_sceneTransitionManager.StartCoroutine(m_sceneTransitionManager.LoadPopupAysnc(PopupType.EnergyPurchase));

            EnergyPurchasePopup popup = m_sceneTransitionManager.GetCurrentPopup<EnergyPurchasePopup>();

            if (popup != null)
            {
                yield return popup.WaitForClose();

                if(popup.PopupResult == EnergyPurchasePopup.Result.NotPurchased || popup.PopupResult == EnergyPurchasePopup.Result.CantAffordPurchase)
                {
                    // exit conditions
                    yield break;
                }
            }
        }

        if (!conflict && CanStartRaid())
        {
            m_raidManager.PostponeActiveRaids(true);
            PlayStartRaidAnimation();
        }
    }

    void Update()
    {
        // Counts down the failsafe set by PlayStartRaidAnimation. If the animation callback has
        // not zeroed it within one second, hub input is re-enabled so the hub does not stay
        // blocked.
        if (m_failsafeTimer > 0f)
        {
            m_failsafeTimer -= Time.deltaTime;

            if (m_failsafeTimer <= 0f)
            {
                m_failsafeTimer = 0f;
                ManagerCollection.Get<InputManager>().EnableSystem(InputBlockFlags.PVPHubProcessing);
            }
        }
    }

    void PlayStartRaidAnimation()
    {
        ManagerCollection.Get<InputManager>().DisableSystem(InputBlockFlags.PVPHubProcessing);

        m_animator.SetBool("Attack", true);
        m_soundManager.PlaySoundType(SFXAudioKey.RaidPVPHub_SwordAndPencilClash);

        m_failsafeTimer = 1f;
    }

    /// <summary>
    /// Normal end of the attack animation: lifts the input block, clears the flag and opens the
    /// attacker picker page. It also zeroes the failsafe so Update does not enable input a second
    /// time.
    /// </summary>
    public void OnAnimationComplete(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        ManagerCollection.Get<InputManager>().EnableSystem(InputBlockFlags.PVPHubProcessing);

        m_animator.SetBool("Attack", false);

        m_pvpHub.OpenPage(PVPHubPopupNew.PageType.AttackerPicker);

        m_failsafeTimer = 0f;
    }

    bool CanStartRaid()
    {
        // An event with zero or fewer seconds remaining counts as over, so no raid starts.
        return m_leaderboardEventManager.HasEvent && m_leaderboardEventManager.RemainingSecondsInCurrentEvent > 0;
    }

    #endregion

    #region Defence

    public void _DefenceButtonClicked()
    {
        OpenDefenseSetup();
    }

    void OpenDefenseSetup()
    {
        SingletonInstance<UserInterfaceManager>.Instance.EnterPvPDefenseSetup();
        m_pvpHub.Close();
    }

    #endregion

    #region Raider Button

    public void _RaiderPickerReadyClicked()
    {
        StartCoroutine(RaiderPickerReadyClickedCoroutine());
    }

    /// <summary>
    /// Awaits GoRaiding with the picker's chosen raiders and spell cards. The hub closes only when
    /// the attack raid manager reports Raiding; in any other state the picker page stays open.
    /// </summary>
    IEnumerator RaiderPickerReadyClickedCoroutine()
    {
        yield return m_onlineServiceManager.GoRaiding(m_attackerPicker.PickedRaiders, m_attackerPicker.PickedSpellCards);

        if (m_onlineServiceManager.AttackRaidManager.CurrentState == PVPAttackRaidManager.State.Raiding)
        {
            m_pvpHub.Close();
        }
    }

    #endregion

    public void _CollectDefenseResultsClicked()
    {
        if (!m_showDefenseResults)
        {
            StartCoroutine(ShowDefenseResultsCoroutine());
        }
    }

    /// <summary>
    /// The collect button is disabled only while the results popup is open. Afterwards both buttons
    /// are re-evaluated, since the results may be gone by then, and the guard flag is released
    /// last.
    /// </summary>
    IEnumerator ShowDefenseResultsCoroutine()
    {
        DKCLog.Debug("PvPHubPopup: ShowDefenseResultsCoroutine");

        m_showDefenseResults = true;
        
        SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();
        yield return sceneManager.StartCoroutine(sceneManager.LoadPopupAysnc(PopupType.PvPDefenseResults));
        
        DefenseResultsPopup popup = sceneManager.GetCurrentPopup<DefenseResultsPopup>();
        if (popup != null)
        {
            m_defenseCollectButton.SetState(DKCButton.ButtonStates.Disabled);
            yield return popup.WaitForClose();
            m_defenseCollectButton.SetState(DKCButton.ButtonStates.Normal);
        }

        RefreshDefenseButton();
        m_showDefenseResults = false;

        DKCLog.Debug("PvPHubPopup: Finished ShowDefenseResultsCoroutine");
    }

    #region Player Level

    /// <summary>
    /// Queues the level-up popup only for a level-up that has not been viewed and is above level 1;
    /// the out values of DetermineLevel are not used here.
    /// </summary>
    void OnLeveledUp(PlayerLevel playerLevel)
    {
        int requiredXp;
        int unspentXp;
        int level = playerLevel.DetermineLevel(out unspentXp, out requiredXp);
        if (!playerLevel.ViewedLevelUp && level > 1)
        {
            StartCoroutine(ShowLevelUpRoutine(playerLevel));
        }
    }

    /// <summary>
    /// Waits until no section switch is in progress, no popup is visible and the tab is active,
    /// then one frame more. ViewedLevelUp is set before the popup shows, so LeveledUp events after
    /// that point do not queue it again.
    /// </summary>
    IEnumerator ShowLevelUpRoutine(PlayerLevel playerLevel)
    {
        SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();

        if (sceneManager.IsSwitchingSection || sceneManager.IsPopupVisible || !m_contentContainer.gameObject.activeSelf)
        {
            yield return new WaitUntil(() =>

                    !sceneManager.IsSwitchingSection &&
                    !sceneManager.IsPopupVisible &&
                    m_contentContainer.gameObject.activeSelf
            );
        }

        // One more frame to be safe incase something takes a frame to close
        yield return null;

        playerLevel.ViewedLevelUp = true;
        sceneManager.ShowPopup(PopupType.PlayerLeveledUp);
    }

    #endregion

    #region Gablins Sounds

    /// <summary>
    /// The flag picks which of the two goblin sounds plays, and overlapping pokes are allowed.
    /// </summary>
    public void PlayGoblinsPokeSound(bool leftGoblin)
    {
        if (leftGoblin)
        {
            // left goblin
            m_soundManager.PlayPokeSound(SFXAudioKey.RaidPVPHub_LeftGoblin, null, canPlayMultiple: true);
            
        }
        else
        {
            // right goblin
            m_soundManager.PlayPokeSound(SFXAudioKey.RaidPVPHub_RightGoblin, null, canPlayMultiple: true);
        }
    }

    /// <summary>
    /// Queues the Investment store position before opening the store. Non-investors also log a
    /// conversion and open the store with a subscription impression tag.
    /// </summary>
    public void GoToStore()
    {
        InvestorManager investorManager = ManagerCollection.Get<InvestorManager>();

        ManagerCollection.Get<PurchaseManager>().SetQueueScoreState(PurchaseManager.StorePosition.Investment);

        if (!investorManager.IsInvestor)
        {
            CTAAnalyticGenerator.SendSubscriptionEvent("PVP [Get Now]", CTAAnalyticGenerator.CountType.Conversion);
            ManagerCollection.Get<SceneTransitionManager>().StartCoroutine(StorePopup.ShowCoroutineWithImpression("PVP [Buy Now]", CTAAnalyticGenerator.CTACategory.Subscription));
        }
        else
        {
            ManagerCollection.Get<SceneTransitionManager>().StartCoroutine(StorePopup.ShowCoroutine());
        }
    }
    #endregion
}
