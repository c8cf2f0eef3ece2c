using Prime31;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Y3.Utils;

namespace Tests.Middleware
{
    public class PaymentTests
    {
        public PaymentTests() { Engine.Reset(); }

        [Fact]
        public void AnUnpaidPurchaseReachesPaymentManagerThroughTheListener()
        {
            int storeAnswers = 0;
            System.Action<string, int> count = (e, r) => storeAnswers++;
            GoogleIABManager.purchaseFailedEvent += count;
            try
            {
                // The sound the failure dialog opens with needs the players that the start scene makes.
                Y3.Sound.Conductor.Initialize();
                var payment = PaymentManager.Instance;
                payment.Init();
                payment.PurchaseProduct("coin_100", 100);
                var fail = ConvertUtil.ConvertToString(TextData.IDs.Shop_BuyFail);
                Assert.True(Engine.RunUntil(() => System.Array.Exists(Object.FindObjectsOfType<Text>(), t => t.text == fail), 5));

                // The failure freed the purchase button: the next purchase goes to the store again.
                payment.PurchaseProduct("coin_100", 100);
                Assert.True(Engine.RunUntil(() => storeAnswers == 2, 5));
            }
            finally
            {
                GoogleIABManager.purchaseFailedEvent -= count;
            }
        }
    }
}
