// The chest scenes, as their scene files hold them: the chest summary popup with the ChestOpenSummary that lists what a
// chest gave, each text inside the group that shows or hides it; the chest info popup with a row per rarity and its
// buy buttons' price labels; the PvP hub raiding tab's key chest, bought with raid keys.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Player.GameScene;

namespace Player
{
    public static class ChestScenes
    {
        private const int SummarySortingOrder = 1000;

        private static readonly string[] s_currencies = { "Premium", "Soft", "Prestige", "RaidKey", "Poison" };

        public static void BuildSummary(ChestOpenScreen screen)
        {
            // The game sorts every popup but this one above the one below it: its scene's canvas is above them all
            screen.GetComponent<Canvas>().sortingOrder = SummarySortingOrder;
            ChestOpenSummary summary = Engine.AddChild(screen.gameObject, "ChestOpenSummary", typeof(ChestOpenSummary)).GetComponent<ChestOpenSummary>();
            Nest(summary, "m_dailyRewardParent", "m_summaryText", "m_tierText", "m_rankText");
            Nest(summary, "m_collectionParent", "m_collectionTitle", "m_collectionGridParent");
            Nest(summary, "m_currencyParent", "m_currencyTitle");
            Nest(summary, "m_monthlyCardRewardParent", "m_monthlyCardAmount", "m_monthlyCardDays");
            Nest(summary, "m_customerServiceParent", "m_csCollectionGridParent", "m_csCurrencyParent");
            foreach (string currency in s_currencies)
            {
                string container = currency.Substring(0, 1).ToLowerInvariant() + currency.Substring(1) + "CurrencyContainer";
                string text = container.Replace("Container", "Text");
                Nest(summary, "m_" + container, "m_" + text);
                Nest(summary, "m_currencyParent", "m_" + container);
                Nest(summary, "m_cs" + currency + "CurrencyContainer", "m_cs" + currency + "CurrencyText");
                Nest(summary, "m_csCurrencyParent", "m_cs" + currency + "CurrencyContainer");
            }
        }

        public static void BuildInfo(ChestInfoPopup popup)
        {
            Set(popup, "m_chestRaritys", Rarities(popup.gameObject));
            PriceLabel(Get<DKCButton>(popup, "m_gemBuyButton"), "GemCost");
            PriceLabel(Get<DKCButton>(popup, "m_keyBuyButton"), "KeyCost");
        }

        // The key chest on the raiding tab, with the rarity rows its populator finds among its children
        public static void BuildKeyChest(PVPHubRaidingTab tab)
        {
            Transform container = Get<Transform>(tab, "m_contentContainer");
            RaidChestPopulator chest = Engine.AddChild(container.gameObject, "KeyChest", typeof(RaidChestPopulator)).GetComponent<RaidChestPopulator>();
            Label(Get<DKCButton>(chest, "m_buyButton").gameObject, "KeyChestCost");
            Rename(Get<Text>(chest, "m_nameText"), "KeyChestName");
            Rename(Get<Text>(chest, "m_timerText"), "KeyChestTimer");
            Rarities(Get<GameObject>(chest, "m_chestAvailableContainer"));
        }

        // How many collectables of each rarity a chest gives, one row a rarity
        private static List<MonsterChestRarity> Rarities(GameObject parent)
        {
            var rows = new List<MonsterChestRarity>();
            foreach (Rarity rarity in new[] { Rarity.Common, Rarity.Rare, Rarity.Epic })
            {
                var row = Engine.AddChild(parent, rarity + "Rarity", typeof(MonsterChestRarity)).GetComponent<MonsterChestRarity>();
                Set(row, "m_rarity", rarity);
                Rename(Get<Text>(row, "m_countText"), rarity + "Count");
                rows.Add(row);
            }
            return rows;
        }

        // The label that shows a buy button's price
        private static void PriceLabel(DKCButton button, string name)
        {
            Set(button, "m_specifiedTexts", new List<Text> { Label(button.gameObject, name) });
        }

        // Moves the objects of these fields under the group's object
        private static void Nest(object target, string group, params string[] children)
        {
            Transform parent = ObjectOf(Get<Object>(target, group)).transform;
            foreach (string child in children)
            {
                ObjectOf(Get<Object>(target, child)).transform.SetParent(parent, false);
            }
        }

        private static GameObject ObjectOf(Object value)
        {
            return value as GameObject ?? ((Component)value).gameObject;
        }
    }
}
