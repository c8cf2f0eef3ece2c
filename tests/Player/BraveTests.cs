/*
 * Seeds a Home-ready save with brave coins and an evolution item, then drives the client through a
 * script: open the brave system from the story, raise one component, and try a second. The output
 * is split on the brave scene's header, so dumps[1] is the dump before the raise and the last
 * piece is the one after it. The saved user is then checked for what the raise spent and set.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Player
{
    // The brave system, opened from the story's chapter page.
    public class BraveTests
    {
        [Fact]
        public void ARaiseSpendsTheRecipeShowsTheNewLevelAndARaiseTheCoinsDoNotCoverCannotBePressed()
        {
            // HomeReady gives a data folder whose user has reached Home; the finally block deletes
            // it whether the test passes or not.
            var data = Player.HomeReady();
            try
            {
                // Brave coins and sparks come from evolutions and accessories, outside this job.
                var server = Path.Combine(data, "server");
                // The state is edited and saved before Player.Play starts, so the run sees the
                // seeded coins and item.
                var state = global::GameServer.State.Load(server);
                state.Users[0].BraveCoin = 15;
                state.Users[0].EvolutionItems.Add(new global::GameServer.Item { Id = 999, MasterId = 20120, Quantity = 2 });
                state.Save(server);
                var output = Player.Play(data, Player.ToHome + "click Story\nwait 4\nclick openStrategyButton\nwait 3\ndump\nclick raiseButton#1\nwait 1\n"
                                               + "click submitButton\nwait 2\nclick closeButton\nwait 1\ndump\nclick raiseButton#2\nquit\n");
                var dumps = output.Split("[App/Scenes/BraveSystem/BraveSystemScene]");
                Assert.Contains("nameTxt \"Field Kitchen\"", dumps[1]);
                Assert.Contains("datailTxt \"Raises the attack of the front pair: Front attack +0%.\"", dumps[1]);
                // The drill is at level 1 with its effect; 5 coins remain, fewer than the kitchen's 10.
                var after = dumps.Last();
                Assert.Contains("levelTxt \"Lv 1<size=24> / 3</size>\"", after);
                Assert.Contains("datailTxt \"Raises the attack of the front pair: Front attack +5%.\"", after);
                // The search starts after closeButton in the last dump, so a quantity shown
                // earlier cannot match.
                Assert.Contains("quantity \"5\"", after.Substring(after.IndexOf("closeButton", StringComparison.Ordinal)));
                Assert.Contains("nothing to click: raiseButton#2", output);
                var user = global::GameServer.State.Load(server).Users[0];
                // 15 coins less the 10 spent leaves 5; component 101 is at level 1, 201 was never
                // raised, and one of the two items is left.
                Assert.Equal(5, user.BraveCoin);
                Assert.Equal(1, user.BraveComponents[101]);
                Assert.False(user.BraveComponents.ContainsKey(201));
                Assert.Equal(1, user.EvolutionItems.Single(i => i.MasterId == 20120).Quantity);
            }
            finally { Directory.Delete(data, true); }
        }
    }
}
