/*
 * Builds snapshots of the player's lifetime stats, current premium and prestige balances, and
 * owned monsters and relics. CreateJSON emits a keyed JSON object with nested lists from
 * CreateMonsterData and CreateRelicData. CreateCSV emits a single row of eight numeric fields
 * whose meaning is fixed by position; this is the form SecurityScoreManager sends as public user
 * state.
 */
using System;
using System.Collections.Generic;
using Clicker.Core;
using MiniJSON;

public static class DKCUserStateHelper
{
    public static string CreateJSON()
    {
        // Hours come from TotalSeconds / 3600, so 5400 seconds reads as 1.5 before formatting;
        // purchase and prestige counts go in unformatted.
        return Json.Serialize(new Dictionary<string, object>
        {
            {
                "lt:Hours",
                (SingletonInstance<LifetimeStats>.Instance.TotalSeconds / 3600.0).CurrencyToString(0, true, false)
            },
            {
                "lt:Purchases",
                SingletonInstance<LifetimeStats>.Instance.LifetimePurchases
            },
            {
                "lt:PrestigeCurrency",
                SingletonInstance<LifetimeStats>.Instance.LifetimePrestigeCurrency.CurrencyToString(0, true, false)
            },
            {
                "lt:PremiumCurrency",
                SingletonInstance<LifetimeStats>.Instance.LifetimePremiumCurrency.CurrencyToString(0, true, false)
            },
            {
                "lt:PrestigeCount",
                SingletonInstance<LifetimeStats>.Instance.LifetimePrestiges
            },
            {
                "PrestigeCurrency",
                SingletonInstance<Profile>.Instance.GetWallet(Currency.PrestigeCurrency).Value.CurrencyToString(0, true, false)
            },
            {
                "PremiumCurrency",
                SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency).Value.CurrencyToString(0, true, false)
            },
            {
                "Monsters",
                CreateMonsterData()
            },
            {
                "Relics",
                CreateRelicData()
            }
    });
    }

    public static string CreateCSV()
    {
        string csv = String.Empty;

        // Fields in order: hours, purchases, prestiges, lifetime premium, premium gap, lifetime
        // prestige, prestige gap, seconds travelled backwards. "e2" with the invariant culture
        // turns 12.5 hours into 1.25e+001 and always uses a dot, so commas only ever separate
        // fields.
        csv += (SingletonInstance<LifetimeStats>.Instance.TotalSeconds/3600.0).ToString("e2", System.Globalization.CultureInfo.InvariantCulture) + ",";
        csv += SingletonInstance<LifetimeStats>.Instance.LifetimePurchases + ",";
        csv += SingletonInstance<LifetimeStats>.Instance.LifetimePrestiges + ",";

        // Premium Currency
        csv += SingletonInstance<LifetimeStats>.Instance.LifetimePremiumCurrency.ToString("e2", System.Globalization.CultureInfo.InvariantCulture) + ",";

        // Difference
        double difference = Math.Abs(SingletonInstance<LifetimeStats>.Instance.LifetimePremiumCurrency - SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency).Value);
        // Absolute gap between all premium currency ever gained and the current balance; 300
        // earned with 120 held gives 180.
        csv += difference.ToString("e2", System.Globalization.CultureInfo.InvariantCulture) + ",";

        // Prestige Currency
        csv += SingletonInstance<LifetimeStats>.Instance.LifetimePrestigeCurrency.ToString("e2", System.Globalization.CultureInfo.InvariantCulture) + ",";

        // Difference
        difference = Math.Abs(SingletonInstance<LifetimeStats>.Instance.LifetimePrestigeCurrency - SingletonInstance<Profile>.Instance.GetWallet(Currency.PrestigeCurrency).Value);
        csv += difference.ToString("e2", System.Globalization.CultureInfo.InvariantCulture) + ",";

        // The last field has no trailing comma, so the row holds exactly seven commas.
        csv += SingletonInstance<LifetimeStats>.Instance.TotalSecondsTravelledBackwards.ToString("e2", System.Globalization.CultureInfo.InvariantCulture);

        return csv;
    }

    static List<Dictionary<string, object>> CreateMonsterData()
    {
        // One Id and Lv entry per defender, in CharacterManager's order; with no defenders the
        // list is empty and serializes as an empty array.
        List<Dictionary<string, object>> monsterData = new List<Dictionary<string,object>>();
        var defenders = ManagerCollection.Get<CharacterManager>().Defenders;
        for (int i = 0; i < defenders.Count; ++i)
        {
            var mon = new Dictionary<string, object>();
            mon["Id"] = defenders[i].Definition.ID;
            mon["Lv"] = defenders[i].Level;
            monsterData.Add(mon);
        }
        return monsterData;
    }

    static List<Dictionary<string, object>> CreateRelicData()
    {
        // Same shape as the monster list, with one entry per artifact from ArtifactManager.
        List<Dictionary<string, object>> artifactData = new List<Dictionary<string,object>>();
        var artifacts = ManagerCollection.Get<ArtifactManager>().Artifacts;
        for (int i = 0; i < artifacts.Count; ++i)
        {
            var relic = new Dictionary<string, object>();
            relic["Id"] = artifacts[i].Definition.ID;
            relic["Lv"] = artifacts[i].Level;
            artifactData.Add(relic);
        }
        return artifactData;
    }
}
