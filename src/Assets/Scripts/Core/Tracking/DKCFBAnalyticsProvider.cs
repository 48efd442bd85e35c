/*
 * Forwards a few analytics events to the Facebook SDK. Each environment progress is logged once as
 * an environment unlock, guarded by a flag key with its own prefix. The NUF milestone equal to
 * c_finalNUFStep is logged as tutorial completion. Pausing, resuming and monetisation calls do
 * nothing here.
 */
using Facebook.Unity;
using MelriLor.Core.Storage;
using System;
using System.Collections.Generic;
using UnityEngine;

public class DKCFBAnalyticsProvider : MelriLor.Analytics.AnalyticsProvider
{
    static readonly string c_finalNUFStep = "BOSSROOM_MADETECH";


    public override void ResumeSession()
    {
    }

    public override void PauseSession()
    {
    }


    public override void Send(MelriLor.Analytics.AnalyticEvent appEvent)
    {
        switch (appEvent.Name)
        {
            case "Progress":
                {
                    IConvertible progressionType;
                    IConvertible progressAchieved;
                    int progress;

                    // Only care about environment progress events
                    if (appEvent.Attributes.TryGetValue("ProgressionType", out progressionType) && progressionType.ToString() == "Environments"
                        && appEvent.Attributes.TryGetValue("ProgressAchieved", out progressAchieved) && int.TryParse(progressAchieved.ToString(), out progress))
                    {
                        // This prefix differs from the one in DKCAppsFlyerProcessor, so each sink
                        // tracks its own once-only flags.
                        string key = string.Format("dkc:fb:ev:pr:{0}", progress);
                        if (!KeyValueStorage.GetValue(key, false).ToBoolean(null))
                        {
                            // The flag is stored and flushed before logging, so a repeat of the
                            // same progress is not logged again.
                            KeyValueStorage.SetValue(key, true);
                            KeyValueStorage.Flush();
                            FB.LogAppEvent(string.Format("environment_unlock_{0}", progress));
                        }
                    }
                    break;
                }
            case "funnel.nuf":
                {
                    // Finishing the bossroom should count as finishing the tutorial
                    IConvertible milestone;
                    // There is no once-only flag on this case, so every matching event logs
                    // tutorial completion again.
                    if (appEvent.Attributes.TryGetValue("AdditionalInformation", out milestone) && milestone.ToString() == c_finalNUFStep)
                    {
                        FB.LogAppEvent(AppEventName.CompletedTutorial);
                    }
                    break;
                }
        }

    }
    public override void MonetisationEvent(string type, float price, string currency_code, string formatted_price, int quantity, Dictionary<string, object> transactionData)
    {
    }
}
