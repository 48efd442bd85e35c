/*
 * Sets the PvP entry badge from leaderboard event, store and area state, in priority order. There
 * is no badge when the PvP area is unavailable or no event is running. Otherwise unclaimed daily
 * rewards show as a count, and failing that, an exclamation mark appears when any of four pending
 * items exists. Refresh runs once on enabling and again on each related event subscribed in
 * OnEnable.
 */
using UnityEngine;

[RequireComponent(typeof(BadgeUI))]
public class PVPBadging : MonoBehaviour
{
    private BadgeUI m_badgeUi;
    private LeaderboardEventManager m_leaderboardEventManager;
    private GameAreaManager m_gameAreaManager;
    private FomoStoreManager m_fomoStoreManager;
    
    private void Awake()
    {
        m_badgeUi = GetComponent<BadgeUI>();
        // Managers are cached here, so OnDisable unsubscribes from the same instances that
        // OnEnable subscribed to.
        m_leaderboardEventManager = ManagerCollection.Get<LeaderboardEventManager>();
        m_gameAreaManager = ManagerCollection.Get<GameAreaManager>();
        m_fomoStoreManager = ManagerCollection.Get<FomoStoreManager>();
    }
    
    private void OnEnable()
    {
        ManagerCollection.Get<OnlineServiceManager>().Refresher.RefreshComplete += Refresh;
        m_fomoStoreManager.NewBadgeCleared += Refresh;
        m_leaderboardEventManager.CurrentEventChanged += Refresh;
        m_leaderboardEventManager.DefenseResultsCleared += Refresh;
        m_leaderboardEventManager.BadgesChanged += Refresh;
        m_leaderboardEventManager.DailyRewardsClaimed += Refresh;
        Refresh();
    }
    
    private void OnDisable()
    {
        ManagerCollection.Get<OnlineServiceManager>().Refresher.RefreshComplete -= Refresh;
        m_fomoStoreManager.NewBadgeCleared -= Refresh;
        m_leaderboardEventManager.CurrentEventChanged -= Refresh;
        m_leaderboardEventManager.DefenseResultsCleared -= Refresh;
        m_leaderboardEventManager.BadgesChanged -= Refresh;
        m_leaderboardEventManager.DailyRewardsClaimed -= Refresh;
    }
    
    private void Refresh()
    {
        bool isAvailable = m_gameAreaManager.GetArea(GameAreas.PvPRaids).IsAvailable;
        if (!isAvailable || !m_leaderboardEventManager.HasEvent)
        {
            m_badgeUi.SetBadge(BadgeTypes.None, 0);
            return;
        }
        
        int unclaimedDailyRewards = m_leaderboardEventManager.TotalUnclaimedDailyRewards();
        // Unclaimed daily rewards outrank every other reason and show their number; for example, 3
        // rewards gives a Count badge of 3 even when there are new store offers.
        if (unclaimedDailyRewards > 0)
        {
            m_badgeUi.SetBadge(BadgeTypes.Count, unclaimedDailyRewards);
            return;
        }
        
        bool hasEventResults = m_leaderboardEventManager.HasUndisplayedEventResults();
        // Defense results count only while the raided messages area is also available.
        bool hasDefenseResults = m_leaderboardEventManager.HasDefenseResultsWithKeys()
                                 && m_gameAreaManager.GetArea(GameAreas.RaidedMessages).IsAvailable;
        bool hasNewFomoOffers = !m_fomoStoreManager.HasSeenNewOffers;
        bool hasPrizesBadge = m_leaderboardEventManager.HasPrizesBadge;
        
        if (hasEventResults || hasDefenseResults || hasNewFomoOffers || hasPrizesBadge)
        {
            m_badgeUi.SetBadge(BadgeTypes.Exclaimation, 1);
        }
        else
        {
            m_badgeUi.SetBadge(BadgeTypes.None, 0);
        }
    }
}
