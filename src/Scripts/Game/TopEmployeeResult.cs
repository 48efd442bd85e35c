/*
 * Holds the local player's score and the top three entries for one leaderboard event, plus the
 * event's final reward. SetEvent must come before ParsePCubedResult, which uses Event without a
 * check. ParsePCubedResult builds reward data from the service result and hands it to the event.
 * The event then moves the final reward into UnclaimedFinalReward, which makes HasReward true.
 * IsReady needs that reward and a loaded leaderboard.
 */
using MelriLor.PCubed.Services;
using System;
using System.Collections.Generic;

public class TopEmployeeResult
{
    private bool m_leaderboardReady;
    
    public LeaderboardDailyReward FinalReward
    {
        get { return Event != null ? Event.UnclaimedFinalReward : null; }
    }

    public bool HasReward
    {
        get { return FinalReward != null; }
    }

    public List<LeaderboardEntry> TopScores { get; private set; }
    
    public int RewardMessageID { get; private set; }
    public long EventID { get; private set; }
    
    public TopEmployeeEvent Event { get; private set; }
    public LeaderboardEntry UserScore { get; private set; }

    public bool Displayed { get; set; }
    
    public bool IsReady
    {
        get { return HasReward && m_leaderboardReady; }
    }

    /// <summary>
    /// Basic constructor for event.
    /// </summary>
    public TopEmployeeResult(long eventID, long localUserId, int messageId)
    {
        RewardMessageID = messageId;
        EventID = eventID;

        TopScores = new List<LeaderboardEntry>(3);
        // The user entry starts with a zero score until SetEvent replaces it or ParsePCubedResult
        // fills it in.
        UserScore = new LeaderboardEntry(localUserId, 0L, string.Empty, 0, 1);
        m_leaderboardReady = false;
    }

    /// <summary>
    /// Called when we have fetched from the aws backend.
    /// </summary>
    public void SetEvent(TopEmployeeEvent lbEvent, LeaderboardEntry userState)
    {
        Event = lbEvent;

        if (userState != null)
        {
            UserScore = userState;
            // GetTierForRank returns null for a rank of 0 or less, so the tier is then left as it
            // was.
            LeaderboardTier tier = lbEvent.GetTierForRank(userState.rank);
            if(tier != null)
            {
                UserScore.Tier = tier.Tier;
            }
        }

        LoadLeaderboardData(Event.LeaderboardEntries);
    }

    /// <summary>
    /// This populates the leaderboad data using the event data, then ranking it by score descending.
    /// 
    /// eg sacrifice souls event would rank by souls sacrificed, descending from 1.
    /// </summary>
    public void LoadLeaderboardData(IList<LeaderboardEntry> leaderboard)
    {
        TopScores.Clear();

        for (int i = 0; i < leaderboard.Count; i++)
        {
            var entry = leaderboard[i];
            // Keeps entries ranked below 4; the list is then sorted by LeaderboardEntry's own
            // comparison.
            if (entry.rank < 4)
            {
                TopScores.Add(entry);
            }
        }

        TopScores.Sort();
        m_leaderboardReady = true;
    }

    public void ParsePCubedResult(LimitedTimeEventService.RankedRewardResult result)
    {
        int rank = (int)result.Rank;
        UserScore.rank = rank;
        UserScore.score = result.Score;
        UserScore.EventID = EventID;
        UserScore.IsLocalScore = true;
        // The tier is worked out again from the updated rank and score.
        UserScore.Tier = LeaderboardEventManagerUtilities.GetTierIdFromLeaderboardEntry(UserScore);

        // With no reward items, the data keeps its null lists, so SetDailyRewardsData clears any
        // earlier final reward and HasReward becomes false.
        LeaderboardDailyRewardsData rewardData = new LeaderboardDailyRewardsData();
        // Parse reward. final reward is the flag to watch for here!
        if (result.Reward != null && result.Reward.Items.Count > 0)
        {
            rewardData.FinalRewards = new List<LeaderboardDailyReward>();
            rewardData.UnclaimedDailyRewards = new List<LeaderboardDailyReward>();

            for (int i = 0; i < result.Reward.Items.Count; i++)
            {
                string itemData = result.Reward.Items[i].Data;
                LeaderboardDailyReward tierFinalReward = LeaderboardDailyReward.Parse(result, itemData, UserScore.Tier);

                rewardData.FinalRewards.Add(tierFinalReward);
                // The same reward goes into both lists. SetDailyRewardsData removes the first
                // final reward from the unclaimed list, while FinalRewards keeps it.
                rewardData.UnclaimedDailyRewards.Add(tierFinalReward);
            }
        }

        Event.SetDailyRewardsData(rewardData);
    }
}
