/*
 * Shows the current leaderboard event's entries in two populators, a top-three view and the full
 * list. The tab listens for the event finishing its load only while it is focused, so newly loaded
 * data refreshes it only when it is the active tab.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVPHubLeaderboardTab : PVPTabContent
{
    [SerializeField]
    private TopThreeLeaderboardPopulator m_topThreeLeaderboardPopulator = null;

    [SerializeField]
    private LeaderboardPopulator m_leaderboardPopulator = null;

    private LeaderboardEventManager m_leaderboardManager;

    public override void Initialise()
    {
        m_leaderboardManager = App.Get<LeaderboardEventManager>();
    }

    public override void OnFocusingTab()
    {
        base.OnFocusingTab();
        m_leaderboardManager.CurrentEventFullyLoaded += RefreshTabContent;
    }

    public override void OnUnFocusingTab()
    {
        base.OnUnFocusingTab();
        m_leaderboardManager.CurrentEventFullyLoaded -= RefreshTabContent;
    }

    /// <summary>
    /// Both populators receive the same entry list from the current event.
    /// </summary>
    public override void RefreshTabContent()
    {
        List<LeaderboardEntry> lstEntries = m_leaderboardManager.CurrentEvent.LeaderboardEntries;
        m_topThreeLeaderboardPopulator.Populate(lstEntries);
        m_leaderboardPopulator.Populate(lstEntries);		
    }
}
