/*
 * Starts the GameServer over a fresh temporary folder and drives it through ServerClient along the
 * path a client takes at boot: version and articles, registration, login with a session cookie,
 * tutorial progress, terms, profile, resource versions, check-in and home data. Each test owns its
 * folder, deleted in Dispose, and one test starts a second server on the same folder to show the
 * state persists there. Other tests fix the server's Clock to step through daily login bonuses,
 * move an account by transfer password, and show that a new login ends the old session and that a
 * body under a wrong key is refused.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using biscuit.Data.Crypt;
using LitJson;
using Xunit;
using Y3.Tutorial;

namespace Tests.GameServer
{
    public class BootChainTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder and no
        /// saved state is shared between tests.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "gameserver-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// 64 hex characters, the same length as every device uuid these tests use.
        /// </summary>
        const string Uuid = "0123456789abcdef0123456789abcdef0123456789abcdef0123456789abcdef";

        /// <summary>
        /// Every call builds a new server over the same folder, which is how the first test
        /// restarts one.
        /// </summary>
        global::GameServer.Server Start()
        {
            var server = new global::GameServer.Server(folder);
            server.Start();
            return server;
        }

        public void Dispose()
        {
            // The check covers a test that ended before anything created the folder.
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        [Fact]
        public void NewUserRegistersLogsInAgreesNamesItselfAndIsKeptForTheNextStart()
        {
            using (var server = Start())
            using (var client = new ServerClient(server))
            {
                // Before login: the client's built-in key both ways.
                var version = client.Ok("GET", "/requirement_version");
                Assert.Equal(global::GameServer.Server.GkContentType, client.LastContentType);
                Assert.False((bool)version["requirement_version"]["need_update"]);
                Assert.Equal("http://app.gameserver.example", (string)version["requirement_version"]["api_server"]);
                Assert.Contains(client.Ok("GET", "/articles")["articles"].Cast<JsonData>(), a => (string)a["label"] == "terms");

                var registered = client.Ok("POST", "/registrations", new { uuid = Uuid });
                // Registration issues a nine-character user code, and registering the same uuid
                // again is refused with 409.
                Assert.Equal(9, ((string)registered["code"]).Length);
                Assert.Equal(HttpStatusCode.Conflict, client.Call("POST", "/registrations", new { uuid = Uuid }).status);

                // Calls past login need the session's cookie.
                Assert.Equal(HttpStatusCode.Unauthorized, client.Call("GET", "/my/tutorial_progress").status);
                // The tests pass true where the uuid is not yet registered and false where it
                // already is.
                var session = client.Login(Uuid, false);
                Assert.StartsWith(global::GameServer.Server.SessionCookie + "=", client.Cookie);
                Assert.Equal((string)registered["code"], (string)session["code"]);

                // A new user is in the tutorial, at its start, and has agreed to no terms yet.
                var progress = client.Ok("GET", "/my/tutorial_progress");
                Assert.True((bool)progress["tutee"]);
                // Both sides are cast to int so the enum compares with the raw number in the JSON.
                Assert.Equal((int)TutorialState.None, (int)progress["progress"]);
                var terms = client.Ok("GET", "/my/regulation_version")["regulation_version"];
                Assert.True((int)terms["checked_version"] < (int)terms["current_version"]);
                client.Ok("PUT", "/my/tutorial_progress", new { progress = (int)TutorialState.RegulationAgree });
                client.Ok("PUT", "/my/regulation_version", new { current_version = (int)terms["current_version"] });
                // An empty nickname is refused with 422.
                Assert.Equal(HttpStatusCode.UnprocessableEntity, client.Call("PUT", "/my/profile", new { profile = new { nickname = "", comment = "" } }).status);
                Assert.Equal("Hana", (string)client.Ok("PUT", "/my/profile", new { profile = new { nickname = "Hana", comment = "hi" } })["profile"]["nickname"]);
                // This InputName progress is the value the second start reads back.
                client.Ok("PUT", "/my/tutorial_progress", new { progress = (int)TutorialState.InputName });

                // The resources of the game and of the tutorial's first scenario.
                var game = client.Ok("GET", "/resource_versions/game")["version"];
                Assert.NotEqual(string.Empty, (string)game["master_data"]["version"]);
                Assert.NotEqual(string.Empty, (string)client.Ok("GET", "/resource_versions/scenario/ss001_m001_a")["version"]["asset_bundle"]["url"]);

                // In the tutorial there is no login bonus; home shows the starter grants.
                Assert.Equal(0, client.Ok("POST", "/my/checkin")["login_bonuses"].Count);
                var cards = client.Ok("GET", "/my/cards")["cards"];
                // Four starter cards, three of them in the first deck, whose first card id must be
                // a key of the cards map.
                Assert.Equal(4, cards.Count);
                var decks = client.Ok("GET", "/my/decks")["decks"];
                Assert.Equal(3, decks[0]["cards"].Count);
                Assert.Contains(cards.Keys, id => id == decks[0]["cards"][0]["user_card_id"].ToString());
                Assert.Equal(10000, (int)client.Ok("GET", "/my/header")["header"]["money"]);
            }

            // A second start of the same folder knows the user: login without registering, progress kept.
            using (var server = Start())
            using (var client = new ServerClient(server))
            {
                client.Login(Uuid, false);
                Assert.Equal((int)TutorialState.InputName, (int)client.Ok("GET", "/my/tutorial_progress")["progress"]);
                var terms = client.Ok("GET", "/my/regulation_version")["regulation_version"];
                // The terms agreement saved before the restart makes the checked version equal to
                // the current one.
                Assert.Equal((int)terms["current_version"], (int)terms["checked_version"]);
            }
        }

        [Fact]
        public void UserPastTheTutorialGetsEachDaysLoginBonusOnceAndSeesItsHeaderAndBanners()
        {
            using (var server = Start())
            using (var client = new ServerClient(server))
            {
                // A fixed clock lets the test move ahead whole days without waiting.
                var day = new DateTimeOffset(2030, 5, 1, 12, 0, 0, TimeSpan.Zero);
                // The closure reads day on every call, so reassigning day later moves the server's
                // time as well.
                server.Clock = () => day;
                client.Login(Uuid, true);
                // The user is still in the tutorial at this point, and no banners are shown.
                Assert.Empty(client.Ok("GET", "/banners")["banners"]);
                client.Ok("PUT", "/my/tutorial_progress", new { progress = (int)TutorialState.StageFinished });
                Assert.False((bool)client.Ok("GET", "/my/tutorial_progress")["tutee"]);

                var bonuses = client.Ok("POST", "/my/checkin")["login_bonuses"];
                Assert.True(bonuses.Count >= 2);
                var first = bonuses[0]["items"];
                // aquired_status is 1 for the item just given and 0 for later days' items; a
                // second check-in on the same day gives nothing.
                Assert.Equal(1, (int)first[0]["aquired_status"]);
                Assert.Equal(0, (int)first[1]["aquired_status"]);
                Assert.Equal(0, client.Ok("POST", "/my/checkin")["login_bonuses"].Count);
                // The bonus goes to the present box, so the header reports a present.
                Assert.True((bool)client.Ok("GET", "/my/header")["header"]["has_present"]);

                day = day.AddDays(1);
                first = client.Ok("POST", "/my/checkin")["login_bonuses"][0]["items"];
                // The next day, day one's item turns to 2, day two's becomes 1 and day three's
                // stays 0.
                Assert.Equal(new[] { 2, 1, 0 }, first.Cast<JsonData>().Take(3).Select(i => (int)i["aquired_status"]));

                // The banners are those whose targets are open: the chapter 2 banner waits for the story.
                var kinds = client.Ok("GET", "/banners")["banners"].Cast<JsonData>().Select(b => (string)b["transition_screen_kind"]).ToList();
                Assert.Contains("gacha", kinds);
                Assert.DoesNotContain("story", kinds);
            }
        }

        [Fact]
        public void TransferMovesTheAccountToTheNewDeviceOnceWithItsPassword()
        {
            using (var server = Start())
            using (var client = new ServerClient(server))
            {
                // The transfer code is the user code that login returns.
                var code = (string)client.Login(Uuid, true)["code"];
                var password = (string)client.Ok("POST", "/my/inherited_password", new { })["inherited_password"];

                var device = new ServerClient(server);
                var newUuid = new string('c', 64);
                // A wrong password is refused with 403, and the account stays where it was.
                Assert.Equal(System.Net.HttpStatusCode.Forbidden, device.Call("POST", "/inherited_executions", new { code, inherited_password = "wrong", uuid = newUuid }).status);
                var moved = device.Ok("POST", "/inherited_executions", new { code, inherited_password = password, uuid = newUuid });
                Assert.Equal(newUuid, (string)moved["uuid"]);
                Assert.Equal(code, (string)device.Login(newUuid, false)["code"]);
                // The code and password work only once; a second transfer, even back to the old
                // uuid, is 403.
                Assert.Equal(System.Net.HttpStatusCode.Forbidden, device.Call("POST", "/inherited_executions", new { code, inherited_password = password, uuid = Uuid }).status);
                // The old device's uuid and session are gone.
                Assert.Equal(System.Net.HttpStatusCode.Unauthorized, client.Call("GET", "/my/header").status);
                // The client's key is replaced before this login attempt; the 404 shows the old
                // uuid is no longer known.
                client.Key = new GK();
                Assert.Equal(System.Net.HttpStatusCode.NotFound, client.Call("POST", "/sessions", new { uuid = Uuid }).status);
            }
        }

        [Fact]
        public void SessionsEndWithTheNextLoginAndBodiesUnderAnotherKeyAreRefused()
        {
            using (var server = Start())
            using (var client = new ServerClient(server))
            {
                client.Login(Uuid, true);
                var oldCookie = client.Cookie;
                // A raw string body is sent as given, and under the session key it is accepted.
                var (status, error) = client.Call("PUT", "/my/tutorial_progress", "{\"progress\":1}");
                Assert.Equal(HttpStatusCode.OK, status);

                var wrong = new GK();
                // A second GK given its own key produces a body the server refuses with 400, and
                // the error JSON repeats that status.
                wrong.SetKey("not the session key");
                var right = client.Key;
                client.Key = wrong;
                (status, error) = client.Call("PUT", "/my/tutorial_progress", new { progress = 2 });
                Assert.Equal(HttpStatusCode.BadRequest, status);
                Assert.Equal(400, (int)error["error"]["status"]);

                // The client logs in again after a 401 under its built-in key; the old cookie is dead then.
                client.Key = right;
                client.Login(Uuid, false);
                // Restoring the first session's cookie shows that it stopped working once the new
                // login created another session.
                client.Cookie = oldCookie;
                (status, error) = client.Call("GET", "/my/header");
                Assert.Equal(HttpStatusCode.Unauthorized, status);
                // Even the 401 reply carries an error code.
                Assert.False(string.IsNullOrEmpty((string)error["error"]["code"]));
            }
        }
    }
}
