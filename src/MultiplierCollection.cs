using System;
using System.Collections.Generic;

namespace Clicker.Core
{
    /// <summary>
    /// The timed multipliers on one level (all gold, a location or a room), for value or for speed.
    /// </summary>
    public class MultiplierCollection
    {
        private List<CurrencyGeneratorMultiplier> m_timedMultipliers = new List<CurrencyGeneratorMultiplier>();
        private Action m_onChanged;

        internal MultiplierCollection(Action onChanged)
        {
            m_onChanged = onChanged;
        }

        public List<CurrencyGeneratorMultiplier> TimedMultipliers { get { return m_timedMultipliers; } }

        public CurrencyGeneratorMultiplier AddTimed(MultiplierTypes type, MultiplierAppState appState, double value, DateTime startTime, DateTime endTime)
        {
            return Add(new CurrencyGeneratorMultiplier(type, appState, value, DKCTime.ToTimestamp(startTime), DKCTime.ToTimestamp(endTime)));
        }

        public CurrencyGeneratorMultiplier AddTimed(MultiplierTypes type, MultiplierAppState appState, double value, DateTime startTime, double durationSeconds)
        {
            double start = DKCTime.ToTimestamp(startTime);
            return Add(new CurrencyGeneratorMultiplier(type, appState, value, start, start + durationSeconds));
        }

        public bool Remove(CurrencyGeneratorMultiplier multiplier)
        {
            if (multiplier == null || !m_timedMultipliers.Remove(multiplier))
            {
                return false;
            }
            Changed();
            return true;
        }

        /// <summary>The product of the multipliers the filter takes in, at the timestamp.</summary>
        public double GetMultiplier(double now, MultiplierTypes filter)
        {
            double result = 1.0;
            for (int i = 0; i < m_timedMultipliers.Count; i++)
            {
                CurrencyGeneratorMultiplier multiplier = m_timedMultipliers[i];
                if (multiplier.Matches(filter))
                {
                    result *= multiplier.GetValue(now);
                }
            }
            return result;
        }

        /// <summary>Removes the finished multipliers that come from one of the given sources.</summary>
        internal void ClearFinished(MultiplierTypes types, double now)
        {
            if (m_timedMultipliers.RemoveAll(m => m.IsDone(now) && (m.Type & types) != 0) > 0)
            {
                Changed();
            }
        }

        /// <summary>Adds the timestamps inside (from, to) at which one of the multipliers starts or stops.</summary>
        internal void AddChangeTimes(double from, double to, List<double> times)
        {
            for (int i = 0; i < m_timedMultipliers.Count; i++)
            {
                double start = m_timedMultipliers[i].StartTime;
                double end = m_timedMultipliers[i].EndTime;
                if (start > from && start < to)
                {
                    times.Add(start);
                }
                if (end > from && end < to)
                {
                    times.Add(end);
                }
            }
        }

        internal void Clear()
        {
            if (m_timedMultipliers.Count > 0)
            {
                m_timedMultipliers.Clear();
                Changed();
            }
        }

        // One that has already ended is kept too: restored at boot, it still counts for the away time it covered
        // (the manager clears the finished ones each frame).
        private CurrencyGeneratorMultiplier Add(CurrencyGeneratorMultiplier multiplier)
        {
            m_timedMultipliers.Add(multiplier);
            Changed();
            return multiplier;
        }

        private void Changed()
        {
            if (m_onChanged != null)
            {
                m_onChanged();
            }
        }
    }
}
