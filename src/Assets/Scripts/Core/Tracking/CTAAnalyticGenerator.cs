/*
 * Builds and sends "CTA Event" analytics for impressions and conversions of call-to-action points,
 * tagging each with a category, a subcategory and per-name counts. Each name gets a CTAHistory
 * held in a static dictionary. Counts are read from it before the event is sent and incremented
 * after, so each event carries the totals from before itself. The wheel and courier helpers choose
 * the category from SuperChargerManager, AdvertisingManager, GameAreaManager and PresentManager;
 * the other helpers pass fixed values.
 */
using MelriLor.Analytics;
using System.Collections.Generic;
using UnityEngine;

public class CTAAnalyticGenerator
{
    /// <summary>
    /// One entry per impression name, created on first use and kept for the life of the static
    /// class.
    /// </summary>
    private static Dictionary<string, CTAHistory> history = new Dictionary<string, CTAHistory>();

    public enum CTACategory
    {
        IVI,
        IVI_FreeSpin,
        IVI_NewSpin,
        IVI_Respin,
        Gems_NewSpin,
        Gems_Respin,
        IAP,
        RateGame,
        EnableNotifications,
        FeatureConsumption,
        Subscription,
        MonthlyCard
    }

    public enum CountType
    {
        Impression,
        Conversion
    }

    public enum SubscriptionSubCategory
    {
        ROW,
        myGamez
    }

    /// <summary>
    /// Creates the entry on first request. The CTAHistory constructor loads that name's stored
    /// totals, so later lookups reuse the loaded counts.
    /// </summary>
    static CTAHistory GetHistory(string name)
    {
        if (!history.ContainsKey(name))
        {
            history[name] = new CTAHistory(name);
        }

        return history[name];
    }

    public static void GenerateCTAAnalyticEvent(string name, CountType type, CTACategory category, string subcategory)
    {
        GenerateCTAAnalyticEventInternal(name, type, category.ToString(), subcategory);
    }

    /// <summary>
    /// Example: a name with 5 stored impressions sends ImpressionsThisSession 0 and
    /// ov:ImpressionCount 5 on its first impression this session, then becomes 1 and 6.
    /// </summary>
    static void GenerateCTAAnalyticEventInternal(string name, CountType type, string category, string subcategory)
    {
        CTAHistory  eventHistory = GetHistory(name);

        AnalyticEvent appEvent = Analytics.Event("CTA Event");
        appEvent.Add("ImpressionName", name);
        appEvent.Add("CountType", type.ToString());
        appEvent.Add("CTA_Category", category);

        appEvent.Add("CTA_SubCategory", subcategory);

        appEvent.AddInt("ImpressionsThisSession", eventHistory.numImpressionsThisSession);
        // Real seconds since startup, sent as text.
        appEvent.Add("SecondsIntoSession", Time.realtimeSinceStartup.ToString());
        appEvent.AddInt("ov:ImpressionCount", eventHistory.totalImpressions);
        appEvent.AddInt("ov:ConversionCount", eventHistory.totalConversions);

        TrackingHelper.AddOveralls(appEvent, true);

        Analytics.Send(appEvent);
        TrackingHelper.LogEvent(appEvent);

        // Only impressions change the session count and last impression time; conversions change
        // only the stored conversion total.
        if (type == CountType.Impression)
        {
            eventHistory.IncrementViews();
        }
        else if (type == CountType.Conversion)
        {
            eventHistory.IncrementConversions();
        }

    }

    #region Wheel

    public static void SendWheelIVIEvent(CountType type)
    {
        SendWheelEvent("Wheel_to_IVI", type);
    }

    public static void SendWheelCompletionEvent(CountType type)
    {
        SendWheelEvent("Wheel_IVI_Completion", type);
    }

    /// <summary>
    /// Order of checks: a held free spin wins first, then the immediate-rewards advertising mode,
    /// then whether a bonus is running. The first match decides the category.
    /// </summary>
    private static void SendWheelEvent(string impressionName, CountType type)
    {
        AdvertisingManager am = ManagerCollection.Get<AdvertisingManager>();
        SuperChargerManager scm = ManagerCollection.Get<SuperChargerManager>();

        CTACategory category = CTACategory.IVI_NewSpin;
        string subCategory = "Gacha";
        
        if (scm.HasFreeSpin())
        {
            category = CTACategory.IVI_FreeSpin;
            subCategory = "myGamez_Free";
        }
        else if (am.Mode == AdvertisingManager.AdvertisingMode.ImmediateRewards)
        {
            // In immediate-rewards mode, if the IAP store area is unavailable, the method returns
            // and no event is sent.
            bool gemsAvailable = ManagerCollection.Get<GameAreaManager>().GetArea(GameAreas.IAPStore).IsAvailable;
            if (gemsAvailable)
            {
                // MultiplierBonus above 1 means a bonus is running, so the spin counts as a
                // respin.
                if (scm.MultiplierBonus > 1)
                {
                    category = CTACategory.Gems_Respin;
                    if (type == CountType.Conversion)
                    {
                        // In the gems branch every conversion gets the completion subcategory; the
                        // IVI branch below gets it only for "Wheel_IVI_Completion".
                        subCategory = GetWheelCompletionSubCategory();
                    }
                }
                else
                {
                    category = CTACategory.Gems_NewSpin;
                }
            }
            else
            {
                return;
            }
        }
        else if (scm.MultiplierBonus > 1)
        {
            category = CTACategory.IVI_Respin;
            if (type == CountType.Conversion && impressionName == "Wheel_IVI_Completion")
            {
                subCategory = GetWheelCompletionSubCategory();
            }
        }
        else
        {
            category = CTACategory.IVI_NewSpin;
        }

        GenerateCTAAnalyticEvent(impressionName, type, category, subCategory);
    }

    /// <summary>
    /// Maps the popup's previous state to a label and appends the seconds the bonus has run.
    /// Example: IVIWheelSeconds 600 with 450.7 remaining truncates to 450, giving "Respin_150" for
    /// a respin state. States not listed keep the default label.
    /// </summary>
    static string GetWheelCompletionSubCategory()
    {
        SuperChargerManager scm = ManagerCollection.Get<SuperChargerManager>();

        string subCategory = "None (shouldn't be possible)";
        switch (scm.PreviousState)
        {
            case SuperChargerPopup.State.SpinAvailable:
                subCategory = "Free";
                break;

            case SuperChargerPopup.State.WatchToSpin:
            case SuperChargerPopup.State.PayToSpin:
                subCategory = "NewSpin";
                break;

            case SuperChargerPopup.State.WatchToRespin:
            case SuperChargerPopup.State.WatchToRespinCTA:
            case SuperChargerPopup.State.PayToRespin:
                subCategory = "Respin";
                break;
        }
        int maxWheelTime = ManagerCollection.Get<MiscValuesManager>().TimerValues.IVIWheelSeconds;
        int secondsElapsed = maxWheelTime - (int)scm.MultiplierTimeRemaining;

        return string.Format("{0}_{1}", subCategory, secondsElapsed);
    }
    #endregion

    #region Courier

    public static void SendCourierEvent(CountType type)
    {
        SendCourierIVIEvent("Courier_To_Popup", type);
    }

    public static void SendIVIPopupEvent(CountType type)
    {
        SendCourierIVIEvent("Courier_Popup_To_IVI", type);
    }

    /// <summary>
    /// Outside immediate-rewards mode the event is always IVI with "Premium"; inside it, a free
    /// chest switches to the free-spin category.
    /// </summary>
    private static void SendCourierIVIEvent(string impressionName, CountType type)
    {
        AdvertisingManager am = ManagerCollection.Get<AdvertisingManager>();
        PresentManager pm = ManagerCollection.Get<PresentManager>();

        CTACategory category = CTACategory.IVI;
        string subCategory = "Premium";

        if (am.Mode == AdvertisingManager.AdvertisingMode.ImmediateRewards)
        {
            if (pm.ChestIsFree)
            {
                category = CTACategory.IVI_FreeSpin;
                subCategory = "myGamez_Free";
            }
            else
            {
                subCategory = "myGamez_Premium";
            }
        }

        GenerateCTAAnalyticEvent(impressionName, type, category, subCategory);
    }

    public static void SendIVICompletionEvent(CountType type)
    {

        GenerateCTAAnalyticEvent("Courier_IVI_Completion", type, CTACategory.IVI, "Premium");
    }
    #endregion

    #region Feature Unlocks
    public static void SendDailyLoginCollectEvent(CountType type)
    {
        GenerateCTAAnalyticEvent("DailyLogin_Popup_To_Collect", type, CTACategory.FeatureConsumption, "DailyLogin");
    }

    public static void SendMissionsCollectEvent(CountType type)
    {
        GenerateCTAAnalyticEvent("Missions_Popup_To_Collect", type, CTACategory.FeatureConsumption, "Missions");
    }

    #endregion

    /// <summary>
    /// With a product the name is origin and product joined by an underscore, so "Shop" and "Pack"
    /// give "Shop_Pack"; with a null product the origin alone is used.
    /// </summary>
    public static void SendLimitedTimeOfferEvent(string origin, string product, string subcategory, CountType type)
    {
        string impressionName = null;
        if (product != null)
        {
            impressionName = string.Format("{0}_{1}", origin, product);
        }
        else
        {
            impressionName = origin.ToString();
        }

        GenerateCTAAnalyticEvent(impressionName, type, CTACategory.IAP, subcategory);
    }

    public static void SendSubscriptionEvent(string impressionName, CountType type)
    {
        // The subscription subcategory is always ROW here.
        SubscriptionSubCategory subCategory = SubscriptionSubCategory.ROW;
        GenerateCTAAnalyticEvent(impressionName, type, CTACategory.Subscription, subCategory.ToString());
    }
}
