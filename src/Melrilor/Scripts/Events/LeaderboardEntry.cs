/*
 * Holds one leaderboard row and the tier bands that ranks fall into. Entries come from the
 * constructor or from Parse of a server dictionary. They are updated in place from newer entries,
 * written back out with ToJson, and ordered by CompareTo with higher scores first. LeaderboardTier
 * reads its tier number, rank range and bottom-tier flag from optional keys.
 */
using System;
using System.Collections.Generic;
using System.Collections;

public class LeaderboardEntry : IComparable<LeaderboardEntry>
{
    public long id;
    public string alias;
    public long score;
    public int rank;
    public int partition;
    public BotType bot_type;
    public string monster_id;
    public int power_level;
    public int raided_count;
    public AppServer.UserState u;
    public bool IsLocalScore;
    public long EventID;
    public int Tier;
    public LeaderboardEntry() {}

    public LeaderboardEntry(long userID, long score=0, string alias="", int rank=0, int partition=1)
    {
        id = userID;
        this.alias = alias;
        this.score = score;
        this.rank = rank;
        this.partition = partition;
        u = null;
        Tier = 0;
        IsLocalScore = false;
        EventID = 0;
    }

    /// <summary>
    /// An entry counts as ranked only at rank 1 or more, so both the default 0 and the -1 set by
    /// ClearScore are invalid.
    /// </summary>
    public bool IsValid
    {
        get { return rank > 0; }
    }


    public bool IsSubscriber
    {
        // Needs a parsed u value with its sub flag set; an entry without u is never a subscriber.
        get { return u != null && u.sub == true; }
    }

    /// <summary>
    /// Generic, so subclasses that have a parameterless constructor are built by the same code. The
    /// keys id, alias, score, bot_type, monster_id and raided_count are read by indexer and must be
    /// present. The keys rank, partition and u are optional.
    /// </summary>
    public static T Parse<T>(IDictionary<string,object> data) where T : LeaderboardEntry, new()
    {
        T result = new T();
        result.id = Convert.ToInt64(data[ "id" ]);
        result.alias = Convert.ToString(data[ "alias" ]);
        result.score = Convert.ToInt64(data[ "score" ]);

        if(data.ContainsKey("rank"))
        {
            result.rank = Convert.ToInt32(data[ "rank" ]);
        }

        if(data.ContainsKey("partition"))
        {
            result.partition = Convert.ToInt32(data[ "partition" ]);
        }
        else
        {
            result.partition = 1;
        }

        string botTypeString = Convert.ToString(data[ "bot_type" ]);
        // bot_type must be a BotType member name, matched case-sensitively, or a numeric string;
        // anything else makes Enum.Parse throw.
        result.bot_type = (BotType)Enum.Parse(typeof(BotType), botTypeString);
        
        result.monster_id = Convert.ToString(data[ "monster_id" ]);
        result.raided_count = Convert.ToInt32(data[ "raided_count" ]);
        
        object userData;
        if(data.TryGetValue("u", out userData) && userData != null)
        {
            IDictionary<string,object> userDataDict = userData as IDictionary<string,object>;
            result.u = AppServer.UserState.Parse(userDataDict);
        }
        
        return result;
    }

    /// <summary>
    /// Copies only the ranking state and keeps id, alias, bot data and u, so an existing entry
    /// takes new results without changing identity.
    /// </summary>
    public void UpdateRankAndScore(LeaderboardEntry other)
    {
        rank = other.rank;
        score = other.score;
        partition = other.partition;
        Tier = other.Tier;
        EventID = other.EventID;
    }

    public void ClearScore()
    {
        score = 0;
        rank = -1;
        Tier = 0;
    }

    public string ToJson()
    {
        // alias and monster_id are passed through JSON.Serialise instead of being quoted by the
        // format string, while bot_type's name is quoted here by hand. u, IsLocalScore, EventID
        // and Tier are not written.
        string json = "{"
                      + string.Format("\"id\": {0}, \"alias\": {1}, \"score\": {2}, \"rank\": {3}, \"partition\": {4}, " +
                                      "\"bot_type\": \"{5}\", \"monster_id\": {6}, \"power_level\": {7}, \"raided_count\": {8}",
                                      id, MelriLor.Core.JSON.Serialise(alias, false, false), score, rank, partition, bot_type.ToString(), 
                                      MelriLor.Core.JSON.Serialise(monster_id, false, false), power_level, raided_count);
        return json + "}";
    }

    /// <summary>
    /// Higher scores sort first, because the other entry's score is compared against this one. Ties
    /// go to the lower rank, so score 500 at rank 1 comes before score 500 at rank 3.
    /// </summary>
    public int CompareTo(LeaderboardEntry other) {
        int result = other.score.CompareTo(score);
        if (result == 0) {
            result = rank.CompareTo(other.rank);      
        }
        return result;
    }
} 

public class LeaderboardTier
{
    private int m_tier;
    private long m_minRange;
    private long m_maxRange;
    private bool m_isBottomTier;

    public int Tier { get { return m_tier; } }

    public long MinRank { get { return m_minRange; } }
    public long MaxRank { get { return m_maxRange; } }
    public bool IsBottomTier { get { return m_isBottomTier; } }

    /// <summary>
    /// Missing or null keys leave the defaults: tier 0, both ranges 0, and not the bottom tier.
    /// </summary>
    public static LeaderboardTier Parse(IDictionary<string,object> data)
    {
        LeaderboardTier result = new LeaderboardTier();

        object valueObj;

        if (data.TryGetValue("tier", out valueObj) && valueObj != null)
        {
            result.m_tier = Convert.ToInt32(valueObj);
        }

        if (data.TryGetValue("min_range", out valueObj) && valueObj != null)
        {
            result.m_minRange = Convert.ToInt64(valueObj);
        }
        
        if (data.TryGetValue("max_range", out valueObj) && valueObj != null)
        {
            result.m_maxRange = Convert.ToInt64(valueObj);
        }

        if (data.TryGetValue("is_bottom_tier", out valueObj) && valueObj != null)
        {
            result.m_isBottomTier = Convert.ToBoolean(valueObj);
        }
        
        return result;
    }
}
