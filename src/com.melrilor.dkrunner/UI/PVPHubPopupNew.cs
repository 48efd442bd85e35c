/*
 * Runs the PVP hub popup. It picks which page to show from connection, ban, event and loading
 * state, and within the main page it switches between the raiding, leaderboard and pay grades
 * tabs. Refresh makes the page decision and is rerun on internet changes, online-service
 * refreshes, and event change, expiry and full load, with handlers added in OnEnable and removed
 * in OnDisable. OpenPage and OpenTab hide the outgoing content before showing the new content. A
 * bitmask of blocking reasons drives the loading darkenator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PVPHubPopupNew : Popup
{
    /// <summary>
    /// Each state is its own bit, so several reasons can block at once; Darkenate sets or clears
    /// one bit in m_darkenatorState.
    /// </summary>
    public enum DarkenatorState 
    {
        TournamentResults = 1 << 0,
        TournamentResultsReward = 1 << 1,
        PostRaidSequence = 1 << 2,
        LoadingEvent = 1 << 3,
        DailyRewards = 1 << 4,
    }

    [Serializable]
    public class Page
    {
        public PageType Type;
        public PVPTabContent Content;
    }

    public enum PageType
    {
        Invalid = 0,
        Main,           // contains leaderboard & pay grades. Most pages point to main.
        Offline,        // no connection to servers
        AttackerPicker,
        Banned,
        NoEvent,        // no event is found or has expired.
        ServerDown,
    }

    [Serializable]
    public class Tab
    {
        public TabType Type;
        public PVPTabContent Content;
        public GameObject Active;
        public GameObject Inactive;
    }

    /// <summary>
    /// None is treated as no tab, so opening the main page falls back to Raiding.
    /// </summary>
    public enum TabType
    {
        None = -1,
        Raiding = 0,
        Leaderboard,
        PayGrades
    }

    [SerializeField]
    private List<Tab> m_tabs = null;

    [SerializeField]
    private List<Page> m_pages = null;

    [SerializeField]
    private GameObject m_loadingDarkenator = null;

    [SerializeField]
    private PVPResultsDisplayer m_resultsDisplayer = null;

    public Page CurrentPage { get { return m_currentPage; } }

    // the currently selected tab
    private Tab m_currentHeaderTab = null;
    // the currently selected content
    private Tab m_currentTab = null;
    /// <summary>
    /// This is null until the first OpenPage. BackPressed and OpenPage allow null, but Refresh
    /// reads it without a check, which is why Awake opens the main page first.
    /// </summary>
    private Page m_currentPage = null;

    /// <summary>
    /// This is -1 until EventChanged records an ID. OnlineServicesRefreshed compares it with the
    /// manager's current ID and runs Refresh when they differ.
    /// </summary>
    private int m_currentEventID = -1;

    private LeaderboardEventManager m_leaderboardEventManager = null;
    private OnlineServiceManager m_onlineServiceManager = null;
    private InputManager m_inputManager;
    private SoundManager m_soundManager;

    /// <summary>
    /// Bitmask of DarkenatorState values; the darkenator is visible while any bit is set.
    /// </summary>
    private uint m_darkenatorState;
    
    protected override void Awake()
    {
        base.Awake();
        m_leaderboardEventManager = ManagerCollection.Get<LeaderboardEventManager>();
        m_onlineServiceManager = ManagerCollection.Get<OnlineServiceManager>();
        m_inputManager = ManagerCollection.Get<InputManager>();
        m_soundManager = ManagerCollection.Get<SoundManager>();
        
        m_resultsDisplayer.Initialise(this);

        // init all tabs
        for (int i = 0; i < m_tabs.Count; ++i)
        {
            m_tabs[i].Content.Initialise();
        }

        // main page is always open
        for (int i = 0; i < m_pages.Count; ++i)
        {
            // Only the main page is opened, and every other page is hidden. OpenPage(Main) also
            // opens the Raiding tab, because no tab is current yet.
            if (m_pages[i].Type == PageType.Main)
            {
                OpenPage(PageType.Main);
            }
            else
            {
                m_pages[i].Content.Hide();
            }
        }
        
        // Runs after the main page is open, so CurrentPage is set when Refresh reads it; Refresh
        // may switch straight to another page.
        Refresh();
    }

    public override void OnPopupFocused()
    {
        m_currentTab.Content.RefreshTabContent();
    }

    private void OnEnable()
    {
        m_onlineServiceManager.OnInternetStateChanged += HandleInternetStateChanged;
        m_onlineServiceManager.Refresher.RefreshComplete += OnlineServicesRefreshed;
        m_leaderboardEventManager.CurrentEventChanged += EventChanged;
        m_leaderboardEventManager.CurrentEventExpired += Refresh;
        m_leaderboardEventManager.CurrentEventFullyLoaded += Refresh;
    }

    private void OnDisable()
    {
        m_onlineServiceManager.OnInternetStateChanged -= HandleInternetStateChanged;
        m_onlineServiceManager.Refresher.RefreshComplete -= OnlineServicesRefreshed;
        m_leaderboardEventManager.CurrentEventChanged -= EventChanged;
        m_leaderboardEventManager.CurrentEventExpired -= Refresh;
        m_leaderboardEventManager.CurrentEventFullyLoaded -= Refresh;
    }

    private void HandleInternetStateChanged(bool state)
    {
        // Refresh queries the connection itself rather than using state, and the current tab is
        // then refreshed to match.
        Refresh();
        m_currentTab.Content.RefreshTabContent();
    }

    private void OnlineServicesRefreshed()
    {
        // Refresh runs only when the event ID differs from the recorded one or the hub is off the
        // main page; the current tab is refreshed in every case.
        if (m_currentEventID != m_leaderboardEventManager.CurrentEventID ||                     // HasEventChanged
            m_currentPage.Type != PageType.Main)                                                // NewEntry to the leaderboard
        {
            // event changed!
            Refresh();
        }

        // refresh tabs to display new data
        m_currentTab.Content.RefreshTabContent();
    }
    
    private void EventChanged()
    {
        // The new ID is recorded before Refresh, so later online-service refreshes see no change.
        m_currentEventID = m_leaderboardEventManager.CurrentEventID;
        Refresh();
    }
    
    private void Refresh()
    {
        if (CurrentPage.Type == PageType.AttackerPicker)
        {
            // Attacker Page will break if it loses this popup, as it is passed as an argument
            // So we stop refreshes of this popup
            return;
        }
    
        // The checks run in priority order, and the first one that applies picks the page:
        // offline, banned, no event, not loaded, pending results, expired, then main.
        if (!m_onlineServiceManager.IsInternetConnected(true))
        {
            OpenPage(PageType.Offline);
            return;
        }

        if (m_onlineServiceManager.Banned)
        {
            OpenPage(PageType.Banned);
            return;
        }

        if (!m_leaderboardEventManager.HasEvent)
        {
            OpenPage(PageType.NoEvent);
            return;
        }
        
        // Until leaderboards exist, the NoEvent page is shown. The loading bit is set only while
        // the refresher is running, and it is cleared otherwise so it does not stay set once
        // refreshing stops.
        if (!IsEventFullyLoaded()) 
        {
            OpenPage(PageType.NoEvent);
            
            if (IsLoadingEventData())
            {
                // before event is fully loaded (leaderboard, payout & more data)
                // only show animation when we know the OnlineServiceRefresher is working
                Darkenate(true, DarkenatorState.LoadingEvent);
                return;
            }

            Darkenate(false, DarkenatorState.LoadingEvent);
            return;
        }
        else
        {
            Darkenate(false, DarkenatorState.LoadingEvent);
        }
        
        // the rest are conditionals and checks when the event is fully loaded.
        if (!m_resultsDisplayer.IsDisplayingEventResults)
        {
            // Results are only offered when none are already on show. Pending event results come
            // before daily rewards, and each case returns while leaving the current page as it is.
            if (m_resultsDisplayer.HasResultsToDisplay())
            {
                m_resultsDisplayer.DisplayEventResults();
                return;
            }
            
            // we do not hijack the tutorial when displaying these pop ups
            var tutMgr = ManagerCollection.Get<TutorialManager>();
            if(m_resultsDisplayer.HasDailyRewardsToDisplay() && !tutMgr.IsTutorialActive())
            {
                m_resultsDisplayer.DisplayEventResults();
                return;
            }
        }
        
        // An event with zero or fewer remaining seconds counts as expired and shows NoEvent.
        if (HasCurrentEventExpired())
        {
            OpenPage(PageType.NoEvent);
            return;
        }

        OpenPage(PageType.Main);
    }

    public bool HasCurrentEventExpired()
    {
        return m_leaderboardEventManager.RemainingSecondsInCurrentEvent <= 0;
    }
    
    public bool IsEventFullyLoaded()
    {
        // Fully loaded here means only that the manager has leaderboards.
        return m_leaderboardEventManager.HasLeaderboards;
    }
    
    private bool IsLoadingEventData()
    {
        return m_onlineServiceManager.Refresher.IsRefreshing;
    }

    public override bool BackPressed()
    {
        // With no page yet, back falls through to the base popup behaviour.
        if (m_currentPage == null)
        {
            return base.BackPressed();
        }

        bool closedDown = false;

        // Returns true when the back press is handled here. From the leaderboard or pay grades tab
        // it goes to Raiding. From the attacker picker it restores the top-currency and bottom-bar
        // UI and returns to main. The Raiding tab, the Banned page and all other pages fall
        // through to the base behaviour.
        switch (m_currentPage.Type)
        {
            case PageType.Main:
                switch (m_currentTab.Type)
                {
                    case TabType.Leaderboard:
                    case TabType.PayGrades:
                        OpenTab(TabType.Raiding);
                        closedDown = true;
                        break;
                }
                break;
            case PageType.AttackerPicker:
                ManagerCollection.Get<SceneTransitionManager>().ToggleUI(SceneTransitionManager.UIState.ShowTopCurrencyAndBottomBar);
                OpenPage(PageType.Main);
                closedDown = true;
                break;
            case PageType.Banned:
                // messaging to the player that they are banned. Idea is that they can't use PvP Hub's Yard, Me, or anything.
                break;
        }

        if (closedDown)
        {
            return closedDown;
        }

        return base.BackPressed();
    }

    public void Darkenate(bool show, DarkenatorState blockType)
    {        
        if (!show)
        {
            // Clearing removes only this reason's bit. For example, with LoadingEvent (8) and
            // DailyRewards (16) set the mask is 24; clearing LoadingEvent leaves 16, and the
            // darkenator stays visible.
            m_darkenatorState &= ~(uint)blockType;
        }
        else
        {
            m_darkenatorState |= (uint)blockType;
        }
        
        m_loadingDarkenator.SetVisible(m_darkenatorState != 0);
    }

    /// <summary>
    /// Disables input under the PVPHubProcessing flag; a call with false enables it again.
    /// </summary>
    public void BlockInteraction(bool block)
    {
        if (block)
        {
            m_inputManager.DisableSystem(InputBlockFlags.PVPHubProcessing);
        }
        else
        {
            m_inputManager.EnableSystem(InputBlockFlags.PVPHubProcessing);
        }
    }

    public void OpenPage(PageType pageType)
    {
        // Opening the page already shown does not show it again; for Main it refreshes the page
        // content instead.
        if (m_currentPage != null && m_currentPage.Type == pageType)
        {
            // if we surf to the same pages
            // this is mostly for the Main Page but other pages may use this
            if (pageType == PageType.Main)
            {
                m_currentPage.Content.RefreshTabContent();
            }
            
            return;
        }

        // The attacker picker cannot open while any darkenator reason is set.
        if (pageType == PageType.AttackerPicker && m_darkenatorState != 0)
        {
            // If we're in the process of loading/exchanging items
            // Don't just up & laeva
            return;
        }
        
        // Leaving Main hides only the current tab's content, not the page content itself; other
        // pages hide their own content.
        if (m_currentPage != null)
        {
            if (m_currentPage.Type == PageType.Main)
            {
                m_currentTab.Content.Hide();
            }
            else
            {
                m_currentPage.Content.Hide();
            }
        }

        switch(pageType)
        {
            case PageType.Main:
                {
                    m_currentPage = GetPage(pageType);

                    // Returning to Main reopens the tab that was current when it was left, or
                    // Raiding if there was none.
                    if (m_currentTab == null || m_currentTab.Type == TabType.None)
                    {
                        OpenTab(TabType.Raiding);
                    }
                    else
                    {
                        OpenTab(m_currentTab.Type);
                    }
                }
                break;
            
            // anything else here opens up the single screen page, no tabs
            default:
                {
                    m_currentPage = GetPage(pageType);
                    m_currentPage.Content.Show();
                }
                break;
        }
    }
    
    private Page GetPage(PageType type) 
    {
        for (int i = 0; i < m_pages.Count; ++i)
        {
            if (m_pages[i].Type == type)
            {
                return m_pages[i];
            }
        }
        
        return null;
    }

    private void OpenTab(TabType tabType)
    {
        Tab tabRef = GetTab(tabType);

        // avoid visual popping
        // e.g. time for the animator to show the content from Show -> Visible -> Hide
        if (m_currentTab != null)
        {
            if (tabType == m_currentTab.Type && tabRef.Content.IsVisible == true)
            {
                return;
            }
            
            m_currentTab.Content.Hide();
        }
        
        // The previous header tab is switched back to its inactive look, and then every tab whose
        // type matches gets the active look. If types are duplicated, the last match becomes the
        // header tab.
        if (m_currentHeaderTab != null)
        {
            m_currentHeaderTab.Active.SetVisible(false);
            m_currentHeaderTab.Inactive.SetVisible(true);
        }

        for (int i = 0; i < m_tabs.Count; ++i)
        {
            if (m_tabs[i].Type == tabType)
            {
                m_currentHeaderTab = m_tabs[i];
                m_currentHeaderTab.Active.SetVisible(true);
                m_currentHeaderTab.Inactive.SetVisible(false);
            }
        }
        
        // The new tab is shown and refreshed with current data, and the open sound plays on every
        // switch.
        m_currentTab = tabRef;
        m_currentTab.Content.Show();
        m_currentTab.Content.RefreshTabContent();
        m_soundManager.PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
    }

    public Tab GetTab(TabType type)
    {
        for (int i = 0; i < m_tabs.Count; ++i)
        {
            if (m_tabs[i].Type == type)
            {
                return m_tabs[i];
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// tabIndex is a position in m_tabs, not a TabType value; an out-of-range index logs a warning
    /// and does nothing.
    /// </summary>
    public void _TabPressed(int tabIndex)
    {
        if (tabIndex < 0 || tabIndex >= m_tabs.Count)
        {
            Debug.LogWarning("Not enough tabs to load '" + tabIndex + "'");
            return;
        }
        
        var tab = m_tabs[tabIndex];
        OpenTab(tab.Type);
    }
}
