/*
 * Drives the game from Home into the friend gacha, the shop and gem buying, using Player.Play
 * scripts, then checks both the dumped screen text and the saved server state. Each test gets a
 * fresh data directory from Player.HomeReady. It may edit the first user with Change before
 * playing, takes that user with User before and after the script, and deletes the directory in
 * finally. A script is a string of newline-separated commands (click, wait, dump, type, quit)
 * appended to Player.ToHome.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Player
{
    // The gacha and the shops, from Home as a user reaches them.
    public class ShopTests
    {
        /// <summary>
        /// Reads the first user again from the saved server state on every call, so a value taken
        /// before Play stays a snapshot that the game's later saves don't touch.
        /// </summary>
        static global::GameServer.User User(string data) => global::GameServer.State.Load(Path.Combine(data, "server")).Users[0];

        /// <summary>
        /// Loads the saved state, hands its first user to the caller to edit and writes it back. It
        /// has to run before Play so that the game starts from the edited values.
        /// </summary>
        static void Change(string data, Action<global::GameServer.User> change)
        {
            var state = global::GameServer.State.Load(Path.Combine(data, "server"));
            change(state.Users[0]);
            state.Save(Path.Combine(data, "server"));
        }

        [Fact]
        public void AFriendDrawTakesItsPointsShowsItsPrizesTheAwakeningOfCardsHeldAndGoesBackToTheGacha()
        {
            // The data directory is deleted recursively in finally, so it is removed even when an
            // assertion fails.
            var data = Player.HomeReady();
            try
            {
                // 1000 friend points pay for exactly one draw of ten. The tab shows 1,000 before
                // the draw and 0 after it, and the saved total drops by 1000.
                Change(data, u => u.FriendPoint = 1000);
                var before = User(data);
                // Ten taps, one for each prize of the draw, each followed by a second of waiting.
                var taps = string.Concat(Enumerable.Repeat("click FullScreenTap(Clone)\nwait 1\n", 10));
                // The user holds both cards of the friend gacha: each drawn one is awakened, one Next a card (and ok to a reward).
                var next = "click Next\nwait 2\ndump\nclick ok\nwait 2\n";
                var output = Player.Play(data, Player.ToHome + "click Gacha\nwait 3\nclick FriendTab\nwait 1\ndump\nclick Draw 10\nwait 1\nclick ok\nwait 3\n" + taps
                                               + "dump\n" + next + next + "dump\nclick decideButton\nwait 3\ndump\nquit\n");
                // Splitting on the gacha scene header makes dumps[1] the friend tab's dump from
                // before the draw, and makes the last part the dump taken after decideButton.
                var dumps = output.Split("[App/Scenes/Gacha/GachaScene]");
                Assert.Contains("description \"Draw with friend points or a friend ticket.\"", dumps[1]);
                Assert.Contains("FriendPtTxt \"1,000\"", dumps[1]);
                // The show waits for a tap on its overlay.
                Assert.Contains("clicked FullScreenTap(Clone)", output);
                // results[1] is the first result dump, taken while a held card is being awakened.
                // results.Last() is the dump after the second Next and its ok.
                var results = output.Split("[App/Scenes/Gacha/GachaResult]");
                Assert.Contains("Edit_Home_CardAutoCombine_001(Clone)", results[1]);
                // Next ends the awakening: the result is left, and its button goes back.
                Assert.DoesNotContain("Edit_Home_CardAutoCombine_001(Clone)", results.Last());
                // Back on the friend tab, its points spent.
                Assert.Contains("FriendPtTxt \"0\"", dumps.Last());
                var after = User(data);
                Assert.Equal(before.FriendPoint - 1000, after.FriendPoint);
                // Ten prizes more: new cards or accessories, or copies of those held.
                static int Held(global::GameServer.User u) => u.Cards.Count + u.Cards.Sum(c => c.Potential) + u.Accessories.Count + u.Accessories.Sum(a => a.Quantity);
                Assert.Equal(Held(before) + 10, Held(after));
                // Rin Tanaka's first copy brings her potential gift: shown, and put into the present box.
                bool rin = after.Cards.Single(c => c.MasterId == 10031).Potential > 0;
                Assert.Equal(rin, output.Contains("nameLabel \"Leaf Brooch\""));
                Assert.Equal(rin, after.Gifts.Any(g => g.MasterId == 3 && g.ItemCategory == (int)Y3.Data.ItemCategory.Accessory && g.ReceivedAt == null));
            }
            finally { Directory.Delete(data, true); }
        }

        [Fact]
        public void AnItemBoughtInThePointShopFromTheFooterCostsItsPriceAndIsHeldAndTheShopKeepsItsTabsThroughGemsAndServices()
        {
            var data = Player.HomeReady();
            try
            {
                var before = User(data);
                var output = Player.Play(data, Player.ToHome + "click Shop\nwait 3\nclick Plain Noodles\nwait 1\nclick Buy 1\nwait 2\ndump\n"
                                               + "click GemsTab\nwait 3\ndump\nclick ServicesTab\nwait 3\ndump\nclick ItemsTab\nwait 2\ndump\nquit\n");
                Assert.Contains("label \"Bought Plain Noodles x1.\"", output);
                // N0 adds group separators, so a balance of 12,445 is expected to show as "12,345"
                // after the 100-coin price, in the culture the test runs under.
                Assert.Contains($"gameCoinPtTxt \"{before.Money - 100:N0}\"", output);
                // Each tab's scene opens under the shop, whose tabs stay; back on the items, the tab's scene is gone.
                var tabs = output.Split("clicked ");
                foreach (var (tab, scene) in new[] { ("GemsTab", "ShopIABItemScene"), ("ServicesTab", "ShopAccountingItemScene") })
                {
                    var dump = tabs.Single(d => d.StartsWith(tab));
                    Assert.Contains($"{tab} [toggle on]", dump);
                    Assert.Contains($"[App/Scenes/Shop/{scene}]", dump);
                }
                var items = tabs.Single(d => d.StartsWith("ItemsTab"));
                Assert.Contains("ItemsTab [toggle on]", items);
                Assert.Contains("txtName \"Plain Noodles\"", items);
                Assert.DoesNotContain("ShopAccountingItemScene", items);
                var after = User(data);
                Assert.Equal(before.Money - 100, after.Money);
                // The noodles count as the enhancement item with master id 1. Single needs the
                // user to hold exactly one entry for it both before and after the purchase.
                Assert.Equal(before.EnhancementItems.Single(i => i.MasterId == 1).Quantity + 1, after.EnhancementItems.Single(i => i.MasterId == 1).Quantity);
            }
            finally { Directory.Delete(data, true); }
        }

        [Fact]
        public void WithoutStaminaItemsTheHeaderOpensTheStaminaRecoveryForGems()
        {
            var data = Player.HomeReady();
            try
            {
                // With no stamina items held, the header's stamina button is expected to open the
                // shop's recovery for gems instead. Stamina starts at 10, counted from the current
                // time.
                Change(data, u => { u.StaminaItems.Clear(); u.Stamina = 10; u.StaminaAt = DateTimeOffset.Now.ToUnixTimeSeconds(); });
                var output = Player.Play(data, Player.ToHome + "click staminaButton\nwait 4\ndump\nclick btnRecoverStamina\nwait 2\ndump\nquit\n");
                Assert.Contains("[App/Scenes/Shop/ShopAccountingItemScene]", output);
                Assert.Contains("txtContent \"Use 50 gems to recover your stamina?\"", output);
                // Stamina goes from 10 to 62, with both labels showing 62. The gems go from the
                // 300 free ones the user starts with (as the next test shows) down by the 50 the
                // dialog names, to 250.
                Assert.Contains("txtNumberAfter \"62\"", output);
                Assert.Contains("txtNumberFinal \"62\"", output);
                var after = User(data);
                Assert.Equal(62, after.Stamina);
                Assert.Equal(250, after.FreeBillingPoint + after.PaidBillingPoint);
            }
            finally { Directory.Delete(data, true); }
        }

        [Fact]
        public void GemsAreBoughtOnlyPastTheBirthdateGateAndThePurchaseEndsUnpaid()
        {
            var data = Player.HomeReady();
            try
            {
                // The first birthdate typed lies after the present and is refused with a date
                // error. After ok, the second, earlier one registers, and 10 gems is clicked again
                // to start the purchase.
                var output = Player.Play(data, Player.ToHome + "click billingButton\nwait 3\nclick 10 gems\nwait 1\ntype inputUserAge 209901\nclick btnRegister\nwait 1\ndump\n"
                                               + "click ok\nwait 1\ntype inputUserAge 199001\nclick btnRegister\nwait 2\nclick 10 gems\nwait 2\ndump\nquit\n");
                Assert.Contains("txtNumber \"10 gems\"", output);
                Assert.Contains("label \"Please enter a valid date.\"", output);
                Assert.Contains("title \"Purchase failed\"", output);
                Assert.Contains("label \"The purchase failed.\"", output);
                // The birthdate is stored as typed. The failed purchase leaves both gem counts
                // where they started: no paid gems and 300 free.
                var after = User(data);
                Assert.Equal("199001", after.Birthdate);
                Assert.Equal(0, after.PaidBillingPoint);
                Assert.Equal(300, after.FreeBillingPoint);
            }
            finally { Directory.Delete(data, true); }
        }
    }
}
