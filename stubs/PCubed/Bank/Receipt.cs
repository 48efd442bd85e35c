// Stand-in for the PCubed backend's bank records: a store receipt the game sent for validation (there is no billing here, so none is paid).
using System.Collections.Generic;

namespace MelriLor.PCubed.Bank
{
    public class Receipt
    {
        internal Receipt(string receiptType, Dictionary<string, object> data)
        {
            ReceiptType = receiptType ?? string.Empty;
            Data = data != null ? new Dictionary<string, object>(data) : new Dictionary<string, object>();
        }

        public string ReceiptType { get; }

        public Dictionary<string, object> Data { get; }
    }
}
