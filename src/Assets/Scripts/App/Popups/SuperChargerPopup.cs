/*
 * Drives a prize-wheel popup where the player spends a rewarded video or premium gems to spin for
 * a timed multiplier bonus held by SuperChargerManager. OnVideoStateChanged picks a State from the
 * wheel cap, free spins, connectivity, advertising mode and video availability. RefreshState then
 * shows that state's panel and refreshes the cost, multiplier and subscription texts. The
 * WatchVideo or Spin buttons start coroutines that block wheel input, roll and animate the
 * multiplier, activate it, and then re-evaluate the state. Manager events are subscribed in
 * OnEnable and Start and removed in OnDisable and OnDestroy, and Update keeps the bonus timer text
 * live.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Clicker.Core;
using MelriLor;
using MelriLor.Core;
using MelriLor.Localisation;
using MelriLor.UI;
using UnityEngine;
using UnityEngine.UI;

public class SuperChargerPopup : Popup
{
    /// <summary>
    /// Scene objects for each wheel state. Awake copies them into an array in the same order as the
    /// State enum.
    /// </summary>
    [Serializable]
    public class SuperChargerStates
    {
        [SerializeField] public GameObject OfflineState;
        [SerializeField] public GameObject NoVideoState;
        [SerializeField] public GameObject WaitingForVideoState;
        [SerializeField] public GameObject WatchToSpinState;
        [SerializeField] public GameObject WatchToRespinState;
        [SerializeField] public GameObject WatchToRespinCTAState;
        [SerializeField] public GameObject PoweringUpState;
        [SerializeField] public GameObject SpinAvailableState;
        [SerializeField] public GameObject SpinningState;
        [SerializeField] public GameObject PayToSpinButton;
        [SerializeField] public GameObject PayToRespinButton;
    }
    
    /// <summary>
    /// Several of these objects are buttons rather than panels, but each one is shown or hidden
    /// like a panel by RefreshState.
    /// </summary>
    [SerializeField] private SuperChargerStates m_states;
    [SerializeField] private Text m_stateInfo;
    [SerializeField] public Text[] m_payToSpinCostText;
    [SerializeField] public Text[] m_payToRespinCostText;

    [Space]
    [SerializeField] private GameObject m_2xMultipler;
    [SerializeField] private Text m_2xMultiplerText;
    [SerializeField] private GameObject m_3xMultipler;
    [SerializeField] private Text m_3xMultiplerText;
    [SerializeField] private GameObject m_4xMultipler;
    [SerializeField] private Text m_4xMultiplerText;
    [SerializeField] private Text m_multiplerTimerInfo;
    [SerializeField] private GameObject m_multiplerInfoActive;
    [SerializeField] private GameObject m_multiplerInfoDeactive;

    [Space]
    [SerializeField] private Button m_closeButton;

    [SerializeField] private IVIWheelAnimationController m_wheelAnimationController;

    [SerializeField] private DKCButton m_investButton;
    [SerializeField] private Text m_investText;

    /// <summary>
    /// Starts as NONE so that the first RefreshState always counts as a state change and sends its
    /// impression event.
    /// </summary>
    private State previousState = State.NONE;
    /// <summary>
    /// Indexed by (int)State, so its order must match the enum from Offline (0) to PayToRespin
    /// (10). Reordering either one shows the wrong panel.
    /// </summary>
    private GameObject[] m_chargerStates;
    private SuperChargerManager m_superCharger;

    private bool m_isFreshSpin;

    private AdvertisingManager m_advertisingManager;
    /// <summary>
    /// Its default value is Offline (0) until the first RefreshState runs.
    /// </summary>
    private State m_currentChargerState;

    /// <summary>
    /// RefreshIVIUI compares these values with "&lt;", so every state declared before PoweringUp is
    /// treated as one that is still waiting for a video.
    /// </summary>
    public enum State
    {
        NONE = -1,
        Offline,
        NoVideos,
        WaitingForVideo,
        WatchToSpin,
        WatchToRespin,
        WatchToRespinCTA,
        PoweringUp,
        SpinAvailable,
        Spinning,
        PayToSpin,
        PayToRespin,
        MAX
    }

    protected override void Awake()
    {
        base.Awake();

        m_superCharger = ManagerCollection.Get<SuperChargerManager>();
        // This order mirrors the State enum, for example PoweringUpState sits at index 6, which is
        // (int)State.PoweringUp.
        m_chargerStates = new GameObject[] {
            m_states.OfflineState,
            m_states.NoVideoState,
            m_states.WaitingForVideoState,
            m_states.WatchToSpinState,
            m_states.WatchToRespinState,
            m_states.WatchToRespinCTAState,
            m_states.PoweringUpState,
            m_states.SpinAvailableState,
            m_states.SpinningState,
            m_states.PayToSpinButton,
            m_states.PayToRespinButton,
        };

        // Runs before any state is chosen, so only the multiplier display is set here. Offline is
        // not a pay state, so the cost texts are skipped.
        RefreshInfo();
    }

    private void OnEnable()
    {
        ManagerCollection.Get<WheelCapManager>().ResetCounterIfNewDay();

        // Subscribed on enable rather than in Start so that a disabled popup stops reacting to
        // multiplier changes.
        m_superCharger.OnMultiplierChanged += RefreshIVIUI;
    }

    private void OnDisable()
    {
        m_superCharger.OnMultiplierChanged -= RefreshIVIUI;
    }

    void Start()
    {
        m_advertisingManager = ManagerCollection.Get<AdvertisingManager>();

        // Evaluates the current availability once before subscribing, so the popup opens in a
        // valid state without waiting for an event.
        OnVideoStateChanged(m_advertisingManager.CurrentVideoAvailability);
        m_advertisingManager.OnVideoAvailabilityChanged += OnVideoStateChanged;
        m_superCharger.OnFreeSpinsChanged += OnFreeSpinsChanged;

        m_superCharger.RefreshGemCost();

        // Asks for a video unless one is already being fetched. ImmediateRewards mode asks even
        // while a fetch is in progress.
        if (m_advertisingManager.CurrentVideoAvailability != AdvertisingManager.VideoAvailability.FetchingVideo
            || m_advertisingManager.Mode == AdvertisingManager.AdvertisingMode.ImmediateRewards)
        {
            m_advertisingManager.CacheVideo();
        }

        bool isIAPStoreAvailable = ManagerCollection.Get<GameAreaManager>().GetArea(GameAreas.IAPStore).IsAvailable;
        // The subscription button appears only when the IAP store area is available, and investors
        // see it disabled.
        m_investButton.SetVisible(isIAPStoreAvailable);

        var investorManager = ManagerCollection.Get<InvestorManager>();
        m_investButton.SetState(investorManager.IsInvestor ? DKCButton.ButtonStates.Disabled : DKCButton.ButtonStates.Normal);

        // The impression is counted only when the button is both visible and usable.
        if(!investorManager.IsInvestor && isIAPStoreAvailable)
        {
            CTAAnalyticGenerator.SendSubscriptionEvent("Wheel [Get Now]", CTAAnalyticGenerator.CountType.Impression);
        }

        CTAAnalyticGenerator.SendWheelIVIEvent(CTAAnalyticGenerator.CountType.Conversion);

        RefreshCarrotText();
    }

    private void OnDestroy()
    {
        m_advertisingManager.OnVideoAvailabilityChanged -= OnVideoStateChanged;
        m_superCharger.OnFreeSpinsChanged -= OnFreeSpinsChanged;

        // Caches again with false on teardown unless a fetch is already running.
        if (m_advertisingManager.CurrentVideoAvailability != AdvertisingManager.VideoAvailability.FetchingVideo)
        {
            m_advertisingManager.CacheVideo(false);
        }
    }

    private void Update()
    {
        // Refreshes every frame only while a bonus runs, so the remaining-time text counts down.
        if (m_superCharger.IsMultiplierBonusActive)
        {
            RefreshInfo();
        }
    }

    /// <summary>
    /// Handles OnMultiplierChanged. When the bonus has ended, it clears the wheel glows.
    /// </summary>
    private void RefreshIVIUI()
    {
        RefreshInfo();

        if (!m_superCharger.IsMultiplierBonusActive)
        {
            m_wheelAnimationController.ClearGlows();

            // Re-evaluates only for states before PoweringUp in the enum, so an active video, spin
            // or pay state is not interrupted.
            if(m_currentChargerState < SuperChargerPopup.State.PoweringUp)
            {
                OnVideoStateChanged(m_advertisingManager.CurrentVideoAvailability);
            }
        }
    }

    /// <summary>
    /// Checks run in priority order and the first match wins: cap reached, free spin, offline (only
    /// outside ImmediateRewards), then video availability. Values not handled below, such as NONE,
    /// leave the state unchanged unless an earlier check matched.
    /// </summary>
    private void OnVideoStateChanged(AdvertisingManager.VideoAvailability videoState)
    {
        var wheelCapManager = ManagerCollection.Get<WheelCapManager>();
        if(wheelCapManager.IsCapEnabled && wheelCapManager.IsCapped)
        {
            RefreshState(State.Offline);
        }
        else if (m_superCharger.HasFreeSpin())
        {
            RefreshState(State.SpinAvailable);
        }
        else if (!ManagerCollection.Get<OnlineServiceManager>().IsInternetConnected(true) && m_advertisingManager.Mode != AdvertisingManager.AdvertisingMode.ImmediateRewards)
        {
            RefreshState(State.Offline);
        }
        else if (videoState == AdvertisingManager.VideoAvailability.VideoReady)
        {
            Singleton<Tracking>.Instance.SendButtonActionEvent(FunnelData.FunnelType.IVI, Tracking.Button.AccessedScreenWithButton);

            if (m_advertisingManager.Mode == AdvertisingManager.AdvertisingMode.ImmediateRewards)
            {
                // Despite the name, this only checks whether the IAP store area is available, not
                // the gem balance.
                bool canAffordPayToSpin = ManagerCollection.Get<GameAreaManager>().GetArea(GameAreas.IAPStore).IsAvailable;

                if(!canAffordPayToSpin)
                {
                    RefreshState(State.Offline);
                }
                else if (m_superCharger.MultiplierBonus > 1)
                {
                    RefreshState(State.PayToRespin);
                }
                else
                {
                    RefreshState(State.PayToSpin);
                }
            }
            else
            {
                // In video mode a bonus of exactly 2 gets the call-to-action respin panel, 3 or
                // more gets the plain respin panel, and anything else gets WatchToSpin.
                if (m_superCharger.MultiplierBonus == 2)
                {
                    RefreshState(State.WatchToRespinCTA);
                }
                else if (m_superCharger.MultiplierBonus >= 3)
                {
                    RefreshState(State.WatchToRespin);
                }
                else
                {
                    RefreshState(State.WatchToSpin);
                }
            }
            
        }
        else if (videoState == AdvertisingManager.VideoAvailability.NoVideos)
        {
            RefreshState(State.NoVideos);
        }
        else if (videoState == AdvertisingManager.VideoAvailability.FetchingVideo)
        {
            RefreshState(State.WaitingForVideo);
        }
    }

    /// <summary>
    /// Only moves into SpinAvailable. Losing a free spin does not change the state here.
    /// </summary>
    private void OnFreeSpinsChanged()
    {
        if(m_superCharger.HasFreeSpin())
        {
            RefreshState(State.SpinAvailable);
        }
    }

    private void RefreshState(State state)
    {
        DKCLog.Log("SuperChargerPopup | RefreshState: {0}", state);
        m_currentChargerState = state;

        int stateIndex = (int)state;
        // Shows exactly the panel whose index equals the state and hides the rest. NONE (-1) or
        // MAX would hide them all.
        for (int i = 0; i < m_chargerStates.Length; i++)
        {
            if (i == stateIndex)
            {
                m_chargerStates[i].Show();
            }
            else
            {
                m_chargerStates[i].Hide();
            }
        }

        // Sends the wheel impression once per change into an actionable state, so repeated
        // refreshes of the same state are not counted twice.
        if (previousState != state)
        {
            switch (state)
            {
                default:
                    break;
                case SuperChargerPopup.State.WatchToSpin:
                case SuperChargerPopup.State.WatchToRespin:
                case SuperChargerPopup.State.WatchToRespinCTA:
                case SuperChargerPopup.State.SpinAvailable:
                case SuperChargerPopup.State.PayToSpin:
                case SuperChargerPopup.State.PayToRespin:
                    CTAAnalyticGenerator.SendWheelCompletionEvent(CTAAnalyticGenerator.CountType.Impression);
                    break;
            }

            previousState = state;
        }

        RefreshCarrotText();
        RefreshInfo();
    }

    private void RefreshInfo()
    {
        // The gem cost is formatted only in the two pay states. Both cost text arrays get the same
        // string.
        switch (m_currentChargerState)
        {
            case State.PayToSpin:
            case State.PayToRespin:
                string gemCostString = m_superCharger.GetGemCost().CurrencyToString();

                m_payToSpinCostText.SetText(gemCostString);
                m_payToRespinCostText.SetText(gemCostString);
                break;
        }

        // With no active bonus, every multiplier badge is hidden, the inactive info is shown, and
        // the timer is skipped.
        if (!m_superCharger.IsMultiplierBonusActive)
        {
            m_2xMultipler.Hide();
            m_3xMultipler.Hide();
            m_4xMultipler.Hide();
            m_multiplerInfoActive.Hide();
            m_multiplerInfoDeactive.Show();
            return;
        }

        GameObject bonusObject;
        Text multipleText;
        // Picks the badge by RawMultiplierBonus and hides the other two. The label, however,
        // prints MultiplierBonus. Values other than 2 to 4 log an error and fall back to the 2x
        // badge.
        switch (m_superCharger.RawMultiplierBonus)
        {
            default:
                DKCLog.Error("Supercharger not set up for " + m_superCharger.RawMultiplierBonus);
                bonusObject = m_2xMultipler;
                multipleText = m_2xMultiplerText;
                break;
            case 2:
                bonusObject = m_2xMultipler;
                multipleText = m_2xMultiplerText;
                m_3xMultipler.Hide();
                m_4xMultipler.Hide();
                break;
            case 3:
                bonusObject = m_3xMultipler;
                multipleText = m_3xMultiplerText;
                m_2xMultipler.Hide();
                m_4xMultipler.Hide();
                break;
            case 4:
                bonusObject = m_4xMultipler;
                multipleText = m_4xMultiplerText;
                m_3xMultipler.Hide();
                m_2xMultipler.Hide();
                break;
        }

        bonusObject.Show();
        multipleText.text = string.Format("{0}x", m_superCharger.MultiplierBonus);

        m_multiplerInfoActive.Show();
        m_multiplerInfoDeactive.Hide();

        // Called every frame from Update while the bonus is active.
        m_multiplerTimerInfo.SetText(m_superCharger.MultiplierTimeRemaining.TimeToString());
    }

    private void RefreshCarrotText()
    {
        // Investors get the subscribed text. Otherwise, during a bonus, the parameter is twice the
        // raw bonus, so a raw 3 displays 6.
        if (ManagerCollection.Get<InvestorManager>().IsInvestor)
        {
            m_investText.text = Singleton<Localisation>.Instance.Translate("SUBSCRIPTION_CARROT_WHEEL_SUBSCRIBED");
        }
        else if (m_superCharger.IsMultiplierBonusActive)
        {
            m_investText.text = Singleton<Localisation>.Instance.TranslateWithParameter("SUBSCRIPTION_CARROT_WHEEL_ACTIVE",
                                    m_superCharger.RawMultiplierBonus * 2);
        }
        else
        {
            m_investText.text = Singleton<Localisation>.Instance.Translate("SUBSCRIPTION_CARROT_WHEEL");
        }
    }

    /// <summary>
    /// Button handler for watching a video or paying gems. When offline outside ImmediateRewards,
    /// it passes NONE so OnVideoStateChanged re-evaluates, and the offline check there moves the
    /// popup to Offline unless a cap or free spin matched first.
    /// </summary>
    public void WatchVideo()
    {
        if (!ManagerCollection.Get<OnlineServiceManager>().IsInternetConnected(true) && m_advertisingManager.Mode != AdvertisingManager.AdvertisingMode.ImmediateRewards)
        {
            OnVideoStateChanged(AdvertisingManager.VideoAvailability.NONE);
            return;
        }

        WheelCapManager capManager = ManagerCollection.Get<WheelCapManager>();
        // A capped wheel returns silently, before any tracking is sent.
        if (capManager != null && capManager.IsCapEnabled && capManager.IsCapped)
        {
            return;
        }

        Singleton<Tracking>.Instance.SendButtonActionEvent(FunnelData.FunnelType.IVI, Tracking.Button.PressesButton);
        CTAAnalyticGenerator.SendWheelCompletionEvent(CTAAnalyticGenerator.CountType.Conversion);

        var superChargerManager = ManagerCollection.Get<SuperChargerManager>();

        // Stores the state the player acted from on the manager before the video or gems flow
        // begins.
        superChargerManager.PreviousState = m_currentChargerState;

        if (m_advertisingManager.Mode == AdvertisingManager.AdvertisingMode.RewardsRequireVideos)
        {
            StartCoroutine(WatchVideoCoroutine());
        }
        else if (m_advertisingManager.Mode == AdvertisingManager.AdvertisingMode.ImmediateRewards)
        {
            int cost = m_superCharger.GetGemCost();
            Wallet premiumCurrencyWallet = SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency);
            // Gems are spent before the flow starts. If the balance falls short, the
            // not-enough-gems popup opens instead and no spin happens.
            if (premiumCurrencyWallet.Spend(cost, EconomyTracking.Context.Gems_to_Wheel_Conversion))
            {
                StartCoroutine(WatchVideoCoroutine());
            }
            else
            {
                StartCoroutine(NotEnoughGemsPopup.ShowCoroutine(this, "Wheel_Not_Enough_Gems", CTAAnalyticGenerator.CTACategory.IAP));
            }
        }
    }

    /// <summary>
    /// Shows PoweringUp and blocks wheel input while the advertising routine runs, then waits half
    /// a second before reading the entitlement.
    /// </summary>
    private IEnumerator WatchVideoCoroutine()
    {
        RefreshState(SuperChargerPopup.State.PoweringUp);
        ManagerCollection.Get<InputManager>().DisableSystem(InputBlockFlags.IVIWheelSpin);

        yield return StartCoroutine(m_advertisingManager.WatchVideoRoutine());

        yield return new WaitForSeconds(0.5f);

        DKCLog.Log("SuperChargerPopup | IsEntitledToReward: {0}", m_advertisingManager.IsEntitledToReward);
        if (m_advertisingManager.IsEntitledToReward)
        {
            Singleton<Tracking>.Instance.SendButtonActionEvent(FunnelData.FunnelType.IVI, Tracking.Button.ButtonActionSucceeds);
            // Input stays blocked on success because SpinCoroutine blocks it again and unblocks it
            // only after the spin.
            StartCoroutine(SpinCoroutine());
        }
        else
        {
            // Without a reward the popup returns to a watch state. Any bonus above 1 offers the
            // respin panel, and a new video is requested before input is restored.
            if (m_superCharger.MultiplierBonus > 1)
            {
                RefreshState(State.WatchToRespin);
            }
            else
            {
				RefreshState(State.WatchToSpin);
			}
            m_advertisingManager.CacheVideo();
            ManagerCollection.Get<InputManager>().EnableSystem(InputBlockFlags.IVIWheelSpin);
        }
    }

    /// <summary>
    /// Starts a spin directly, with no video or gems, and sends the conversion event first.
    /// </summary>
    public void Spin()
    {
        CTAAnalyticGenerator.SendWheelCompletionEvent(CTAAnalyticGenerator.CountType.Conversion);
        StartCoroutine(SpinCoroutine());
    }

    /// <summary>
    /// Rolls the multiplier first, because the wheel animation needs RolledMultiplierBonus to know
    /// where to land. The bonus is activated only after the animation finishes.
    /// </summary>
    private IEnumerator SpinCoroutine()
    {
        m_isFreshSpin = true;
        m_superCharger.RollNewMultiplierBonus();

        RefreshState(SuperChargerPopup.State.Spinning);
        ManagerCollection.Get<InputManager>().DisableSystem(InputBlockFlags.IVIWheelSpin);

        // Keeps the looping source so it can be stopped once the wheel settles.
        var wheelSpinningSource = ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.IVIWheel_SpinningWheelLoop, null, null, false, true, false);
        
        WheelCapManager wcm = ManagerCollection.Get<WheelCapManager>();
        if (wcm != null && wcm.IsCapEnabled)
        {
            // The cap counter is increased at the start of the spin, so a spin counts toward the
            // cap even before its bonus applies.
            wcm.IncrementCounter();
        }

        yield return StartCoroutine(m_wheelAnimationController.SpinWheelSequence(m_superCharger.RolledMultiplierBonus));

        m_superCharger.ActivateMultiplerBonus();

        if (wheelSpinningSource != null)
        {
            wheelSpinningSource.Stop();
        }

        PlayBonusSound();

        yield return new WaitForSeconds(1.0f);

        // Input is restored one second after the bonus sound.
        ManagerCollection.Get<InputManager>().EnableSystem(InputBlockFlags.IVIWheelSpin);

        // Re-evaluates only when a video is ready and cached. Otherwise no state is set here, so
        // Spinning stays shown until OnVideoStateChanged or OnFreeSpinsChanged runs again.
        if(m_advertisingManager.CurrentVideoAvailability == AdvertisingManager.VideoAvailability.VideoReady
            && m_advertisingManager.CachedVideo != null)
        {
            OnVideoStateChanged(AdvertisingManager.VideoAvailability.VideoReady);
        }
        else
        {
            m_advertisingManager.CacheVideo(false);
        }

        // Reaching the maximum raw bonus switches the music after an extra second.
        if(m_superCharger.RawMultiplierBonus == m_superCharger.MaximumBonus)
        {
            yield return new WaitForSeconds(1.0f);
            ManagerCollection.Get<MusicManager>().PlayMusic(MusicKey.IVIWheelX4Song);
        }
    }

    /// <summary>
    /// Chooses a sound by the displayed MultiplierBonus, which accepts 6 and 8 as well as 2 to 4.
    /// Any other value logs an error and returns null.
    /// </summary>
    private AudioSource PlayBonusSound()
    {
        switch (m_superCharger.MultiplierBonus)
        {
            case 2: return ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.IVIWheel_Times2);
            case 3: return ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.IVIWheel_Times3);
            case 4: return ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.IVIWheel_Times4);
            case 6: return ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.IVIWheel_Times6);
            case 8: return ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.IVIWheel_Times8);
            default: DKCLog.Error("Supercharger not set up for " + m_superCharger.MultiplierBonus);
                return null;
        }
    }

    public void GoToStore()
    {
        var investorManager = ManagerCollection.Get<InvestorManager>();

        // Sets the store's opening position before the store popup is shown.
        ManagerCollection.Get<PurchaseManager>().SetQueueScoreState(PurchaseManager.StorePosition.Investment);

        if (!investorManager.IsInvestor)
        {
            CTAAnalyticGenerator.SendSubscriptionEvent("Wheel [Get Now]", CTAAnalyticGenerator.CountType.Conversion);
            // The store coroutine is hosted on SceneTransitionManager rather than this popup, so
            // it is not tied to this popup, which Close() then closes.
            ManagerCollection.Get<SceneTransitionManager>().StartCoroutine(StorePopup.ShowCoroutineWithImpression("Wheel [Buy Now]", CTAAnalyticGenerator.CTACategory.Subscription));
        }
        else
        {
            ManagerCollection.Get<SceneTransitionManager>().StartCoroutine(StorePopup.ShowCoroutine());
        }

        Close();
    }
}
