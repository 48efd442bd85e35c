using MelriLor.Core;
using System.Collections.Generic;

/// <summary>
/// Model for the Limited Time Event, prevously known as TopEmployeeEvent.
/// </summary>
public class TopEmployeeEvent
{
    private int m_iD;
    private long m_eventEndTimestamp;
    private long m_eventLength;
    private string m_eventName;
    private List<LeaderboardTier> m_tiers;
    private List<LeaderboardEntry> m_leaderboardEntries;
    private bool m_firedEventEnd;
    private bool m_displayed;
    private LeaderboardDailyReward m_unclaimedFinalReward;                  // Once claimed from DRLB, we move it out of the normal daily rewards and into this variable so we can pop it at the end.
    private LeaderboardDailyRewardsData m_dailyRewardData;

    // Public facing data
    // -------------------

    /// <summary>
    /// Used in a few places to determine if we need to do anything to the lb's data.
    /// </summary>
    public bool HasUnclaimedFinalReward
    {
        get { return m_unclaimedFinalReward != null; }
    }

    public long NextDailyRewardsTimestamp
    {
        // 0 when no daily reward data has been received.
        get { return m_dailyRewardData != null ? m_dailyRewardData.NextRewardTimeStamp : 0; }
    }

    public List<LeaderboardDailyReward> TodaysDailyRewards
    {
        get { return m_dailyRewardData != null ? m_dailyRewardData.TodaysDailyRewards : null; }
    }

    public List<LeaderboardDailyReward> UnclaimedDailyRewards
    {
        get { return m_dailyRewardData != null ? m_dailyRewardData.UnclaimedDailyRewards : null; }
    }

    public List<LeaderboardDailyReward> FinalRewards
    {
        get { return m_dailyRewardData != null ? m_dailyRewardData.FinalRewards : null; }
    }

    public LeaderboardDailyReward UnclaimedFinalReward
    {
        get { return m_unclaimedFinalReward; }
    }

    public int ID
    {
        get { return m_iD; }
    }

    public string EventName
    {
        get { return m_eventName; }
    }

    public List<LeaderboardTier> Tiers
    {
        get { return m_tiers; }
    }

    public List<LeaderboardEntry> LeaderboardEntries
    {
        get { return m_leaderboardEntries; }
    }

    public long EventEndTimestamp
    {
        get { return m_eventEndTimestamp; }
    }

    public long EventDuration
    {
        get { return m_eventLength; }
    }

    public bool Displayed
    {
        get { return m_displayed; }
    }

    /// <summary>
    /// Used by the LTE Manager to see if it has finished.
    /// </summary>
    public bool FiredEventEnd
    {
        get { return m_firedEventEnd; }
        set { m_firedEventEnd = value; }
    }

    // Methods
    // --------

    /// <summary>
    /// Parses data returned from PCubed call.
    /// </summary>
    public void ParseEventData(EventData eventData)
    {
        // The event id is narrowed to int here.
        m_iD = (int)eventData.id;
        m_eventEndTimestamp = eventData.ets;
        m_eventLength = eventData.el;
        m_eventName = eventData.n;

        // Set tiers.
        if (eventData.t != null)
        {
            m_tiers = eventData.t;
        }
        
        // Rewards - dirty but it works and input isn't standardised.
        // If we've got DR data, pass it off to local daily reward models.
        if (eventData.dr != null)
        {
            SetDailyRewardsData(eventData.dr);
        }

        // If there are entries returned, fetch them.
        if (eventData.lb != null)
        {
            m_leaderboardEntries = eventData.lb;
            SortAndTrimLeaderboard();
        }
    }

    /// <summary>
    /// Receive a new D.R. data model from the parser.
    /// </summary>
    public void SetDailyRewardsData(LeaderboardDailyRewardsData rewardsData)
    {
        m_dailyRewardData = rewardsData;
        // Cleared first so a final reward from earlier data never survives new data.
        m_unclaimedFinalReward = null;

        // Pop off final reward, save as seperate reward. We could say the rewards data will never be vital to the display of LTE, it's mostly informational unless they do the event,
        // which we would end up updating. For now, it wont return if tough.
        List<LeaderboardDailyReward> unclaimedRewards = m_dailyRewardData.UnclaimedDailyRewards;
        if (unclaimedRewards != null && unclaimedRewards.Count > 0)
        {
            LeaderboardDailyReward lastReward = unclaimedRewards[unclaimedRewards.Count - 1];
            // Extraction happens only when the last unclaimed reward is final; the first final
            // reward found is then moved out of the unclaimed list.
            if (lastReward.IsFinalReward)
            {
                for(int i = 0; i < unclaimedRewards.Count; i++)
                {
                    if(unclaimedRewards[i].IsFinalReward)
                    {
                        m_unclaimedFinalReward = unclaimedRewards[i];
                        unclaimedRewards.RemoveAt(i);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Return a daily reward assocaited with a tier, if any.
    /// </summary>
    public LeaderboardDailyReward GetDailyRewardForTier(int tier)
    {
        // Ask model for a reward, it has our today's rewards list.
        List<LeaderboardDailyReward> tierRewards = this.TodaysDailyRewards;

        LeaderboardDailyReward reward = null;
        // The first reward with a matching tier wins; null when none matches or no data is set.
        if (tierRewards != null)
        {
            for(int i = 0; i < tierRewards.Count; i++)
            {
                if(tierRewards[i].Tier == tier)
                {
                    return tierRewards[i];
                }
            }
        }
        
        return reward;
    }

    public LeaderboardDailyReward GetFinalRewardForTier(int tier)
    {
        // Ask model for a reward, it has our final rewards list.
        List<LeaderboardDailyReward> finalRewards = this.FinalRewards;

        LeaderboardDailyReward reward = null;
        if (finalRewards != null)
        {
            for (int i = 0; i < finalRewards.Count; i++)
            {
                if (finalRewards[i].Tier == tier)
                {
                    return finalRewards[i];
                }
            }
        }

        return reward;
    }

    /// <summary>
    /// While performing the getTier data we can check the returned tier list.
    /// </summary>
    public LeaderboardTier GetTierForRank(int rank)
    {
        // Rank must be positive. A rank outside every tier falls back to the last tier in the
        // list; a null or empty list gives null.
        if(rank > 0 && Tiers != null)
        {
            for (int i = 0; i < Tiers.Count; i++)
            {
                var tier = Tiers[i];
                // Both rank bounds are inclusive.
                if (rank >= tier.MinRank && rank <= tier.MaxRank)
                {
                    return tier;
                }
            }

            Log.Warning("LTE partition {0} has no tier for rank #{1}. Will use the final prize tier.", ID, rank);
            if (Tiers.Count > 0)
            {
                return Tiers[Tiers.Count - 1];
            }
        }
        
        return null;
    }

    /// <summary>
    /// Return a tier for an ID.
    /// </summary>
    public LeaderboardTier GetTierForID(int id)
    {
        // Unlike GetTierForRank, this expects Tiers to be set.
        for (int i = 0; i < Tiers.Count; i++)
        {
            var tier = Tiers[i];
            if (tier.Tier == id)
            {
                return tier;
            }
        }

        return null;
    }

    /// <summary>
    /// Sort the entries.
    /// </summary>
    public void SortAndTrimLeaderboard()
    {
        if (LeaderboardEntries != null)
        {
            // Ordering comes from LeaderboardEntry's own comparison.
            LeaderboardEntries.Sort();
        }
    }

    /// <summary>
    /// Clear the unclaimed daily rewards.
    /// </summary>
    public void ClearUnclaimedDailyRewards()
    {
        // Clears the unclaimed list held by the daily reward data.
        if (UnclaimedDailyRewards != null) { UnclaimedDailyRewards.Clear(); }
    }
}
