using System.Collections.Generic;
using System.IO;
using Prime31;
using UnityEngine;
using Xunit;

namespace Tests.Middleware
{
    public class MiddlewareTests
    {
        public MiddlewareTests() { Engine.Reset(); }

        // The events PaymentManager's listener turns into OnFailedPurchase / OnRequestPurchase.
        [Fact]
        public void APurchaseThroughTheBillingStandInEndsUnpaid()
        {
            var log = new List<string>();
            System.Action<string, int> failed = (m, code) => log.Add("failed " + code);
            System.Action<GooglePurchase> bought = p => log.Add("bought " + p.productId);
            System.Action<List<GooglePurchase>, List<GoogleSkuInfo>> inventory = (p, s) => log.Add("owned " + p.Count + " of " + s.Count);
            System.Action<string> notConsumed = m => log.Add("not consumed");
            GoogleIABManager.purchaseFailedEvent += failed;
            GoogleIABManager.purchaseSucceededEvent += bought;
            GoogleIABManager.queryInventorySucceededEvent += inventory;
            GoogleIABManager.consumePurchaseFailedEvent += notConsumed;
            try
            {
                GoogleIAB.init("key");
                GoogleIAB.purchaseProduct("coin_100");
                Assert.Empty(log);
                Engine.Frame();
                GoogleIAB.queryInventory(new[] { "coin_100" });
                GoogleIAB.consumeProduct("coin_100");
                Engine.Frame();
                Assert.Equal(new[] { "failed 3", "owned 0 of 1", "not consumed" }, log);
            }
            finally
            {
                GoogleIABManager.purchaseFailedEvent -= failed;
                GoogleIABManager.purchaseSucceededEvent -= bought;
                GoogleIABManager.queryInventorySucceededEvent -= inventory;
                GoogleIABManager.consumePurchaseFailedEvent -= notConsumed;
            }
        }

        [Fact]
        public void ACuePlaysForItsLengthInTheCueSheetAndAnUnknownCueEndsOnTheNextFrame()
        {
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "t.acb"), "long_cue 0.3\n");
            CriAtom.AddCueSheet("t", "t.acb", null);
            var known = new CriAtomExPlayer();
            var unknown = new CriAtomExPlayer();
            known.SetCue(null, "long_cue");
            unknown.SetCue(null, "missing");
            known.Start();
            unknown.Start();
            Assert.Equal(CriAtomExPlayer.Status.Playing, unknown.GetStatus());
            Engine.Frame();
            Assert.Equal(CriAtomExPlayer.Status.PlayEnd, unknown.GetStatus());
            Assert.Equal(CriAtomExPlayer.Status.Playing, known.GetStatus());
            known.Pause();
            Engine.Run(0.4f);
            Assert.Equal(CriAtomExPlayer.Status.Playing, known.GetStatus());
            known.Resume(CriAtomEx.ResumeMode.PausedPlayback);
            Assert.True(Engine.RunUntil(() => known.GetStatus() == CriAtomExPlayer.Status.PlayEnd, 1f));
            CriAtom.RemoveCueSheet("t");
            Assert.Null(CriAtom.GetAcb("t"));
        }
    }
}
