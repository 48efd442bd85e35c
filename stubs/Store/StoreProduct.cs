// Stand-in for the app store client's product: identifier, category, type, bundles (purchasings) with their prices, and properties.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace MelriLor.Store
{
    public class StoreProduct : ScriptableObject
    {
        private const string DefaultPurchasingName = "default";
        private const string PurchaseCountKey = "MelriLor.Store.PurchaseCount.";

        private readonly List<Purchasing> m_purchasings = new List<Purchasing>();
        private readonly Dictionary<string, string> m_properties = new Dictionary<string, string>();
        private string m_identifier;
        private string m_category;
        private bool m_consumable;
        private bool m_subscription;

        public string Identifier => m_identifier;

        public string Category => m_category;

        public bool Consumable => m_consumable;

        public bool Subscription => m_subscription;

        public Dictionary<string, string> Properties => m_properties;

        public List<Purchasing> ProductPurchasing => m_purchasings;

        public Purchasing DefaultPurchaseInformation => GetPurchasingByName(DefaultPurchasingName) ?? (m_purchasings.Count > 0 ? m_purchasings[0] : null);

        public Purchasing PurchaseInformation => DefaultPurchaseInformation;

        public int PurchaseCount => PlayerPrefs.GetInt(PurchaseCountKey + m_identifier, 0);

        public Purchasing GetPurchasingByName(string name)
        {
            return m_purchasings.Find(p => p.Name == name);
        }

        public Purchasing GetPurchasingFromPurchaseProductIdentifier(string productIdentifier)
        {
            return m_purchasings.Find(p => p.ProductIdentifier == productIdentifier);
        }

        internal void CountPurchase()
        {
            PlayerPrefs.SetInt(PurchaseCountKey + m_identifier, PurchaseCount + 1);
            PlayerPrefs.Save();
        }

        internal bool Apply(ProductRecord record, string currencyCode)
        {
            bool consumable = record.type == "Consumable";
            bool subscription = record.type == "Subscription";
            if (!consumable && !subscription && record.type != "NonConsumable")
            {
                Debug.LogError("ProductCatalogue: product " + record.identifier + " has unknown type '" + record.type + "'");
                return false;
            }
            if (record.purchasings == null || record.purchasings.Count == 0)
            {
                Debug.LogError("ProductCatalogue: product " + record.identifier + " has no purchasing");
                return false;
            }
            name = record.identifier;
            m_identifier = record.identifier;
            m_category = record.category ?? string.Empty;
            m_consumable = consumable;
            m_subscription = subscription;
            m_purchasings.Clear();
            foreach (PurchasingRecord entry in record.purchasings)
            {
                Pricing pricing = string.IsNullOrEmpty(entry.price) ? null : new Pricing(entry.price, currencyCode);
                m_purchasings.Add(new Purchasing(entry.name, entry.productIdentifier, pricing));
            }
            m_properties.Clear();
            foreach (PropertyRecord entry in record.properties ?? new List<PropertyRecord>())
            {
                m_properties[entry.key] = entry.value;
            }
            return true;
        }
    }

    public class Purchasing
    {
        internal Purchasing(string name, string productIdentifier, Pricing pricing)
        {
            Name = name;
            ProductIdentifier = productIdentifier;
            Pricing = pricing;
        }

        public string Name { get; }

        public string ProductIdentifier { get; }

        public Pricing Pricing { get; }
    }

    public class Pricing
    {
        private readonly string m_localisedPrice;
        private readonly string m_currencyCode;
        private readonly double m_price;

        public Pricing(string localisedPrice, string currencyCode)
        {
            m_localisedPrice = localisedPrice;
            m_currencyCode = currencyCode ?? string.Empty;
            var digits = new StringBuilder();
            foreach (char c in localisedPrice)
            {
                if (char.IsDigit(c) || c == '.')
                {
                    digits.Append(c);
                }
            }
            double.TryParse(digits.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out m_price);
        }

        public double GetPrice()
        {
            return m_price;
        }

        public string GetLocalisedPrice()
        {
            return m_localisedPrice;
        }

        public string GetCurrencyCode()
        {
            return m_currencyCode;
        }
    }
}
