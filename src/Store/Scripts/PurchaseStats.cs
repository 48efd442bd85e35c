/*
 * Keeps a record of store purchases and the average cost per purchase. Each entry is one product,
 * purchasing option and price, and every purchase of it adds a timestamp. Initialise caches the
 * StoreManager and subscribes to completed transactions, and Shutdown unsubscribes. Each
 * transaction adds a timestamp to matching entries or creates a new entry, then queues a profile
 * save and recomputes the average. SaveProfile writes each entry as JSON under PROFILE_KEY.
 * LoadProfile reads them back, merges purchases from the older dictionary key and refreshes the
 * average. That merge uses the cached StoreManager, so Initialise must run before LoadProfile.
 */
using System.Collections.Generic;
using MelriLor.Compatibility;
using MelriLor.Core.FileSystem;
using MelriLor.Core.Storage;
using MelriLor.DKCoreService;
using MelriLor.Store;
using UnityEngine;

public class PurchaseStats : IInitialised, IProfileDelegate
{
    /// <summary>
    /// PurchaseCount is worked out from the timestamp list rather than stored. JsonUtility writes
    /// only the public fields, so the count comes back from the saved timestamps.
    /// </summary>
    public class PurchaseInfo
    {
        public int PurchaseCount { get { return PurchasedTimeStamps.Count; } }
        public string Identifier;
        public string PurchasingName;
        public double PurchaseCost;
        public List<double> PurchasedTimeStamps;
    }

    public double AverageSpendings { get { return m_averageSpendings; } }
    public List<PurchaseInfo> Purchases { get { return m_purchaseStats; } }

    public const string PROFILE_KEY_OLD = "LifetimeStats.PurchaseStats";
    public const string PROFILE_KEY = "LifetimeStats.ps";

    private StoreManager m_storeManager;
    private double m_averageSpendings;
    private List<PurchaseInfo> m_purchaseStats = new List<PurchaseInfo>();

    #region IInitialise

    public void Initialise()
    {
        m_storeManager = MelriLor.Core.Singleton<StoreManager>.Instance;
        PurchaseManager.TransactionCompleted += OnPurchaseMade;
    }
    public void Shutdown()
    {
        PurchaseManager.TransactionCompleted -= OnPurchaseMade;
    }

    #endregion

    /// <summary>
    /// The result is a weighted average of price per purchase. Example: a 1.99 entry bought twice
    /// and a 4.99 entry bought once give (3.98 + 4.99) / 3 = 2.99.
    /// </summary>
    public void RefreshAverageSpendings()
    {
        double spendings = 0;
        if (m_purchaseStats.Count == 0)
        {
            m_averageSpendings = spendings;
            return;
        }

        int purchaseCount = 0;
        for (int i = 0; i < m_purchaseStats.Count; ++i)
        {
            var purchase = m_purchaseStats[i];
            spendings += purchase.PurchaseCost * purchase.PurchaseCount;
            purchaseCount += purchase.PurchaseCount;
        }
        // Max(1, …) prevents a divide by zero when entries exist but none have timestamps.
        m_averageSpendings = spendings / Mathf.Max(1, purchaseCount);
    }

    #region IProfileDelegate

    public string Id { get { return GetType().Name; } }

    public void SaveProfile()
    {
        var listValue = KeyValueStorage.GrabList(PROFILE_KEY);
        // The stored list is cleared before the current entries are written, so entries removed in
        // memory do not stay in storage.
        listValue.BulkClear();
        for (int i = 0; i < m_purchaseStats.Count; ++i)
        {
            listValue.BulkAdd(JsonUtility.ToJson(m_purchaseStats[i]));
        }
        listValue.FinishBulk();
    }
    public void LoadProfile()
    {
        // Clearing first means loading twice does not duplicate entries.
        m_purchaseStats.Clear();
        ListValue listValue;
        if (KeyValueStorage.TryGetKeyValue(PROFILE_KEY, out listValue))
        {
            for (int i = 0; i < listValue.Count; ++i)
            {
                m_purchaseStats.Add(JsonUtility.FromJson<PurchaseInfo>(listValue[i]));
            }
        }

        // OLD
        DictionaryValue legacyPurchaseStats;
        if (KeyValueStorage.TryGetKeyValue(PROFILE_KEY_OLD, out legacyPurchaseStats))
        {
            foreach (var kvPair in legacyPurchaseStats)
            {
                string productName = kvPair.Key;
                int purchaseCountDeprecated = kvPair.Value;

                // A legacy product name is matched against the catalogue by name. Only its default
                // purchasing option is used, both for matching and for pricing.
                for (int i = 0; i < m_storeManager.Catalogue.Products.Count; ++i)
                {
                    var product = m_storeManager.Catalogue.Products[i];
                    if (product.name == productName)
                    {
                        bool found = false;
                        for (int j = 0; j < m_purchaseStats.Count; ++j)
                        {
                            if (Compare(m_purchaseStats[j], product, product.DefaultPurchaseInformation))
                            {
                                // An existing matching entry gets one extra timestamp at the Unix
                                // epoch.
                                m_purchaseStats[j].PurchasedTimeStamps.Add(DKCTime.ToTimestamp(DKCTime.UnixEpoch));
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            // A new entry created here holds a single timestamp from the current
                            // UTC time, not the epoch.
                            var info = CreatePurchaseInfo(product, product.DefaultPurchaseInformation, true);
                            m_purchaseStats.Add(info);
                        }
                        // Only the first catalogue product with this name is used.
                        break;
                    }
                }
            }
        }
        // The average is recomputed because the list has been rebuilt.
        RefreshAverageSpendings();
    }
    public void PostLoadProfile() {}

    #endregion

    private void OnPurchaseMade(StoreProduct product, Purchasing purchasing)
    {
        bool dirtyProfile = false;

        // There is no break here, so every matching entry gets the new timestamp.
        for (int i = 0; i < m_purchaseStats.Count; ++i)
        {
            var info = m_purchaseStats[i];
            if (Compare(info, product, purchasing))
            {
                info.PurchasedTimeStamps.Add(DKCTime.UtcNowTimestamp);
                dirtyProfile = true;
            }
        }

        if (!dirtyProfile)
        {
            // A new entry already holds this purchase's timestamp, so its count starts at 1.
            var info = CreatePurchaseInfo(product, purchasing);
            m_purchaseStats.Add(info);
            dirtyProfile = true;
        }

        if (dirtyProfile)
        {
            Profile.Instance.QueueSave(this);
        }
        RefreshAverageSpendings();
    }

    private PurchaseInfo CreatePurchaseInfo(StoreProduct product, Purchasing purchasing, bool useDatabaseValues = false)
    {
        PurchaseInfo result = new PurchaseInfo()
        {
            Identifier = product.Identifier,
            PurchasingName = purchasing.Name,
            PurchasedTimeStamps = new List<double>() { DKCTime.UtcNowTimestamp },
            PurchaseCost = GetPrice(product, purchasing),
        };
        return result;
    }

    public static double GetPrice(StoreProduct product, Purchasing purchasing)
    {
        // A null purchasing falls back to the product default. If pricing is still missing, an
        // error is logged and the price is 0.
        purchasing = purchasing ?? product.DefaultPurchaseInformation;
        bool found = purchasing != null && purchasing.Pricing != null;
        if (found)
        {
            return purchasing.Pricing.GetPrice();
        }
        else
        {
            string name = purchasing != null ? purchasing.Name : "null";
            DKCLog.Error("Could not find IAPStoreDefinition for StoreProduct {0}.{1}", product.Identifier, name);
            return 0;
        }
    }

    private static bool Compare(PurchaseInfo info, StoreProduct product, Purchasing purchasing)
    {
        // An entry matches only when the identifier, purchasing name and price are all equal. The
        // price check is exact, so a price change starts a separate entry.
        double newPrice = GetPrice(product, purchasing);

        bool result = info.Identifier == product.Identifier
            && info.PurchasingName == purchasing.Name
            && newPrice == info.PurchaseCost;
        return result;
    }
}
