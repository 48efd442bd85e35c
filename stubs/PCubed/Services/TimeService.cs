// Stand-in for the PCubed client's TimeService: server time is this machine's clock (UTC), reliable once synchronised while connected.
using System;

namespace MelriLor.PCubed.Services
{
    public class TimeService : OnlineService
    {
        public enum Reliability
        {
            TimeUnreliable,
            TimeReliable,
            TimeUnreliableDisconnected
        }

        public Reliability ServerTimeReliability { get; private set; } = Reliability.TimeUnreliable;

        public DateTime ComputedCurrentServerTime => DateTime.UtcNow;

        public long ComputedCurrentServerTimeRaw => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public void Synchronise(bool force)
        {
            if (!Registry.IsConnected)
            {
                ServerTimeReliability = Reliability.TimeUnreliableDisconnected;
            }
            else if (force || ServerTimeReliability != Reliability.TimeReliable)
            {
                ServerTimeReliability = Reliability.TimeReliable;
            }
        }
    }
}
