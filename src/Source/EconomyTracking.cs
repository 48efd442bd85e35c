using MelriLor.Analytics;

/// <summary>
/// Sends analytics events for the premium economy: currency gained and spent, with where it came from.
/// </summary>
public static class EconomyTracking
{
    /// <summary>
    /// Where a currency change came from or went to.
    /// </summary>
    public enum Context
    {
        Debug,
        IAP,
        Inbox,
        Courier,
        Calendar_Reward,
        LeaderboardChest,
        Monthly_Card_Inbox_Message,
        Monster_Spells,
        Quick_Revive,
        Raid_Steal,
        AI_Defence,
        PvP_Attack,
        PvP_Defence,
        PvP_Event,
        PvP_Key_Chest,
        Prestige_Event,
        Relic_Purchase,
        Relic_Upgrade,
        Poison_Use,
        Gems_to_Bat_Conversion,
        Gems_to_Poison_Conversion,
        Gems_to_Wheel_Conversion
    }

    /// <summary>
    /// The store product of the purchase being claimed; sent with the currency an IAP gives.
    /// </summary>
    public static string LastIAPId { get; set; }

    public static void CurrencyGained(Currency currency, double amount, double balance, Context context, string lteID = null)
    {
        SendCurrencyEvent("Currency Gained", currency, amount, balance, context, lteID);
    }

    public static void CurrencySpent(Currency currency, double amount, double balance, Context context, string lteID = null)
    {
        SendCurrencyEvent("Currency Spent", currency, amount, balance, context, lteID);
    }

    public static void FinalLeaderboardRewardGained(Chest chest, int tier, Context context)
    {
        AnalyticEvent analyticEvent = Analytics.Event("Leaderboard Reward Gained");
        analyticEvent.AddString("Context", context.ToString());
        analyticEvent.AddInt("Tier", tier);
        if (chest != null && chest.Definition != null)
        {
            analyticEvent.AddString("ChestID", chest.Definition.ID);
        }
        Analytics.Send(analyticEvent);
    }

    private static void SendCurrencyEvent(string name, Currency currency, double amount, double balance, Context context, string lteID)
    {
        AnalyticEvent analyticEvent = Analytics.Event(name);
        analyticEvent.AddString("Currency", currency.ToString());
        analyticEvent.AddDouble("Amount", amount);
        analyticEvent.AddDouble("Balance", balance);
        analyticEvent.AddString("Context", context.ToString());
        if (context == Context.IAP && !string.IsNullOrEmpty(LastIAPId))
        {
            analyticEvent.AddString("IAPID", LastIAPId);
        }
        if (!string.IsNullOrEmpty(lteID))
        {
            analyticEvent.AddString("LTEID", lteID);
        }
        Analytics.Send(analyticEvent);
    }
}
