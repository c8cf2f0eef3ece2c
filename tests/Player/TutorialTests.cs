using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Player
{
    // The tutorial as a new user meets it, from a clean data folder.
    public class TutorialTests
    {
        const string ToBossLane = "drag PlayerPair(Clone)#1 pos_2_6\ndrag PlayerPair(Clone)#2 pos_2_6\ndrag PlayerPair(Clone)#3 pos_2_6\n";

        static string Repeat(string commands, int times) => string.Concat(Enumerable.Repeat(commands, times));

        [Fact]
        public void ANewUserPlaysTheOpeningScenarioAndWinsTheTutorialBattleToHome()
        {
            var data = Player.NewFolder();
            try
            {
                // The title, the terms, a name, the download; the opening scenario's four lines and its end.
                var output = Player.Play(data, "wait 2\nclick TapArea\nwait 4\nclick ok\nwait 3\ntype input Aki\nclick ok\nwait 2\nclick ok\n"
                                        + "wait 4\nclick ok\nwait 15\ndump\n" + string.Concat(Enumerable.Repeat("click Next\nwait 1.5\n", 7)) + "wait 8\ndump\n"
                                        // The first hint's two pages; the boss count's hint comes with the first enemy down.
                                        + "click nextButton\nwait 1\nclick closeButton\n" + Repeat("wait 5\nclick closeButton\n", 8)
                                        // A pair sent to the middle lane; the boss's hint; the pairs gathered in the boss's lane.
                                        + "drag PlayerPair(Clone)#1 pos_1_6\n" + Repeat("wait 4\nclick black\n", 8) + ToBossLane
                                        + Repeat("wait 4\nclick black\n", 5) + ToBossLane + Repeat("wait 5\nclick black\n", 12) + "dump\nquit\n");
                var scenario = output.Split("clicked Next")[0];
                Assert.Contains("[App/Scenes/Scenario/ScenarioViewScene]", scenario);
                Assert.Contains("uiText \"Spring in Kirameki. The last train has just left.\"", scenario);
                // The scenario's end is the tutorial's battle step, kept by the server; the battle made of the
                // tutorial's own data (its cards and stage) loads and opens with its first hint.
                var battle = output.Substring(output.LastIndexOf("clicked Next"));
                Assert.Contains("[BattleMainScene]", battle);
                Assert.Contains("description \"Your pairs walk up the lanes and fight the enemies they meet.\"", battle);
                // The boss beaten, the tutorial's result and terminator lead to Home and its first hint, the step the server keeps.
                var home = output.Substring(output.LastIndexOf("dragged PlayerPair(Clone)#3 to pos_2_6"));
                Assert.Contains("[App/Scenes/HomeScene]", home);
                Assert.Contains("description \"This is your home. From here you can go anywhere.\"", home);
                var user = global::GameServer.State.Load(Path.Combine(data, "server")).Users.Single();
                Assert.Equal((int)Y3.Tutorial.TutorialState.Home, user.TutorialProgress);
                Assert.True(user.Tutee);
            }
            finally { Directory.Delete(data, true); }
        }
    }
}
