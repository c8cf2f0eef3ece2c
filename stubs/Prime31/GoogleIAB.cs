// Stand-in for Prime31's Google Play in-app billing plug-in: GoogleIAB's calls, answered through
// GoogleIABManager's events on the next frame as the store's answers would come. It answers unpaid: a
// purchase ends in purchaseFailedEvent and the store holds no purchase. Only a test may set
// TestPurchasesSucceed, and then a purchase succeeds and stays owned until it is consumed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public class GooglePurchase
    {
        public string productId, orderId, originalJson, signature;
        public long purchaseTime;
        public int purchaseState;
    }

    public class GoogleSkuInfo
    {
        public string productId;
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        // The store's message and response code (3: billing unavailable).
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void BillingSupported() => billingSupportedEvent?.Invoke();
        internal static void QueryInventorySucceeded(List<GooglePurchase> p, List<GoogleSkuInfo> s) => queryInventorySucceededEvent?.Invoke(p, s);
        internal static void QueryInventoryFailed(string error) => queryInventoryFailedEvent?.Invoke(error);
        internal static void PurchaseSucceeded(GooglePurchase p) => purchaseSucceededEvent?.Invoke(p);
        internal static void PurchaseFailed(string error, int response) => purchaseFailedEvent?.Invoke(error, response);
        internal static void ConsumeSucceeded(GooglePurchase p) => consumePurchaseSucceededEvent?.Invoke(p);
        internal static void ConsumeFailed(string error) => consumePurchaseFailedEvent?.Invoke(error);
    }

    public static class GoogleIAB
    {
        const int BillingUnavailable = 3;
        static readonly List<GooglePurchase> owned = new List<GooglePurchase>();
        static bool setUp;

        // For tests only: makes purchases succeed.
        public static bool TestPurchasesSucceed { get; set; }

        public static void init(string publicKey)
        {
            setUp = true;
            Engine.Post(GoogleIABManager.BillingSupported);
        }

        // Answers with the owned (unconsumed) purchases of these products and the products' details.
        public static void queryInventory(string[] skus)
        {
            if (!setUp) { Engine.Post(() => GoogleIABManager.QueryInventoryFailed("Billing is not set up: call init first")); return; }
            var purchases = owned.Where(p => skus.Contains(p.productId)).ToList();
            var details = skus.Select(s => new GoogleSkuInfo { productId = s }).ToList();
            Engine.Post(() => GoogleIABManager.QueryInventorySucceeded(purchases, details));
        }

        public static void purchaseProduct(string sku)
        {
            if (!setUp || !TestPurchasesSucceed)
            {
                Engine.Post(() => GoogleIABManager.PurchaseFailed("Purchase of " + sku + " not paid: billing unavailable", BillingUnavailable));
                return;
            }
            var time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var p = new GooglePurchase { productId = sku, orderId = "TEST." + Guid.NewGuid().ToString("N"), purchaseTime = time };
            p.originalJson = "{\"orderId\":\"" + p.orderId + "\",\"productId\":\"" + sku + "\",\"purchaseTime\":" + time + ",\"purchaseState\":0}";
            owned.Add(p);
            Engine.Post(() => GoogleIABManager.PurchaseSucceeded(p));
        }

        public static void consumeProduct(string sku)
        {
            var p = owned.FirstOrDefault(o => o.productId == sku);
            if (p == null) { Engine.Post(() => GoogleIABManager.ConsumeFailed("Item not owned: " + sku)); return; }
            owned.Remove(p);
            Engine.Post(() => GoogleIABManager.ConsumeSucceeded(p));
        }
    }
}
