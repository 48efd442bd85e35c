// Stand-in for the app store client: catalogue from a shipped file; every purchase answers unpaid (PurchaseFailed "PaymentDeclined").
// Only a test's own call may make purchases pay: StoreManager.TestPaymentsSucceed (default false); nothing in the game or the Player sets it.
// As an app store does, it keeps a paid purchase that the game has not finished (on the device: PlayerPrefs) and hands
// it to the game again when the catalogue is next updated, at the game's next start.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.Store
{
    public class StoreManager
    {
        public const string PaymentDeclined = "PaymentDeclined";
        public const string NoDeferredPurchase = "NoDeferredPurchase";
        private const string UnfinishedKey = "MelriLor.Store.Unfinished";

        // Every instance is a view of the one store: Singleton<StoreManager> and StoreManager.Instance may each make one.
        private static readonly ProductCatalogue s_catalogue = new ProductCatalogue();
        private static readonly List<Transaction> s_unfinished = new List<Transaction>();
        // The purchases this store was paid for, by transaction id: what the backend checks a receipt against
        private static readonly Dictionary<string, Transaction> s_paid = new Dictionary<string, Transaction>();
        private static StoreManager s_instance;
        private static bool s_restoring;
        private static bool s_purchasing;

        public static event Action StoreUpdated;
        public static event Action<Transaction> PurchaseSucceeded;
        public static event Action<string> PurchaseFailed;
        public static event Action<Transaction> PurchaseFinished;
        public static event Action RestorePurchasesFinished;
        public static event Action<string> RestorePurchasesFailed;

        public StoreManager()
        {
            if (s_instance == null)
            {
                s_instance = this;
            }
            if (!s_catalogue.IsLoaded)
            {
                s_catalogue.Load();
            }
        }

        public static StoreManager Instance => s_instance ?? new StoreManager();

        public static bool TestPaymentsSucceed { get; set; }

        public ProductCatalogue Catalogue => s_catalogue;

        public bool RestoringPurchases => s_restoring;

        public void UpdateCatalogue(bool force)
        {
            if (force || !s_catalogue.IsLoaded)
            {
                s_catalogue.Load();
            }
            s_catalogue.NotifyUpdated();
            StoreUpdated?.Invoke();
            foreach (Transaction transaction in LoadUnfinished())
            {
                PurchaseSucceeded?.Invoke(transaction);
            }
        }

        // The unfinished purchases kept on the device, each the same transaction while this store runs
        private static List<Transaction> LoadUnfinished()
        {
            var unfinished = new List<Transaction>();
            string saved = PlayerPrefs.GetString(UnfinishedKey, string.Empty);
            foreach (string entry in saved.Split('\n', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = entry.Split('\t');
                Transaction transaction = s_unfinished.Find(t => t.TransactionId == fields[0]);
                if (transaction == null && fields.Length == 4 && s_catalogue.TryGetProduct(fields[1], out StoreProduct product)
                    && product.GetPurchasingByName(fields[2]) is Purchasing purchasing && long.TryParse(fields[3], out long purchasedAt))
                {
                    transaction = new Transaction(fields[0], product, purchasing, DateTimeOffset.FromUnixTimeSeconds(purchasedAt).UtcDateTime);
                }
                if (transaction != null)
                {
                    unfinished.Add(transaction);
                }
            }
            s_unfinished.Clear();
            s_unfinished.AddRange(unfinished);
            return unfinished;
        }

        private static void SaveUnfinished()
        {
            var entries = new List<string>();
            foreach (Transaction t in s_unfinished)
            {
                entries.Add(string.Join("\t", t.TransactionId, t.Product.Identifier, t.BundleName, new DateTimeOffset(t.PurchasedAt).ToUnixTimeSeconds()));
            }
            PlayerPrefs.SetString(UnfinishedKey, string.Join("\n", entries));
            PlayerPrefs.Save();
        }

        public bool PurchaseProduct(StoreProduct product, Purchasing purchasing)
        {
            if (s_purchasing || product == null || purchasing == null || purchasing.Pricing == null
                || !product.ProductPurchasing.Contains(purchasing) || !s_catalogue.TryGetProduct(product.Identifier, out StoreProduct listed) || listed != product)
            {
                return false;
            }
            s_purchasing = true;
            try
            {
                Debug.Log("StoreManager: buying " + product.Identifier + " (" + purchasing.Name + ", " + purchasing.Pricing.GetLocalisedPrice() + ")");
                if (!TestPaymentsSucceed)
                {
                    Debug.Log("StoreManager: " + product.Identifier + " was not paid: " + PaymentDeclined);
                    PurchaseFailed?.Invoke(PaymentDeclined);
                    return true;
                }
                var transaction = new Transaction(Guid.NewGuid().ToString("N"), product, purchasing, DateTime.UtcNow);
                s_unfinished.Add(transaction);
                SaveUnfinished();
                s_paid[transaction.TransactionId] = transaction;
                product.CountPurchase();
                PurchaseSucceeded?.Invoke(transaction);
                return true;
            }
            finally
            {
                s_purchasing = false;
            }
        }

        /// <summary>A test's own call: the store's records of the paid purchases dated that much earlier, as if that time had gone by.</summary>
        public static void TestBackdatePurchases(TimeSpan age)
        {
            foreach (Transaction transaction in s_paid.Values)
            {
                transaction.PurchasedAt -= age;
            }
        }

        // A subscription bought here runs for a month from its purchase; the stand-in store does not renew it.
        public static readonly TimeSpan SubscriptionPeriod = TimeSpan.FromDays(30);

        // The paid purchase a receipt stands for, if this store was paid for it.
        internal static Transaction FindPaid(string transactionId)
        {
            return transactionId != null && s_paid.TryGetValue(transactionId, out Transaction transaction) ? transaction : null;
        }

        public void ContinueAppStorePurchase()
        {
            Debug.Log("StoreManager: no purchase started from the store is waiting");
            PurchaseFailed?.Invoke(NoDeferredPurchase);
        }

        public void FinishTransaction(Transaction transaction)
        {
            if (transaction != null && s_unfinished.Remove(transaction))
            {
                SaveUnfinished();
                PurchaseFinished?.Invoke(transaction);
            }
        }

        public void RestorePurchases()
        {
            if (s_restoring)
            {
                return;
            }
            s_restoring = true;
            Debug.Log("StoreManager: restoring purchases: the store holds none to restore");
            s_restoring = false;
            RestorePurchasesFinished?.Invoke();
        }
    }
}
