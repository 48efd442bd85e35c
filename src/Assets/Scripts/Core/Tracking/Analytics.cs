using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MelriLor.Core;
using UnityEngine;

namespace MelriLor.Analytics
{
    /// <summary>
    /// Sends the game's analytic events. No analytics SDK is linked in this build: each event is written to the log.
    /// </summary>
    public class Analytics : Singleton<Analytics>
    {
        private const float c_hourSeconds = 3600f;

        private readonly Queue<float> m_sendTimes = new Queue<float>();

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

        private void Record(AnalyticEvent analyticEvent)
        {
            if (analyticEvent == null)
            {
                return;
            }

            m_sendTimes.Enqueue(Time.realtimeSinceStartup);
            PruneSendTimes();

            Log.Info("Analytics | {0}", Describe(analyticEvent));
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
