using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MelriLor.Core;
using UnityEngine;

namespace MelriLor.Analytics
{
    /// <summary>
    /// Sends the game's analytic events: each event is written to the log and handed to every tracking provider the app registers.
    /// </summary>
    public class Analytics : Singleton<Analytics>
    {
        private const float c_hourSeconds = 3600f;

        private readonly Queue<float> m_sendTimes = new Queue<float>();

        private readonly List<AnalyticsProvider> m_providers = new List<AnalyticsProvider>();

        public int EventCountPastHour
        {
            get
            {
                PruneSendTimes();
                return m_sendTimes.Count;
            }
        }

        public static AnalyticEvent Event(string name)
        {
            return new AnalyticEvent(name);
        }

        public static void Send(AnalyticEvent analyticEvent)
        {
            Instance.Record(analyticEvent);
        }

        // Registers a tracking provider, in place of one of the same type (a new boot registers its own)
        public void AddProvider(AnalyticsProvider provider)
        {
            m_providers.RemoveAll(p => p.GetType() == provider.GetType());
            m_providers.Add(provider);
        }

        private void Record(AnalyticEvent analyticEvent)
        {
            if (analyticEvent == null)
            {
                return;
            }

            m_sendTimes.Enqueue(Time.realtimeSinceStartup);
            PruneSendTimes();

            Log.Info("Analytics | {0}", Describe(analyticEvent));

            for (int i = 0; i < m_providers.Count; i++)
            {
                m_providers[i].Send(analyticEvent);
            }
        }

        private void PruneSendTimes()
        {
            float oldest = Time.realtimeSinceStartup - c_hourSeconds;
            while (m_sendTimes.Count > 0 && m_sendTimes.Peek() < oldest)
            {
                m_sendTimes.Dequeue();
            }
        }

        private static string Describe(AnalyticEvent analyticEvent)
        {
            var builder = new StringBuilder(analyticEvent.Name);
            string separator = " ";
            foreach (KeyValuePair<string, System.IConvertible> attribute in analyticEvent.Attributes)
            {
                string value = attribute.Value == null ? "null" : attribute.Value.ToString(CultureInfo.InvariantCulture);
                builder.Append(separator).Append(attribute.Key).Append('=').Append(value);
                separator = ", ";
            }
            return builder.ToString();
        }
    }
}
