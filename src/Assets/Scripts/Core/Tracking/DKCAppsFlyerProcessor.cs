/*
 * Rewrites incoming analytics events for the base event handler. shouldSend starts false, and only
 * the four cases below can set it true and return a new event. Environment progress and NUF
 * milestones are sent once each, marked by a boolean key in key-value storage that is flushed at
 * once. LevelStart is sent only for PVP raids, and IVICompleted is sent every time. Any other
 * event comes back unchanged with shouldSend false.
 */
using MelriLor.Core.Storage;
using System;
using MelriLor.Analytics;

namespace MelriLor.Analytics
{
    public class DKCAppsFlyerProcessor : AppsFlyerAppEventHandler
    {
        public override AnalyticEvent ProcessAppEvent(AnalyticEvent appEvent, out bool shouldSend)
        {
            shouldSend = false;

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
                            // Example: progress 3 checks the flag key ending in 3 and sends
                            // "environment_unlock_3".
                            string key = string.Format("dkc:af:ev:pr:{0}", progress);
                            if (!KeyValueStorage.GetValue(key, false).ToBoolean(null))
                            {
                                shouldSend = true;
                                KeyValueStorage.SetValue(key, true);
                                // Flushing before the event is returned keeps the mark stored even
                                // if the app stops right after, so the event is not sent twice.
                                KeyValueStorage.Flush();
                                return new AnalyticEvent(string.Format("environment_unlock_{0}", progress));
                            }
                        }
                        break;
                    }

                // PVP Raid hook
                case "LevelStart":
                    {
                        IConvertible pvpAttr;
                        // The attribute's text must equal "true" exactly.
                        if (appEvent.Attributes.TryGetValue("PVPRaid", out pvpAttr) && pvpAttr.ToString() == "true")
                        {
                            shouldSend = true;
                            return new AnalyticEvent("pvp_raid_start");
                        }
                        break;
                    }

                // IVI completed
                case "IVICompleted":
                    {
                        shouldSend = true;
                        return new AnalyticEvent("IVICompleted");
                    }

                case "funnel.nuf":
                    {
                        // Fire all custom NUF event when we reach a milestone
                        IConvertible milestone;
                        if (appEvent.Attributes.TryGetValue("AdditionalInformation", out milestone))
                        {
                            string milestoneString = milestone.ToString();

                            // The milestone text is used both as the key suffix and as the name of
                            // the event sent.
                            string key = string.Format("dkc:af:ev:nuf:{0}", milestoneString);
                            if (!KeyValueStorage.GetValue(key, false).ToBoolean(null))
                            {
                                shouldSend = true;
                                KeyValueStorage.SetValue(key, true);
                                KeyValueStorage.Flush();
                                shouldSend = true;
                                return new AnalyticEvent(milestoneString);
                            }
                        }
                        break;
                    }
            }
            // Reached by unmatched events and by events whose once-only flag is already set.
            return appEvent;
        }
    }
}
