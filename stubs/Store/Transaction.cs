// Stand-in for the app store client's transaction: a paid purchase of one product bundle, with the store's receipt.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace MelriLor.Store
{
    public class Transaction
    {
        internal Transaction(string transactionId, StoreProduct product, Purchasing purchasing, DateTime purchasedAt)
        {
            TransactionId = transactionId;
            PurchasedAt = purchasedAt;
            Product = product;
            ProductIdentifier = purchasing.ProductIdentifier;
            BundleName = purchasing.Name;
            var receipt = new Dictionary<string, object>
            {
                ["Store"] = "StandInStore",
                ["TransactionID"] = transactionId,
                ["ProductId"] = purchasing.ProductIdentifier,
                ["Identifier"] = product.Identifier,
                ["Bundle"] = purchasing.Name,
                ["Paid"] = true,
                ["PurchaseTime"] = new DateTimeOffset(purchasedAt).ToUnixTimeSeconds()
            };
            Receipt = JsonSerializer.Serialize(receipt);
        }

        public string TransactionId { get; }

        public StoreProduct Product { get; }

        public string ProductIdentifier { get; }

        public string BundleName { get; }

        public string Receipt { get; }

        internal DateTime PurchasedAt { get; set; }
    }
}
