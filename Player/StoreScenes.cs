// The store scenes, as their scene files hold them: the store popup with its gem pack rows (the main offer, its sale
// version and a row per other pack, each with its normal and limited-time bonus looks and its price on the buy button),
// the limited-time offer section, the monthly card and investment plan panels, the subscription panel and the offerwall
// button; the thank-you popup's gem pack row; the limited-time offers' visuals (popup, HUD icon and store section
// prefabs, at the paths of the offer visual collection) and the HUD's offer icons.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Player.GameScene;

namespace Player
{
    public static class StoreScenes
    {
        // The gem packs that are not the main offer: five packs, one of them in the main offer slot
        private const int GemPackRows = 4;

        public static void BuildStore(StorePopup store)
        {
            Set(store, "m_scrollDurationSeconds", 0.5f);
            GameObject gems = Rename(Get<RectTransform>(store, "m_gemsSection"), "GemsSection").gameObject;
            GemPackRow(Rename(Get<IAPGemStoreItemPopulator>(store, "m_mainGemPackOffer"), "MainGemPack"));
            GemPackRow(Rename(Get<IAPGemStoreItemPopulator>(store, "m_mainGemPackOfferSale"), "MainGemPackSale"));
            var rows = new List<IAPGemStoreItemPopulator>();
            for (int i = 0; i < GemPackRows; i++)
            {
                rows.Add(GemPackRow(Engine.AddChild(gems, "GemPack" + i, typeof(IAPGemStoreItemPopulator)).GetComponent<IAPGemStoreItemPopulator>()));
            }
            Set(store, "m_gemPackPopulators", rows);

            // The offers' store sections come from the shipped visual collection
            Set(store, "m_ltoVisualsCollection", Resources.Load<OfferVisualCollection>(OfferVisualCollection.ResourcesDataFile));

            MonthlyCardPanel(Rename(Get<MonthlyCardPopulator>(store, "m_monthlyCard"), "MonthlyCard"), PurchaseManager.MONTHLY_CARD_NAME);
            MonthlyCardPanel(Rename(Get<MonthlyCardPopulator>(store, "m_monthlyInvestment"), "MonthlyInvestment"), "MonthlyInvestmentPlan");
            SubscriptionPopulator subscription = Rename(Get<SubscriptionPopulator>(store, "m_subscription"), "Subscription");
            Rename(Get<MelriLor.Localisation.LocaliseText>(subscription, "m_titleText"), "SubscriptionTitle");
            Rename(Get<Text>(subscription, "m_subtitleText"), "SubscriptionSubtitle");
            Rename(Get<Text>(subscription, "m_pricing"), "SubscriptionPrice");
            Rename(Get<Text>(subscription, "m_multiplierBonus"), "SubscriptionBonus");
            Rename(Get<MelriLor.Localisation.LocaliseText>(subscription, "m_disclaimerText"), "SubscriptionTerms");

            // The offerwall button, enabled while the offerwall is there
            GameObject offerwall = Rename(Get<RectTransform>(store, "m_offerwall"), "Offerwall").gameObject;
            Engine.AddChild(offerwall, "OfferwallButton", typeof(DKCButton), typeof(OfferwallButtonStatePropagator));
        }

        // The offers' visual prefabs, at the paths the offer visual collection names, each by the kind its id ends with
        public static void AddOfferVisuals()
        {
            OfferVisualCollection visuals = Resources.Load<OfferVisualCollection>(OfferVisualCollection.ResourcesDataFile);
            for (int i = 0; i < visuals.Count; i++)
            {
                string id = visuals[i].ID;
                ResourcesObject resource = Get<ResourcesObject>(visuals[i], "m_prefabResource");
                GameObject prefab = null;
                if (id.EndsWith("Popup"))
                {
                    prefab = Engine.CreatePrefab(id, typeof(LimitedTimeOfferPopupVisuals));
                    OfferRow(Rename(Get<IAPChestStoreItemPopulator>(prefab.GetComponent<LimitedTimeOfferPopupVisuals>(), "m_chestStoreItem"), "Offer"));
                }
                else if (id.EndsWith("Icon"))
                {
                    prefab = Engine.CreatePrefab(id, typeof(LimitedTimeOfferDisplayVisuals));
                    LimitedTimeOfferDisplayVisuals icon = prefab.GetComponent<LimitedTimeOfferDisplayVisuals>();
                    Rename(icon.m_timerParent, "OfferIconTimer");
                    icon.m_timerText.transform.SetParent(icon.m_timerParent.transform, false);
                    Rename(icon.m_timerText, "OfferIconTimeLeft");
                    Rename(icon.m_button, "OfferIconButton");
                }
                else if (id.EndsWith("StoreSection"))
                {
                    prefab = Engine.CreatePrefab(id, typeof(IAPChestStoreItemPopulator));
                    OfferRow(prefab.GetComponent<IAPChestStoreItemPopulator>());
                }
                if (prefab != null && resource.IsValid())
                {
                    Engine.AddResource(resource.ResourcePath, prefab);
                }
            }
        }

        // The HUD's offer icons, each with the time its offer has left, in the top bar's offers container
        public static void PlaceOfferIcons(GameObject container)
        {
            GameObject spawner = Engine.AddChild(container, "OfferIcons", typeof(LimitedTimeOfferDisplaySpawner));
            Set(spawner.GetComponent<LimitedTimeOfferDisplaySpawner>(), "m_iconCollection", Resources.Load<OfferVisualCollection>(OfferVisualCollection.ResourcesDataFile));
        }

        // An offer's row: its title, chest, time left, the gems and gold its chest holds, and its buy button with the price
        private static void OfferRow(IAPChestStoreItemPopulator row)
        {
            Rename(Get<MelriLor.Localisation.LocaliseText>(row, "m_titleText"), "OfferTitle");
            Rename(Get<MelriLor.Localisation.LocaliseText>(row, "m_chestText"), "OfferChest");
            Rename(Get<Text>(row, "m_timerText"), "OfferTimeLeft");
            Rename(Get<Text>(row, "m_premiumTextOnlyText"), "OfferGems");
            Rename(Get<Text>(row, "m_softTextOnlyText"), "OfferGold");
            Rename(Get<Text>(row, "m_keysTextOnlyText"), "OfferKeys");
            Rename(Get<Text>(row, "m_poisonTextOnlyText"), "OfferPoison");
            DKCButton buy = Engine.AddChild(row.gameObject, "BuyButton", typeof(DKCButton)).GetComponent<DKCButton>();
            PriceText(Get<StoreItemText>(row, "m_costText"), buy, "OfferPrice");
        }

        public static void BuildThankYou(ThankYouPopup popup)
        {
            GemPackRow(Get<IAPGemStoreItemPopulator>(popup, "m_gemPackPopulator"));
            Rename(Get<MelriLor.Localisation.LocaliseText>(popup, "m_firstTimeOfferText"), "ThankYouProduct");
        }

        // A gem pack row: its two looks (each starting hidden until populated) and its buy button showing the price
        private static IAPGemStoreItemPopulator GemPackRow(IAPGemStoreItemPopulator row)
        {
            GameObject go = row.gameObject;
            Set(row, "m_normalOffer", GemPackState(go, "Normal"));
            Set(row, "m_limitedTimeBonusOffer", GemPackState(go, "LimitedTimeBonus"));
            DKCButton buy = Engine.AddChild(go, "BuyButton", typeof(DKCButton)).GetComponent<DKCButton>();
            PriceText(Get<StoreItemText>(row, "m_costText"), buy, "PackPrice");
            return row;
        }

        private static IAPGemStoreItemPopulator.State GemPackState(GameObject row, string name)
        {
            GameObject container = Engine.AddChild(row, name);
            container.SetActive(false);
            return new IAPGemStoreItemPopulator.State
            {
                m_container = container,
                m_nameText = Label(container, "PackName"),
                m_currenyEarnedText = Label(container, "PackGems"),
                m_image = Engine.AddChild(container, "PackImage", typeof(Image)).GetComponent<Image>(),
                m_bonusCurrencyEarnedText = Label(container, "PackBonusGems"),
                m_bonusExpiryTimeText = Label(container, "PackBonusTimeLeft")
            };
        }

        // A price on a buy button: the button's label and the price text, with the old price shown on a sale
        internal static void PriceText(StoreItemText text, DKCButton button, string name)
        {
            Text price = Label(button.gameObject, name);
            Set(button, "m_labels", new List<Text> { price });
            Set(text, "m_purchaseButton", button);
            Set(text, "m_costText", new[] { price });
            Text oldPrice = Label(button.transform.parent.gameObject, name + "Old");
            oldPrice.text = "{0}";
            oldPrice.gameObject.SetActive(false);
            Set(text, "m_oldCostText", oldPrice);
        }

        private static void MonthlyCardPanel(MonthlyCardPopulator panel, string productIdentifier)
        {
            Set(panel, "m_expectedProductIdentifier", productIdentifier);
            Rename(Get<MelriLor.Localisation.LocaliseText>(panel, "m_titleText"), "CardTitle");
            Rename(Get<Text>(panel, "m_subtitleText"), "CardSubtitle");
            Rename(Get<Text>(panel, "m_nowText"), "CardGemsNow");
            Rename(Get<Text>(panel, "m_totalText"), "CardGemsInAMonth");
            Rename(Get<Text>(panel, "m_daysRemaining"), "CardDaysLeft");
            Rename(Get<Text>(panel, "m_nextPayoutTime"), "CardNextPayout");
            PriceText(Get<StoreItemText>(panel, "m_costText"), Get<DKCButton>(panel, "m_buyButton"), "CardPrice");
        }
    }
}
