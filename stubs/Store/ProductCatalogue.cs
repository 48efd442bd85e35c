// Stand-in for the app store client's product catalogue: the products listed in the shipped file Resources/Store/ProductCatalogue.json.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.Store
{
    public class ProductCatalogue
    {
        public const string ResourcePath = "Store/ProductCatalogue";

        private readonly List<StoreProduct> m_products = new List<StoreProduct>();
        private bool m_loaded;

        public event Action CatalogueUpdated;

        public IReadOnlyList<StoreProduct> Products => m_products;

        internal bool IsLoaded => m_loaded;

        public bool TryGetProduct(string identifier, out StoreProduct product)
        {
            product = identifier == null ? null : m_products.Find(p => p.Identifier == identifier);
            return product != null;
        }

        public bool ContainsProduct(string identifier)
        {
            return TryGetProduct(identifier, out StoreProduct product);
        }

        // Reads the file again; a product already listed keeps its object, so holders of it see the new data.
        internal void Load()
        {
            m_loaded = true;
            TextAsset asset = Resources.Load<TextAsset>(ResourcePath);
            if (asset == null)
            {
                Debug.LogError("ProductCatalogue: no catalogue file at Resources/" + ResourcePath);
                return;
            }
            CatalogueRecord record;
            try
            {
                record = JsonUtility.FromJson<CatalogueRecord>(asset.text);
            }
            catch (ArgumentException ex)
            {
                Debug.LogError("ProductCatalogue: could not read Resources/" + ResourcePath + ": " + ex.Message);
                return;
            }
            var products = new List<StoreProduct>();
            foreach (ProductRecord entry in record?.products ?? new List<ProductRecord>())
            {
                if (string.IsNullOrEmpty(entry.identifier) || products.Exists(p => p.Identifier == entry.identifier))
                {
                    Debug.LogError("ProductCatalogue: skipping a product with a missing or repeated identifier '" + entry.identifier + "'");
                    continue;
                }
                if (!TryGetProduct(entry.identifier, out StoreProduct product))
                {
                    product = ScriptableObject.CreateInstance<StoreProduct>();
                }
                if (product.Apply(entry, record.currencyCode))
                {
                    products.Add(product);
                }
            }
            m_products.Clear();
            m_products.AddRange(products);
        }

        internal void NotifyUpdated()
        {
            CatalogueUpdated?.Invoke();
        }
    }

    public class ProductCatalogueConfig
    {
        // Whether catalogue updates may take product changes from remote config; the shipped file is the only source here.
        public bool UpdateRemoteConfigs { get; set; }
    }

    [Serializable]
    internal class CatalogueRecord
    {
        public string currencyCode;
        public List<ProductRecord> products;
    }

    [Serializable]
    internal class ProductRecord
    {
        public string identifier;
        public string category;
        public string type;
        public List<PurchasingRecord> purchasings;
        public List<PropertyRecord> properties;
    }

    [Serializable]
    internal class PurchasingRecord
    {
        public string name;
        public string productIdentifier;
        public string price;
    }

    [Serializable]
    internal class PropertyRecord
    {
        public string key;
        public string value;
    }
}
