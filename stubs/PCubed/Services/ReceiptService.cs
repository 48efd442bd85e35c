// Stand-in for the PCubed client's ReceiptService: refuses every receipt, as there is no billing here to have paid for one.
using System.Collections.Generic;
using MelriLor.PCubed.AppServer;
using MelriLor.PCubed.Bank;

namespace MelriLor.PCubed.Services
{
    public class ReceiptService : OnlineService
    {
        public AsyncPCubedOperation<bool> ValidateReceipt(Dictionary<string, object> receiptData, string receiptType)
        {
            return SendAsUser("receipt/validate", (r, user) =>
            {
                PCubedBackend.AddReceipt(new Receipt(receiptType, receiptData));
                r.Fail(Error.InvalidReceipt, "No payment was made for this receipt");
                return false;
            });
        }

        public AsyncPCubedOperation<bool> CloseReceipt(Dictionary<string, object> receiptData)
        {
            return SendAsUser("receipt/close", (r, user) =>
            {
                r.Fail(Error.InvalidReceipt, "This receipt was never validated");
                return false;
            });
        }
    }
}
