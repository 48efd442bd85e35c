/*
 * Turns one event's deserialised dictionary into an EventData object. The keys id, ets, el and n
 * are read by direct cast. The keys lb, t, m, dr and us are optional: each is parsed only when its
 * key is present, and otherwise its field stays null. Leaderboard entries from lb, m and us are
 * stamped with the event's id in EventID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class EventData
{
    public long id;
    public long ets;
    public long el;
    public string n;
    public List<LeaderboardEntry> lb;
    public LeaderboardEntry us;
    public List<LeaderboardEntry> m;
    public List<LeaderboardTier> t;
    public LeaderboardDailyRewardsData dr;

    public static EventData Parse(IDictionary<string, object> data)
    {
        EventData result = new EventData();
        // These four keys must exist and hold boxed long values, because a direct unboxing cast
        // does not convert and throws on a boxed int.
        result.id = (long)data[ "id" ];
        result.ets = (long)data[ "ets" ];
        result.el = (long)data[ "el" ];
        result.n = (string)data[ "n" ];

        object listObj;

        if(data.TryGetValue("lb", out listObj))
        {
            //LeaderBoard
            List<object> leaderboardResultList = listObj as List<object>;
            // The capacity is preset to the source count, and one entry is added per item, so the
            // server's order is kept.
            result.lb = new List<LeaderboardEntry>( leaderboardResultList.Count );
            for(int i=0; i < leaderboardResultList.Count; ++i)
            {
                IDictionary<string,object> item = leaderboardResultList[ i ] as IDictionary<string,object>;
                var entry = LeaderboardEntry.Parse<LeaderboardEntry>( item );
                // Set after parsing, because LeaderboardEntry.Parse does not read an event id.
                entry.EventID = result.id;
                result.lb.Add( entry );
            }   
        }

        if(data.TryGetValue("t", out listObj))
        {
            //Tiers
            List<object> tierResultList = listObj as List<object>;
            result.t = new List<LeaderboardTier>(tierResultList.Count);
            for(int i=0; i < tierResultList.Count; ++i)
            {
                IDictionary<string,object> item = tierResultList[ i ] as IDictionary<string,object>;
                var monthlyTier = LeaderboardTier.Parse(item);
                result.t.Add(monthlyTier);
            }
        }

        if(data.TryGetValue("m", out listObj))
        {
            List<object> topLeaderboardResultList = listObj as List<object>; 
            result.m = new List<LeaderboardEntry>(topLeaderboardResultList.Count);
            for(int i=0; i < topLeaderboardResultList.Count; ++i)
            {
                IDictionary<string,object> item = topLeaderboardResultList[ i ] as IDictionary<string,object>;
                var entry = LeaderboardEntry.Parse<LeaderboardEntry>( item );
                entry.EventID = result.id;
                result.m.Add( entry);
            }
        }

        object tmpObj;
        // Unlike lb, t and m, the dr value is one dictionary rather than a list, and it is handed
        // whole to LeaderboardDailyRewardsData.Parse.
        if(data.TryGetValue("dr", out listObj))
        {
            IDictionary<string,object> dailyRewardData = listObj as IDictionary<string, object>;
            result.dr = LeaderboardDailyRewardsData.Parse(dailyRewardData);
        }

        if(data.TryGetValue("us", out tmpObj))
        {
            IDictionary<string,object> userEntryData = tmpObj as IDictionary<string, object>;
            // A null or non-dictionary us value leaves us null instead of parsing.
            if(userEntryData != null)
            {
                result.us = LeaderboardEntry.Parse<LeaderboardEntry>(userEntryData); 
                result.us.EventID = result.id;
            }
        }

        return result;
    }
}
