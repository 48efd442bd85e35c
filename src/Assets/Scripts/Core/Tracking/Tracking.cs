using System.Collections.Generic;
using MelriLor.Analytics;
using MelriLor.Store;
using UnityEngine;

/// <summary>
/// The game's tracking: funnel, button, progress and purchase events, sent through Analytics.
/// </summary>
public class Tracking
{
    public enum Button
    {
        AccessedScreenWithButton,
        PressesButton,
        ButtonActionSucceeds
    }

    public enum ProgressionType
    {
        Relics,
        Environments
    }

    // Set from the remote config per funnel (App sets "EnableFunnel.Boot"); funnels are on unless set to 0.
    private const string c_funnelEnabledKey = "EnableFunnel.";

    private readonly Dictionary<FunnelData.FunnelType, FunnelData> m_funnels = new Dictionary<FunnelData.FunnelType, FunnelData>();

    /// <summary>Sends a funnel step (a negative step: the one after the last sent), with its sub-step, details and version.</summary>
    public void SendFunnelEvent(FunnelData.FunnelType type, int step = -1, int subStep = 0, string additionalInformation = "", int funnelVersion = -1)
    {
        if (PlayerPrefs.GetInt(c_funnelEnabledKey + type, 1) == 0)
        {
            return;
        }

        FunnelData funnel;
        if (!m_funnels.TryGetValue(type, out funnel))
        {
            funnel = new FunnelData(type);
            m_funnels[type] = funnel;
        }

        AnalyticEvent appEvent = Analytics.Event("funnel." + type.ToString().ToLowerInvariant());
        appEvent.AddInt("Step", funnel.ReachStep(step));
        appEvent.AddInt("SubStep", subStep);
        AddIfSet(appEvent, "AdditionalInformation", additionalInformation);
        if (funnelVersion >= 0)
        {
            appEvent.AddInt("FunnelVersion", funnelVersion);
        }
        appEvent.Send();
    }

    public void SendButtonActionEvent(FunnelData.FunnelType type, Button action)
    {
        Analytics.Event("ButtonAction")
            .AddString("Funnel", type.ToString())
            .AddString("Action", action.ToString())
            .Send();
    }

    public void SendPurchaseSuccessEvent(bool isFirstTimeOffer)
    {
        Analytics.Event("PurchaseSuccess").Add("FirstTimeOffer", isFirstTimeOffer).Send();
    }

    public static void TrackCourierChoice(SpellDefinition[] spellChoices, int choice)
    {
        AnalyticEvent appEvent = Analytics.Event("CourierChoice").AddInt("Choice", choice);
        SpellDefinition spell = spellChoices != null && choice >= 0 && choice < spellChoices.Length ? spellChoices[choice] : null;
        appEvent.AddString("Reward", spell != null ? spell.ID : "RewardContents");
        appEvent.Send();
    }

    public static void TrackProgress(ProgressionType type, string id, int level)
    {
        AnalyticEvent appEvent = Analytics.Event("Progress").AddString("ProgressionType", type.ToString());
        AddIfSet(appEvent, "ProgressID", id);
        appEvent.AddInt("ProgressAchieved", level);
        appEvent.Send();
    }

    public static void TrackPurchaseAnalytics(Transaction transaction, string impressionName, string category, string extraData)
    {
        if (transaction == null)
        {
            return;
        }

        StoreProduct product = transaction.Product;
        Purchasing purchasing = product != null ? product.GetPurchasingFromPurchaseProductIdentifier(transaction.ProductIdentifier) : null;

        AnalyticEvent appEvent = Analytics.Event("Purchase");
        AddIfSet(appEvent, "TransactionID", transaction.TransactionId);
        AddIfSet(appEvent, "BundleName", transaction.BundleName);
        AddPurchase(appEvent, product, transaction.ProductIdentifier, purchasing, "purchase", impressionName, category, extraData);
        appEvent.Send();
    }

    public static void TrackPurchaseAnalytics(StoreProduct product, string productIdentifier, string purchaseType, string receipt, string impressionName, string category, string extraData)
    {
        if (product == null)
        {
            return;
        }

        AnalyticEvent appEvent = Analytics.Event("Purchase");
        appEvent.Add("HasReceipt", !string.IsNullOrEmpty(receipt));
        AddPurchase(appEvent, product, productIdentifier, product.GetPurchasingFromPurchaseProductIdentifier(productIdentifier), purchaseType, impressionName, category, extraData);
        appEvent.Send();
    }

    public static void TrackSubscriptionCancellationpAnalytics()
    {
        Analytics.Event("SubscriptionCancelled").Send();
    }

    public static void TrackUserGroupAnalytics()
    {
        InvestorManager investorManager = ManagerCollection.Get<InvestorManager>();
        LifetimeStats lifetimeStats = SingletonInstance<LifetimeStats>.Instance;

        AnalyticEvent appEvent = Analytics.Event("UserGroup");
        appEvent.Add("Investor", investorManager != null && investorManager.IsInvestor);
        if (lifetimeStats != null)
        {
            appEvent.AddInt("LifetimePurchases", lifetimeStats.LifetimePurchases);
        }
        appEvent.Send();
    }

    public static void FirePvpRaidScoreUpdated()
    {
        Analytics.Event("PvpRaidScoreUpdated").Send();
    }

    private static void AddPurchase(AnalyticEvent appEvent, StoreProduct product, string productIdentifier, Purchasing purchasing,
                                    string purchaseType, string impressionName, string category, string extraData)
    {
        AddIfSet(appEvent, "Identifier", product != null ? product.Identifier : null);
        AddIfSet(appEvent, "ProductID", productIdentifier);
        AddIfSet(appEvent, "PurchaseType", purchaseType);
        if (purchasing != null && purchasing.Pricing != null)
        {
            appEvent.AddDouble("Price", purchasing.Pricing.GetPrice());
            AddIfSet(appEvent, "CurrencyCode", purchasing.Pricing.GetCurrencyCode());
        }
        AddIfSet(appEvent, "ImpressionName", impressionName);
        AddIfSet(appEvent, "Category", category);
        AddIfSet(appEvent, "ExtraData", extraData);
    }

    private static void AddIfSet(AnalyticEvent appEvent, string name, string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            appEvent.AddString(name, value);
        }
    }
}
