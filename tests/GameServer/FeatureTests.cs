/*
 * Drives the GameServer's features past the tutorial: story stages and quest results, gacha, card
 * enhancement and evolution, presents and missions, purchases and the shop, brave components,
 * friends and club activities. The constructor starts a server on its own temporary folder, logs a
 * fresh uuid in, moves its progress to StageFinished and gives it a profile. Dispose closes the
 * client and then the server before deleting the folder. Each test reads the header, the JSON
 * results and the status codes of repeated calls to show what every endpoint pays, charges and
 * refuses.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using LitJson;
using Xunit;
using Y3.Data;
using Y3.Tutorial;

namespace Tests.GameServer
{
    /// <summary>The later jobs' calls, each through a user past the tutorial.</summary>
    public class FeatureTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "gameserver-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// One server and one logged-in client per test, since xUnit creates a new instance for
        /// every test.
        /// </summary>
        readonly global::GameServer.Server server;
        readonly ServerClient client;

        public FeatureTests()
        {
            server = new global::GameServer.Server(folder);
            server.Start();
            client = new ServerClient(server);
            // Sixty-four b's make a uuid this new server has not seen before, so true is passed.
            client.Login(new string('b', 64), true);
            client.Ok("PUT", "/my/tutorial_progress", new { progress = (int)TutorialState.StageFinished });
            client.Ok("PUT", "/my/profile", new { profile = new { nickname = "Tester", comment = "" } });
        }

        public void Dispose()
        {
            // The folder is deleted only after both the client and the server are disposed.
            client.Dispose();
            server.Dispose();
            Directory.Delete(folder, true);
        }

        JsonData Header() => client.Ok("GET", "/my/header")["header"];

        (long id, JsonData update) Start(long stage, long deck, long supporter)
        {
            // Opens a stage transaction; 0 for the deck and the supporter means none, as the
            // scenario-only stage uses.
            var tx = client.Ok("POST", "/stages/" + stage + "/transactions", new { stage_id = stage, transaction = new { id = 0, using_deck_id = deck, supporting_deck_card_id = supporter } });
            long id = (long)tx["transaction"]["id"];
            // The PUT uses the id the POST returned. Its reply is the battle setup, holding the
            // wave timelines, the boss and the deck.
            return (id, client.Ok("PUT", "/stages/" + stage + "/transactions/" + id, new { quest_id = stage, transaction_id = id }));
        }

        [Fact]
        public void StoryStagesOpenInOrderAndAQuestTakesStaminaDealsTheBattleAndPaysItsScoresOnce()
        {
            var chapters = client.Ok("GET", "/my/chapters")["chapters"];
            // Only chapter 1 and its episode 1 are open to this user.
            Assert.Equal(new[] { "1" }, chapters.Keys.ToArray());
            Assert.Equal(new[] { "1" }, client.Ok("GET", "/my/chapters/1/episodes")["episodes"].Keys.ToArray());
            var stages = client.Ok("GET", "/my/chapters/1/episodes/1/stages")["stages"];
            Assert.False((bool)stages["1001"]["locked"]);
            Assert.True((bool)stages["1002"]["locked"]);
            // A locked stage refuses a new transaction with 403.
            Assert.Equal(HttpStatusCode.Forbidden, client.Call("POST", "/stages/1002/transactions", new { stage_id = 1002 }).status);

            // The scenario-only stage: no deck, no stamina; finishing it opens the next and gives its album book.
            var (scene, _) = Start(1001, 0, 0);
            // Scenario result: no waves destroyed and only the scenario score finished.
            var result = client.Ok("PUT", "/stages/1001/transactions/" + scene + "/result", new { quest_id = 1001, transaction_id = scene,
                battle_result = new { destroyed_wave_timeline_ids = new string[0], finished_score_scenario = true, finished_score_speed = false, finished_score_no_injury = false } });
            Assert.True((bool)result["stage"]["finish"]);
            Assert.Single(client.Ok("GET", "/my/adventure_books")["adventure_books"].Keys);
            Assert.False((bool)client.Ok("GET", "/my/chapters/1/episodes/1/stages")["stages"]["1002"]["locked"]);

            // A battle stage with the first deck and a supporter: the stamina goes, the battle comes from the seed.
            long deck = (long)client.Ok("GET", "/my/decks")["decks"][0]["id"];
            // The first supporter's leader card becomes the supporting card.
            var supporter = ServerClient.Values(client.Ok("GET", "/my/supporters")["supporters"]).First();
            int stamina = (int)Header()["stamina"];
            var (battle, update) = Start(1002, deck, (long)supporter["leader_card"]["id"]);
            // Stage 1002 costs 5 stamina, taken during Start.
            Assert.Equal(stamina - 5, (int)Header()["stamina"]);
            Assert.Equal(3, update["wave_timelines"].Count);
            Assert.Equal("golem", (string)update["boss"]["enemy_id"]);
            Assert.Equal(4, update["deck"]["cards"].Count);
            // Four cards: the deck's three, plus the supporter last with friend_type 3.
            Assert.Equal(3, (int)update["deck"]["cards"][3]["friend_type"]);
            // A transaction that has already been started cannot be started again: 409.
            Assert.Equal(HttpStatusCode.Conflict, client.Call("PUT", "/stages/1002/transactions/" + battle, new { quest_id = 1002 }).status);

            // Two waves and the boss are destroyed, and the scenario and speed scores are finished
            // but no-injury is not, so two score rewards come back.
            var win = new { quest_id = 1002, transaction_id = battle, battle_result = new { destroyed_wave_timeline_ids = new[] { "w1002a", "w1002c", "b1002" },
                finished_score_scenario = true, finished_score_speed = true, finished_score_no_injury = false, mvp_deck_card_id = 0, deck_cards = new object[0] } };
            var first = client.Ok("PUT", "/stages/1002/transactions/" + battle + "/result", win)["battle_result"];
            Assert.Equal(2, first["score_rewards"].Count);
            Assert.Equal(5, first["drop_rewards"].Count);
            Assert.True((int)first["deck"]["cards"][0]["exp"] > (int)first["deck"]["cards"][0]["before_exp"]);
            Assert.True((bool)first["supporters"][0]["requestable"]);
            // Posting the same result again is 409, so one battle pays only once.
            Assert.Equal(HttpStatusCode.Conflict, client.Call("PUT", "/stages/1002/transactions/" + battle + "/result", win).status);

            var (again, _) = Start(1002, deck, 0);
            var second = client.Ok("PUT", "/stages/1002/transactions/" + again + "/result", win)["battle_result"];
            // Scores already earned pay nothing the second time, and the stage's count of finished
            // scores stays at 2.
            Assert.Equal(0, second["score_rewards"].Count);
            Assert.Equal(2, (int)client.Ok("GET", "/my/chapters/1/episodes/1/stages")["stages"]["1002"]["score_finished_count"]);
        }

        [Fact]
        public void GachaTakesItsPriceGivesItsPrizesAndAOnceLineupOnlyOnce()
        {
            var gachas = client.Ok("GET", "/gachas")["gachas"];
            Assert.Equal(3, gachas.Count);
            int points = (int)Header()["friend_point"];
            var tx = client.Ok("POST", "/gachas/1/lineups/1/transactions", new { transaction = new { lot_count = 1 } })["transaction"];
            var results = client.Ok("PUT", "/gachas/1/lineups/1/transactions/" + (long)tx["id"], new { })["gacha_results"];
            Assert.Single(results["items"]);
            // One draw on lineup 1 of gacha 1 takes 100 friend points.
            Assert.Equal(points - 100, (int)Header()["friend_point"]);
            // A lineup is offered as consumable only while its price is held.
            Assert.Equal(points - 100 >= 100, (bool)client.Ok("GET", "/gachas")["gachas"][0]["lineups"][0]["consumable"]);

            tx = client.Ok("POST", "/gachas/3/lineups/7/transactions", new { transaction = new { lot_count = 1 } })["transaction"];
            var first = client.Ok("PUT", "/gachas/3/lineups/7/transactions/" + (long)tx["id"], new { })["gacha_results"];
            // The once-only lineup 7 of gacha 3 gives card 10041, new to this user; asking for it
            // a second time is 409.
            Assert.Equal(10041, (long)first["items"][0]["master_id"]);
            Assert.True((bool)first["items"][0]["is_new"]);
            Assert.Equal(HttpStatusCode.Conflict, client.Call("POST", "/gachas/3/lineups/7/transactions", new { transaction = new { lot_count = 1 } }).status);
            // Ten lots on lineup 2 of gacha 1 are refused with 422.
            Assert.Equal(HttpStatusCode.UnprocessableEntity, client.Call("POST", "/gachas/1/lineups/2/transactions", new { transaction = new { lot_count = 10 } }).status);
        }

        [Fact]
        public void EnhancementCooksExpForMoneyAndEvolutionWaitsForTheMaxLevel()
        {
            var cards = client.Ok("GET", "/my/cards")["cards"];
            var card = ServerClient.Values(cards).First(c => (long)c["master_id"] == 10011);
            long id = (long)card["id"];
            var item = client.Ok("GET", "/my/enhancement_items")["enhancement_items"].Cast<JsonData>().First(i => (long)i["master_id"] == 1);
            int money = (int)Header()["money"];
            // Three units of enhancement item 1 go into the card with master id 10011.
            var result = client.Ok("POST", "/my/cards/" + id + "/enhancement", new { card_id = id, enhancement_item = new { id = (long)item["id"], quantity = 3 } })["card_enhancement"];
            Assert.True((int)result["card"]["exp"] >= 300);
            // Trace: 3 * (80 + 20) = 300 money for three items, which also give at least 300 exp.
            Assert.Equal(money - 3 * (80 + 20), (int)Header()["money"]);
            Assert.Equal((int)item["quantity"] - 3, (int)client.Ok("GET", "/my/enhancement_items")["enhancement_items"].Cast<JsonData>().First(i => (long)i["master_id"] == 1)["quantity"]);
            // Evolution to level 2 is refused with 422 because the card is below its max level.
            Assert.Equal(HttpStatusCode.UnprocessableEntity, client.Call("PUT", "/my/cards/" + id + "/evolution", new { id, card = new { evolution_level = 2 } }).status);
        }

        [Fact]
        public void PresentsAreReceivedIntoTheInventoryAndMissionsClaimedOnceIntoIt()
        {
            // Checking in first puts the day's login bonuses into the present box.
            client.Ok("POST", "/my/checkin");
            var gifts = client.Ok("GET", "/my/gifts")["gifts"];
            Assert.True(gifts.Count >= 2);
            // bulk receives every waiting present at once, after which they appear only in the
            // received list.
            var received = client.Ok("POST", "/my/gifts/bulk")["gifts"];
            Assert.Equal(gifts.Count, received.Count);
            Assert.Equal(0, client.Ok("GET", "/my/gifts")["gifts"].Count);
            Assert.Equal(received.Count, client.Ok("GET", "/my/gifts/received")["gifts"].Count);

            var missions = client.Ok("GET", "/my/missions");
            Assert.False((bool)missions["beginner_complete"]);
            Assert.Equal(1, (int)missions["missions"]["4"]["progress"]);
            // Mission 1 cannot be claimed before stage 1001 is finished: 422.
            Assert.Equal(HttpStatusCode.UnprocessableEntity, client.Call("PUT", "/my/missions/1", new { }).status);
            var (scene, _) = Start(1001, 0, 0);
            // A result with only the scenario score finished is enough to complete mission 1.
            client.Ok("PUT", "/stages/1001/transactions/" + scene + "/result", new { battle_result = new { finished_score_scenario = true } });
            Assert.True((bool)Header()["has_complete_mission"]);
            int points = (int)Header()["billing_point"];
            var claim = client.Ok("PUT", "/my/missions/1", new { });
            Assert.Equal(2, claim["mission_rewards"].Count);
            // Mission 1 adds 20 billing points among its two rewards, and claiming it a second
            // time is 409.
            Assert.Equal(points + 20, (int)Header()["billing_point"]);
            Assert.Equal(HttpStatusCode.Conflict, client.Call("PUT", "/my/missions/1", new { }).status);
        }

        [Fact]
        public void PurchasesAreRefusedUnpaidWhilePointsBuyInTheShop()
        {
            // A store receipt is refused with 402 and error code A2306, and the paid points stay
            // at 0.
            var (status, error) = client.Call("POST", "/purchase/receipts", new { receipt = new { order_id = "x", product_id = "points_small", receipt = "signed" } });
            Assert.Equal((HttpStatusCode)402, status);
            Assert.Equal("A2306", (string)error["error"]["code"]);
            Assert.Equal(0, (int)client.Ok("GET", "/my/billing_point")["paid_point"]);

            int money = (int)Header()["money"];
            var product = client.Ok("GET", "/shops")["shops"][2]["products"]["5"];
            Assert.Equal(0, (int)product["purchased_quantity"]);
            // Product 5 of shop index 2 is bought with quantity 2; it costs more than 200 money,
            // and its purchased count becomes 2.
            var tx = client.Ok("POST", "/shops/items/products/5/transactions", new { transaction = new { quantity = 2 } })["transaction"];
            client.Ok("PUT", "/shops/items/products/5/transactions/" + (long)tx["id"], new { });
            Assert.True((int)Header()["money"] < money - 200);
            Assert.Equal(2, (int)client.Ok("GET", "/shops")["shops"][2]["products"]["5"]["purchased_quantity"]);
        }

        [Fact]
        public void ABraveRaiseTheCoinsDoNotCoverIsRefusedAndTakesNothing()
        {
            // Server state is changed directly: 5 brave coins and one evolution item 20120, to
            // show that a refused raise keeps both.
            var user = server.State.Users[0];
            user.BraveCoin = 5;
            user.EvolutionItems.Add(new global::GameServer.Item { Id = 999, MasterId = 20120, Quantity = 1 });
            // Raising component 101 from level 0 costs more than these coins cover, so the call is
            // 422 and the level stays at 0.
            Assert.Equal((HttpStatusCode)422, client.Call("PUT", "/my/brave_system/components/101", new { id = 101, component = new { current_level = 0 } }).status);
            Assert.Equal(0, (int)client.Ok("GET", "/my/brave_system/components")["components"][0]["level"]);
            Assert.Equal(5, user.BraveCoin);
            Assert.Equal(1, user.EvolutionItems.Single(i => i.MasterId == 20120).Quantity);
        }

        [Fact]
        public void SeedPlayersAnswerFriendRequestsAndClubRequestsPayAfterTheirTime()
        {
            Assert.Equal("Kaito", (string)client.Ok("GET", "/users/900000001")["user"]["nickname"]);
            var requests = client.Ok("GET", "/my/fellow_requests")["fellow_requests"];
            Assert.Equal(2, requests.Keys.Count);
            // Status 1 accepts the first incoming request.
            client.Ok("PUT", "/my/fellow_requests/" + requests.Keys.First(), new { fellow_request = new { status = 1 } });
            Assert.Equal(1, (int)client.Ok("POST", "/users/900000002/fellow_requests", new { })["fellow_request"]["status"]);
            // Requests to the seed users are answered at once, one with 1 and one with 2. Only the
            // status 1 answer adds a fellowship, making two with the accepted incoming one.
            Assert.Equal(2, (int)client.Ok("POST", "/users/900000003/fellow_requests", new { })["fellow_request"]["status"]);
            Assert.Equal(2, client.Ok("GET", "/my/fellowships")["fellowships"].Count);

            var now = DateTimeOffset.Now;
            // With the clock frozen, the activity's time passes only when now is moved.
            server.Clock = () => now;
            var cards = client.Ok("GET", "/my/cards")["cards"].Keys.Select(long.Parse).ToList();
            var slot = ServerClient.Values(client.Ok("GET", "/my/club/activity_slots")["activity_slots"]).First();
            var challenge = client.Ok("POST", "/my/club/activity_challenges", new { challenge = new { activity_request_id = "r1",
                activity_slot = new { id = (long)slot["id"], primary_user_card_id = cards[0], secondary_user_card_id = cards[1] } } })["challenge"];
            // A challenged request leaves the list of open activity requests.
            Assert.DoesNotContain(ServerClient.Values(client.Ok("GET", "/my/club/activity_requests")["activity_requests"]), r => (string)r["id"] == "r1");
            // The busy slot takes no second challenge.
            Assert.Equal(HttpStatusCode.Conflict, client.Call("POST", "/my/club/activity_challenges", new { challenge = new { activity_request_id = "r2",
                activity_slot = new { id = (long)slot["id"], primary_user_card_id = cards[2], secondary_user_card_id = cards[3] } } }).status);
            // Asking for the result before the activity's time is up is 409.
            Assert.Equal(HttpStatusCode.Conflict, client.Call("POST", "/my/club/activity_challenges/" + (long)challenge["id"] + "/result", new { }).status);
            // Once 600 seconds have passed, the result pays 150 unit exp and no giftbox.
            now = now.AddSeconds(600);
            var result = client.Ok("POST", "/my/club/activity_challenges/" + (long)challenge["id"] + "/result", new { })["result"];
            Assert.False((bool)result["giftbox"]);
            Assert.Equal(150, (int)result["unit_exp"]);
        }
    }
}
