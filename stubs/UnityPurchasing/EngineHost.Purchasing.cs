// Host-only calls for the Unity IAP stand-in: which products the store is paid for.
using System.Collections.Generic;

namespace StandIn
{
    public static partial class EngineHost
    {
        internal static readonly HashSet<string> paidProducts = new HashSet<string>();
        internal static readonly Dictionary<string, string> purchaseReceipts = new Dictionary<string, string>();

        /// <summary>
        /// Every later purchase of this product is paid: ProcessPurchase gets it with a receipt.
        /// </summary>
        public static void MarkPaid(string productId)
        {
            paidProducts.Add(productId);
        }

        internal static void ResetPurchasing()
        {
            paidProducts.Clear();
            purchaseReceipts.Clear();
        }
    }
}
