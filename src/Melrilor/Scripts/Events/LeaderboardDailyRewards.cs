/*
 * Models leaderboard rewards parsed from server data. The first LeaderboardDailyReward.Parse reads
 * each field only when its key is present and non-null, and keeps the default otherwise. The
 * second builds a final reward from a ranked reward result plus a JSON string holding the chest
 * id. LeaderboardDailyRewardsData splits a rewards payload into today's, unclaimed and final
 * reward lists, and sorts each one by day and then tier through CompareTo. The Chest is never
 * parsed; it is set only through SetChest.
 */
using System;
using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.PCubed;

public class LeaderboardDailyReward : IComparable<LeaderboardDailyReward>
{
    private string m_chestID;

    private int m_tier;
    private int m_rank = 0;
    private int m_previousRank;
    private int m_day;
    private bool m_isFinalReward;
    
    private Chest m_chest;

    public Chest Chest { get { return m_chest; } }
    public string ChestID { get { return m_chestID; } }

    public int Tier { get { return m_tier; } }
    public int Rank { get { return m_rank; } }
    public int PreviousRank { get { return m_previousRank; } }
    public int Day { get { return m_day; } }
    public bool IsFinalReward { get { return m_isFinalReward; } }

    public static LeaderboardDailyReward Parse(IDictionary<string,object> data)
    {
        var rewardResult = new LeaderboardDailyReward();

        object valueObj;

        // Convert.ToInt32 accepts any boxed numeric type, so a tier sent as a long 3 or a double 3
        // both give 3.
        if (data.TryGetValue("tier", out valueObj) && valueObj != null)
        {
            rewardResult.m_tier = Convert.ToInt32(valueObj);
        }
        
        // Skipping a null value keeps m_chestID null, whereas Convert.ToString on a null object
        // would give an empty string.
        if (data.TryGetValue("chest_id", out valueObj) && valueObj != null)
        {
            rewardResult.m_chestID = Convert.ToString(valueObj);
        }
        
        if (data.TryGetValue("day", out valueObj) && valueObj != null)
        {
            rewardResult.m_day = Convert.ToInt32(valueObj);
        }

        if (data.TryGetValue("rank", out valueObj) && valueObj != null)
        {
            rewardResult.m_rank = Convert.ToInt32(valueObj);
        }
        
        if (data.TryGetValue("previous_rank", out valueObj) && valueObj != null)
        {
            rewardResult.m_previousRank = Convert.ToInt32(valueObj);
        }

        if (data.TryGetValue("is_final_reward", out valueObj) && valueObj != null)
        {
            rewardResult.m_isFinalReward = Convert.ToBoolean(valueObj);
        }
        
        return rewardResult;
    }
    
    /// <summary>
    /// Builds a reward that is always marked final. The rank comes from the ranked result, cast to
    /// int, and the tier comes from the caller. Day and previous rank stay 0.
    /// </summary>
    public static LeaderboardDailyReward Parse(MelriLor.PCubed.Services.LimitedTimeEventService.RankedRewardResult rewardResult, string rewardJson, int tier)
    {
        var result =  new LeaderboardDailyReward();

        result.m_rank = (int)rewardResult.Rank;
        result.m_isFinalReward = true;
        result.m_tier = tier;

        var reward = JSON.Deserialise(rewardJson) as Dictionary<string,object>;

        reward.TryGetTypedValue("ChestReward", string.Empty, out result.m_chestID);

        return result;
    }
    
    public void SetChest(Chest chest)
    {
        m_chest = chest;
    }
    
    /// <summary>
    /// Sorts ascending by Day, then by Tier. For example, day 2 tier 1 comes before day 2 tier 3,
    /// and both come before day 3 tier 0.
    /// </summary>
    public int CompareTo(LeaderboardDailyReward other)
    {
        //day is first (if equal, order by tier)
        int res = Day - other.Day;
        if(res != 0)
            return res;
        return Tier - other.Tier;
    }
}

public class LeaderboardDailyRewardsData
{
    public List<LeaderboardDailyReward> TodaysDailyRewards;
    public List<LeaderboardDailyReward> UnclaimedDailyRewards;
    public List<LeaderboardDailyReward> FinalRewards;
    public int NextRewardTimeStamp;
    
    public static LeaderboardDailyRewardsData Parse(IDictionary<string,object> data)
    {
        var result = new LeaderboardDailyRewardsData();

        object valueObj;

        // NextRewardTimeStamp is read from the ets key and stays 0 when that key is missing or
        // null.
        if (data.TryGetValue("ets", out valueObj) && valueObj != null) {
            result.NextRewardTimeStamp = Convert.ToInt32(valueObj);
        }

        // TODAYS DAILY REWARD
        if(data.TryGetValue("dr", out valueObj))
        {
            List<object> dailyRewardResultList = valueObj as List<object>;
            result.TodaysDailyRewards = new List<LeaderboardDailyReward>();

            for (int i = 0; i < dailyRewardResultList.Count; ++i)
            {
                result.TodaysDailyRewards.Add(LeaderboardDailyReward.Parse(dailyRewardResultList[ i ] as IDictionary<string,object>));
            }
            
            // Orders today's rewards by day, then tier, through LeaderboardDailyReward.CompareTo.
            result.TodaysDailyRewards.Sort();
        }
        
        // FINAL REWARD
        if(data.TryGetValue("fr", out valueObj))
        {
            IDictionary<string,object> finalRewardList = valueObj as IDictionary<string,object>;
            // The list is created as soon as fr is present. A missing or non-dictionary rewards
            // entry therefore gives an empty list, not null.
            result.FinalRewards = new List<LeaderboardDailyReward>();
            if (finalRewardList != null && finalRewardList.TryGetValue("rewards", out valueObj))
            {
                List<object> fRewards= valueObj as List<object>;
                for (int i = 0; i < fRewards.Count; ++i)
                {
                    result.FinalRewards.Add(LeaderboardDailyReward.Parse(fRewards[ i ] as IDictionary<string,object>));
                }
            }
            result.FinalRewards.Sort();
        }

        // UNCLAIMED DAILY REWARDS
        if(data.TryGetValue("ucdr", out valueObj))
        {
            List<object> unclaimedDailyRewardResultList = valueObj as List<object>;
            result.UnclaimedDailyRewards = new List<LeaderboardDailyReward>(unclaimedDailyRewardResultList.Count);
            for(int i=0; i < unclaimedDailyRewardResultList.Count; ++i)
            {
                object item = unclaimedDailyRewardResultList[ i ];
                IDictionary<string,object> unclaimedDailyRewardItemData = item as IDictionary<string,object>;
                result.UnclaimedDailyRewards.Add(LeaderboardDailyReward.Parse(unclaimedDailyRewardItemData));
            }
            
            // Unclaimed rewards are sorted the same way, so earlier days come first.
            result.UnclaimedDailyRewards.Sort();
        }

        // Lists whose keys were absent stay null, so an absent section and an empty one can be
        // told apart.
        return result;
    }
}
