using System.Collections.Generic;
using UnityEngine;


// Helper functions to get tier from any LeaderboardEntry's. Only useful during current
// event or defended result events
public static class LeaderboardEventManagerUtilities
{
    // Grab the current rank of the local player
    public static int GetLocalPlayerCurrentRank()
    {
        LeaderboardEntry userScore = ManagerCollection.Get<LeaderboardEventManager>().UserScore;
        return userScore.rank;
    }

    // This will grab the current tier id of the local player
    public static int GetLocalPlayerCurrentTierID()
    {
        LeaderboardEntry userScore = ManagerCollection.Get<LeaderboardEventManager>().UserScore;
        return GetTierIdFromLeaderboardEntry(userScore);
    }

    // Will return the 'tier id' for the given rank. -1 if no tier found. 
    public static int GetTierIdFromLeaderboardEntry(LeaderboardEntry entry)
    {
        int result = -1;
        // A rank of zero or below counts as unranked, so no tier is looked up and -1 is returned.
        if (entry.rank > 0)
        {
            LeaderboardTier tier = GetTierFromServerLeaderboardEntry(entry);
            if (tier != null)
            {
                result = tier.Tier;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the first tier of the entry's event whose range holds the rank, or null if the event
    /// is not in ServerEvents or no tier matches. For example, with tiers 1-10 and 11-50, rank 30
    /// gives the 11-50 tier.
    /// </summary>
    public static LeaderboardTier GetTierFromServerLeaderboardEntry(LeaderboardEntry entry)
    {
        int rank = entry.rank;
        LeaderboardEventManager leaderboardEventManager = ManagerCollection.Get<LeaderboardEventManager>();
        for (int i = 0; i < leaderboardEventManager.ServerEvents.Count; i++)
        {
            TopEmployeeEvent TEE = leaderboardEventManager.ServerEvents[i];
            if (TEE.ID == entry.EventID)
            {
                List<LeaderboardTier> theTiers = TEE.Tiers;
                if (theTiers == null)
                {
                    // Other events with the same ID are still scanned, so an event with no tiers
                    // does not end the search.
                    continue;
                }
                foreach (LeaderboardTier tier in theTiers)
                {
                    if (rank >= tier.MinRank)
                    {
                        //we'll assume that the tiers are available in sequential ordered from the backend
                        if (tier.IsBottomTier || rank <= tier.MaxRank)
                        {
                            return tier;
                        }
                    }
                }
            }
        }
        return null;
    }

    // Returns the final reward for the tier the entry's rank falls into, or null if no tier or reward is found.
    public static LeaderboardDailyReward GetFinalRewardFromLeaderboardEntry(LeaderboardEntry entry)
    {
        LeaderboardDailyReward reward = null;
        LeaderboardTier tier = GetTierFromServerLeaderboardEntry(entry);
        if (tier != null)
        {
            TopEmployeeEvent TEE = GetEventFromLeaderboardEntry(entry);
            // The loop does not break, so if several rewards share the tier, the last one is kept.
            for (int i = 0; i < TEE.FinalRewards.Count; i++)
            {
                if (TEE.FinalRewards[i].Tier == tier.Tier)
                {
                    reward = TEE.FinalRewards[i];
                }
            }
        }
        return reward;
    }

    //Sometimes we get a scenario where the event that we are parsing is not the 'current event' within the manager.
    //Like when we are parsing a 'players past event' scores perhaps... we don't want to clutter and always set
    //the current event in the manager since it may have just finished, so instead we can lookup the event from the
    //ID. This isn't perfect though since sometimes those events have been removed from the server and so we can never
    //find them back
    public static TopEmployeeEvent GetEventFromLeaderboardEntry(LeaderboardEntry entry)
    {
        LeaderboardEventManager LEventManager = ManagerCollection.Get<LeaderboardEventManager>();
        List<TopEmployeeEvent> tees = LEventManager.ServerEvents;
        TopEmployeeEvent tee = null;
        // An EventID of zero or below skips the lookup and falls straight through to the current
        // event.
        if (entry.EventID > 0)
        {
            for (int i = 0; i < tees.Count; i++)
            {
                TopEmployeeEvent item = tees[i];
                if (item.ID == entry.EventID)
                {
                    tee = item;
                    break;
                }
            }
        }

        //if tee is null then let's presume that it is the current event and just pull that back instead
        //only if we don't find the event manually
        TopEmployeeEvent current = LEventManager.CurrentEvent;

        if (tee == null && current != null)
        {
            DKCLog.Warning("Falling back on current event as no event data is present for event {0}", entry.EventID);
            tee = current;
        }

        return tee;
    }

    public static LeaderboardDailyReward GetDailyRewardForTier(int tier)
    {
        LeaderboardEventManager leaderboardEventManager = ManagerCollection.Get<LeaderboardEventManager>();
        // This always reads the current event's rewards, not the rewards of any past event. The
        // first reward with a matching tier is returned.
        List<LeaderboardDailyReward> rewards = leaderboardEventManager.CurrentEvent.TodaysDailyRewards;
        for (int i = 0; i < rewards.Count; i++)
        {
            if (rewards[i].Tier == tier)
            {
                return rewards[i];
            }
        }
        return null;
    }
}
