// Stand-in for the PCubed client's LimitedTimeEventService: the running events and ranked results held by the in-process backend.
using System;
using System.Collections.Generic;
using MelriLor.PCubed.AppServer;

namespace MelriLor.PCubed.Services
{
    public class LimitedTimeEventService : OnlineService
    {
        public class RankedRewardResult
        {
            public long Rank;
            public long Score;
            public LimitedTimeEvent.RankedReward Reward;

            public static RankedRewardResult CreateFromDataTree(IDictionary<string, object> data, LimitedTimeEvent limitedTimeEvent)
            {
                var result = new RankedRewardResult();
                data.TryGetTypedValue("rank", out result.Rank);
                data.TryGetTypedValue("score", out result.Score);
                if (limitedTimeEvent != null)
                {
                    result.Reward = limitedTimeEvent.RewardForRank(result.Rank);
                }
                else if (data.TryGetTypedValue("reward", out IDictionary<string, object> reward) && reward.TryGetTypedValue("items", out List<object> items))
                {
                    result.Reward = new LimitedTimeEvent.RankedReward { MinRank = result.Rank, MaxRank = result.Rank };
                    foreach (object item in items)
                    {
                        var fields = item as IDictionary<string, object>;
                        var rewardItem = new LimitedTimeEvent.RewardItem();
                        fields.TryGetTypedValue("id", out rewardItem.ID);
                        fields.TryGetTypedValue("data", out rewardItem.Data);
                        result.Reward.Items.Add(rewardItem);
                    }
                }
                return result;
            }
        }

        public Dictionary<int, LimitedTimeEvent> CurrentEvents { get; } = new Dictionary<int, LimitedTimeEvent>();

        public bool PurgeAllExpiredEvents(int daysGrace)
        {
            if (Registry.GetService<TimeService>().ServerTimeReliability != TimeService.Reliability.TimeReliable)
            {
                return false;
            }
            long cutoff = PCubedBackend.Now - (long)TimeSpan.FromDays(daysGrace).TotalSeconds;
            var expired = new List<int>();
            foreach (KeyValuePair<int, LimitedTimeEvent> pair in CurrentEvents)
            {
                if (pair.Value.EndTimestamp <= cutoff)
                {
                    expired.Add(pair.Key);
                }
            }
            expired.ForEach(id => CurrentEvents.Remove(id));
            return true;
        }

        public AsyncPCubedOperation<bool> RefreshInboxEvents()
        {
            return SendAsUser("events/list", (r, user) =>
            {
                CurrentEvents.Clear();
                foreach (LimitedTimeEvent running in PCubedBackend.RunningEvents())
                {
                    CurrentEvents[running.ID] = running;
                }
                return true;
            });
        }

        public AsyncPCubedOperation<RankedRewardResult> GetRankedRewardData(LimitedTimeEvent limitedTimeEvent, Action<RankedRewardResult> callback)
        {
            return SendAsUser("events/ranked_reward", (r, user) =>
            {
                if (!PCubedBackend.TryGetRank(limitedTimeEvent.ID, user.PCubedID, out long rank, out long score))
                {
                    r.Fail(Error.UnknownError, "No ranked result for this user in event " + limitedTimeEvent.ID);
                    return null;
                }
                var data = new Dictionary<string, object> { { "rank", rank }, { "score", score } };
                return RankedRewardResult.CreateFromDataTree(data, limitedTimeEvent);
            }, op =>
            {
                if (op.IsSuccessful)
                {
                    callback?.Invoke(op.Data);
                }
            });
        }
    }
}
