// Stand-in for the PCubed client's LimitedTimeEvent: an event with its run time and the rewards of its rank ranges.
using System;
using System.Collections.Generic;

namespace MelriLor.PCubed.Services
{
    [Serializable]
    public class LimitedTimeEvent
    {
        public enum LTEType
        {
            UserEvent,
            GlobalEvent
        }

        [Serializable]
        public class RewardItem
        {
            public string ID;
            public string Data;
        }

        [Serializable]
        public class RankedReward
        {
            public long MinRank;
            public long MaxRank;
            public List<RewardItem> Items = new List<RewardItem>();
        }

        public int ID;
        public string Name;
        public LTEType Type;
        public long StartTimestamp;
        public long EndTimestamp;
        public List<RankedReward> RankedRewards = new List<RankedReward>();

        internal RankedReward RewardForRank(long rank)
        {
            return RankedRewards.Find(r => r.MinRank <= rank && rank <= r.MaxRank);
        }
    }
}
