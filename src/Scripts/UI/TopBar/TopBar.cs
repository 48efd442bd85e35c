/*
 * Top-of-screen HUD controller that shows or hides its sections from a set of UI state flags,
 * sends currency and settings taps to popups, and plays the stolen-currency animation. Initialise
 * sets up the child displays and subscribes to raid start and clean-up, and Shutdown reverses
 * this. A raid vignette shows only while a tracked raid is active and the navigation bar flag is
 * set. The raid events and SetState all feed that one check.
 */
using Clicker.Core;
using UnityEngine;
using UnityEngine.UI;

public class TopBar : MonoBehaviour, IInitialised
{
    [Header("Containers")]

    [SerializeField]
    private GameObject m_walletContainer;

    [SerializeField]
    private IVIDisplay m_superChargerDisplay;

    [SerializeField]
    private GameObject m_playGamesServicesButton;

    [SerializeField]
    private GameObject m_gameCenterButton;

    [SerializeField]
    private GameObject m_settingsButton;

    [SerializeField]
    private CourierSpellDisplay m_courierSpellDisplay;

    [SerializeField]
    private GameObject m_darkenator;

    [SerializeField]
    private GameObject m_limitedTimeOfferContainer;

    [SerializeField]
    private NavigationBar m_navigationBar;

    [SerializeField]
    private Animator m_animator;

    [SerializeField]
    private Text m_currencyLostText;

    [SerializeField]
    private TrophyEarnedDisplay m_trophyEarnedDisplay;

    [SerializeField]
    private GameObject m_auditVignette;

    [SerializeField]
    private GameObject m_poisonCurrency;

    public GameObject GameCenterButton => m_playGamesServicesButton;

    /// <summary>
    /// Raid from the most recent start event, cleared by a clean-up for the same environment; while
    /// it is non-null, the vignette can show.
    /// </summary>
    private Raid m_currentRaid;
    /// <summary>
    /// Mirrors the NavigationBar flag from the last SetState. It is true before any SetState call,
    /// so a raid that starts first still shows the vignette.
    /// </summary>
    private bool m_onGameScreen = true;

    public void Initialise()
    {
        // The Play Games button is switched on here only when the service is available; otherwise
        // it is not touched.
        if (ManagerCollection.Get<RestrictionsManager>().IsGooglePlayGamesServicesAvailable)
        {
            m_playGamesServicesButton.SetActive(true);
        }
        m_gameCenterButton.SetActive(false);
        m_courierSpellDisplay.Initialise();
        m_navigationBar.Initialise();
        m_trophyEarnedDisplay.Initialise();
        m_navigationBar.Initialise();

        ManagerCollection.Get<RaidManager>().OnRaidStarted += OnRaidStarted;
        ManagerCollection.Get<RaidManager>().OnRaidCleanUp += OnRaidEnded;
    }

    public void Shutdown() 
    {
        m_courierSpellDisplay.Shutdown();
        m_navigationBar.Shutdown();
        m_trophyEarnedDisplay.Shutdown();

        ManagerCollection.Get<RaidManager>().OnRaidStarted -= OnRaidStarted;
        ManagerCollection.Get<RaidManager>().OnRaidCleanUp -= OnRaidEnded;
    }

    private static bool HasFlag(UIStateFlags state, UIStateFlags flag)
    {
        // True when any bit of flag is set in state, so a combined flag value matches on partial
        // overlap.
        return (state & flag) != 0;
    }

    public void SetState(UIStateFlags state)
    {
        m_walletContainer.SetVisible(HasFlag(state, UIStateFlags.Currency));
        m_darkenator.SetVisible(HasFlag(state, UIStateFlags.Currency));
        IVIDisplay.ShowWhen showWhen = IVIDisplay.ShowWhen.Never;
        // Wheel outranks WheelIfCTA; with neither set, the supercharger display is never shown.
        if(HasFlag(state, UIStateFlags.Wheel))
        {
            showWhen = IVIDisplay.ShowWhen.Always;
        }
        else if (HasFlag(state, UIStateFlags.WheelIfCTA))
        {
            showWhen = IVIDisplay.ShowWhen.IfCTA;
        }
        m_superChargerDisplay.Show(showWhen);
        // Stored before RefreshVignette so the vignette uses this state's navigation flag.
        m_onGameScreen = HasFlag(state, UIStateFlags.NavigationBar);
        RefreshVignette();
        m_limitedTimeOfferContainer.SetVisible(HasFlag(state, UIStateFlags.LimitedTimeOffer));
        m_navigationBar.SetVisible(HasFlag(state, UIStateFlags.NavigationBar));
        bool topbarInteractive = HasFlag(state, UIStateFlags.TopBarInteractive);
        m_settingsButton.SetVisible(topbarInteractive);
        // The poison currency display is shown by default and hidden only by the NoPoison flag.
        bool showPoisonCurrencyDisplay = !(HasFlag(state, UIStateFlags.NoPoison));
        m_poisonCurrency.SetVisible(showPoisonCurrencyDisplay);

        // Button visibility follows TopBarInteractive only when Play Games is available.
        if (ManagerCollection.Get<RestrictionsManager>().IsGooglePlayGamesServicesAvailable)
        {
            GameCenterButton.SetVisible(topbarInteractive);
        }
    }
    
    //Called By Button
    public void OnSettingsClicked()
    {
        ManagerCollection.Get<SceneTransitionManager>().ShowOrHidePopup(PopupType.Settings);
    }
    
    //Called By Button
    public void OnPlayServicesClicked()
    {
        if(ManagerCollection.Get<RestrictionsManager>().IsGooglePlayGamesServicesAvailable)
        {
           ManagerCollection.Get<SceneTransitionManager>().ShowOrHidePopup(PopupType.PlayServices);
        }
    }
    
    //Called By Button
    public void OnHardCurrencyClicked()
    {
        GoToStore(PurchaseManager.StorePosition.Gems);
    }
    
    //Called By Button
    public void OnSoftCurrencyClicked()
    {
        GoToStore(PurchaseManager.StorePosition.Gold);
    }

    private void GoToStore(PurchaseManager.StorePosition storePosition)
    {
        SceneTransitionManager sceneTransitionManager = ManagerCollection.Get<SceneTransitionManager>();
        // When the store is not open, the wanted section is queued with PurchaseManager before the
        // popup opens. When it is already open, the existing popup snaps straight to that section,
        // and nothing happens if no StorePopup is returned.
        if (sceneTransitionManager.CurrentSectionType != PopupType.Store)
        {
            ManagerCollection.Get<PurchaseManager>().SetQueueScoreState(storePosition);
            sceneTransitionManager.ShowOrHidePopup(PopupType.Store);
        }
        else
        {
            StorePopup storePopup = sceneTransitionManager.GetCurrentPopup<StorePopup>();
            if (storePopup != null)
            {
                storePopup.SnapToPosition(storePosition);
            }
        }
    }

    ///<summary>
    ///called by raid when cash is stolen
    ///</summary>
    public void PlayCurrencyStolen(string currency)
    {
        m_currencyLostText.SetText(currency);
        // The text is set before the trigger fires, so the animation plays with the new amount.
        m_animator.SetTrigger("AuditCurrencyLoss");
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.RaidCoinLoss);
    }
    
    //Called By Button
    public void NavigationRightPressed()
    {
        SingletonInstance<EnvironmentTransitionAnimator>.Instance.TransitionRight();
    }
    
    //Called By Button
    public void NavigationLeftPressed()
    {
        SingletonInstance<EnvironmentTransitionAnimator>.Instance.TransitionLeft();
    }

    private void OnRaidStarted(Raid raid)
    {
        m_currentRaid = raid;
        RefreshVignette();
    }

    private void OnRaidEnded(Raid raid)
    {
        // A clean-up for a raid in another environment keeps the tracked raid, and so does a null
        // raid, but the vignette is checked again either way.
        if (raid != null && m_currentRaid != null && raid.Environment == m_currentRaid.Environment)
        {
            m_currentRaid = null;
        }
        
        RefreshVignette();
    }

    private void RefreshVignette()
    {
        m_auditVignette.GetComponent<Animator>().SetBool("Vignette", m_onGameScreen && m_currentRaid != null);
    }
}
