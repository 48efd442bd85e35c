using System;
using System.Collections.Generic;
using System.Globalization;
using AppsFlyerSDK;

namespace MelriLor.Analytics
{
    /// <summary>
    /// Hands the analytic events that its event handler picks on to AppsFlyer, as the events the handler makes of them.
    /// </summary>
    public class AppsFlyerAnalyticsProvider : AnalyticsProvider
    {
        public AppsFlyerAppEventHandler EventHandler { get; set; }

        public override void ResumeSession()
        {
        }

        public override void PauseSession()
        {
        }

        public override void Send(AnalyticEvent analyticEvent)
        {
            bool shouldSend;
            AnalyticEvent appEvent = EventHandler.ProcessAppEvent(analyticEvent, out shouldSend);
            if (!shouldSend)
            {
                return;
            }

            var eventValues = new Dictionary<string, string>();
            foreach (KeyValuePair<string, IConvertible> attribute in appEvent.Attributes)
            {
                eventValues[attribute.Key] = attribute.Value == null ? string.Empty : attribute.Value.ToString(CultureInfo.InvariantCulture);
            }
            AppsFlyer.sendEvent(appEvent.Name, eventValues);
        }

        public override void MonetisationEvent(string type, float price, string currency_code, string formatted_price, int quantity, Dictionary<string, object> transactionData)
        {
        }
    }
}
