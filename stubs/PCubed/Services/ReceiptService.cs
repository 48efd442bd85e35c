// Stand-in for the PCubed client's ReceiptService: the backend's check of an app store receipt. It accepts a receipt
// only of a purchase that the store stand-in (MelriLor.Store) was paid for, and answers its period (a subscription runs
// StoreManager.SubscriptionPeriod from its purchase); every other receipt is refused. A receipt is closed once, after
// it was validated.
using System;
using System.Collections.Generic;
using MelriLor.PCubed.AppServer;
using MelriLor.PCubed.Bank;
using MelriLor.Store;

namespace MelriLor.PCubed.Services
{
    public class ReceiptService : OnlineService
    {
        private static readonly HashSet<string> s_validated = new HashSet<string>();

        public AsyncPCubedOperation<bool> ValidateReceipt(Dictionary<string, object> receiptData, string receiptType)
        {
            return SendAsUser("receipt/validate", (r, user) =>
            {
                PCubedBackend.AddReceipt(new Receipt(receiptType, receiptData));
                Transaction paid = StoreManager.FindPaid(TransactionId(receiptData));
                if (paid == null)
                {
                    r.Fail(Error.InvalidReceipt, "No payment was made for this receipt");
                    return false;
                }
                s_validated.Add(paid.TransactionId);
                DateTimeOffset start = new DateTimeOffset(paid.PurchasedAt);
                DateTimeOffset expiry = paid.Product.Subscription ? start + StoreManager.SubscriptionPeriod : start;
                r.ResponseData["receipt"] = new Dictionary<string, object>
                {
                    ["transaction_id"] = paid.TransactionId,
                    ["product_id"] = paid.ProductIdentifier,
                    ["start_timestamp"] = start.ToUnixTimeSeconds(),
                    ["expiry_timestamp"] = expiry.ToUnixTimeSeconds()
                };
                return true;
            });
        }

        public AsyncPCubedOperation<bool> CloseReceipt(Dictionary<string, object> receiptData)
        {
            return SendAsUser("receipt/close", (r, user) =>
            {
                if (!s_validated.Remove(TransactionId(receiptData) ?? string.Empty))
                {
                    r.Fail(Error.InvalidReceipt, "This receipt was never validated, or is closed");
                    return false;
                }
                return true;
            });
        }

        // The app store's receipt is sent as the "receipt" entry of the verification data
        private static string TransactionId(Dictionary<string, object> receiptData)
        {
            object receipt = null;
            receiptData?.TryGetValue("receipt", out receipt);
            object id = null;
            (receipt as IDictionary<string, object>)?.TryGetValue("TransactionID", out id);
            return id as string;
        }
    }
}
