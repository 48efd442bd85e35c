namespace Clicker.Core
{
    /// <summary>
    /// A multiplier on gold output or speed from one source (spell, wheel, present...), in force between two timestamps.
    /// </summary>
    public class CurrencyGeneratorMultiplier
    {
        private MultiplierTypes m_type;
        private MultiplierAppState m_appState;
        private double m_value;
        private double m_startTime;
        private double m_endTime;

        internal CurrencyGeneratorMultiplier(MultiplierTypes type, MultiplierAppState appState, double value, double startTime, double endTime)
        {
            m_type = type;
            m_appState = appState;
            m_value = value;
            m_startTime = startTime;
            m_endTime = endTime;
        }

        public MultiplierTypes Type { get { return m_type; } }

        public double StartTime { get { return m_startTime; } }

        public double EndTime { get { return m_endTime; } }

        /// <summary>The multiplier at the timestamp: its value while in force, else 1.</summary>
        public double GetValue(double time)
        {
            return time >= m_startTime && time < m_endTime ? m_value : 1.0;
        }

        public bool IsDone()
        {
            return IsDone(DKCTime.UtcNowTimestamp);
        }

        public bool IsDone(double now)
        {
            return now >= m_endTime;
        }

        /// <summary>
        /// Whether the filter takes this multiplier in: its source is one of the filter's, and its app state
        /// fits the filter's online (app focused) or offline (away) part, if the filter has one.
        /// </summary>
        internal bool Matches(MultiplierTypes filter)
        {
            MultiplierTypes appStates = MultiplierTypes.OnlyOnline | MultiplierTypes.OnlyOffline;
            if ((m_type & filter & ~appStates) == 0)
            {
                return false;
            }

            bool online = (filter & MultiplierTypes.OnlyOnline) != 0;
            bool offline = (filter & MultiplierTypes.OnlyOffline) != 0;
            switch (m_appState)
            {
                case MultiplierAppState.OnlyFocused:
                    return online || !offline;
                case MultiplierAppState.OnlyUnfocused:
                    return offline || !online;
                default:
                    return true;
            }
        }
    }
}
