// The store scenes, as their scene files hold them: the store popup with its gem pack rows (the main offer, its sale
// version and a row per other pack, each with its normal and limited-time bonus looks and its price on the buy button),
// the limited-time offer section, the monthly card and investment plan panels, the subscription panel and the offerwall
// button; the thank-you popup's gem pack row.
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
            Rename(Get<SubscriptionPopulator>(store, "m_subscription"), "Subscription");

            // The offerwall button, enabled while the offerwall is there
            GameObject offerwall = Rename(Get<RectTransform>(store, "m_offerwall"), "Offerwall").gameObject;
            Engine.AddChild(offerwall, "OfferwallButton", typeof(DKCButton), typeof(OfferwallButtonStatePropagator));
        }

        public static void BuildThankYou(ThankYouPopup popup)
        {
            GemPackRow(Get<IAPGemStoreItemPopulator>(popup, "m_gemPackPopulator"));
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
            PriceText(Get<StoreItemText>(panel, "m_costText"), Get<DKCButton>(panel, "m_buyButton"), "CardPrice");
        }
    }
}
