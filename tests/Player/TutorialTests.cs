using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Player
{
    // The tutorial as a new user meets it, from a clean data folder.
    public class TutorialTests
    {
        [Fact]
        public void ANewUserPlaysTheOpeningScenarioAndGoesOnToTheTutorialBattle()
        {
            var data = Player.NewFolder();
            try
            {
                // The title, the terms, a name, the download; the opening scenario's four lines and its end.
                var output = Player.Play(data, "wait 2\nclick TapArea\nwait 4\nclick ok\nwait 3\ntype input Aki\nclick ok\nwait 2\nclick ok\n"
                                        + "wait 4\nclick ok\nwait 15\ndump\n" + string.Concat(Enumerable.Repeat("click Next\nwait 1.5\n", 7)) + "wait 8\ndump\nquit\n");
                var scenario = output.Split("clicked Next")[0];
                Assert.Contains("[App/Scenes/Scenario/ScenarioViewScene]", scenario);
                Assert.Contains("uiText \"Spring in Kirameki. The last train has just left.\"", scenario);
                // The scenario's end is the tutorial's battle step, kept by the server; the battle made of the
                // tutorial's own data (its cards and stage) loads and opens with its first hint.
                var battle = output.Substring(output.LastIndexOf("clicked Next"));
                Assert.Contains("[BattleMainScene]", battle);
                Assert.Contains("description \"Your pairs walk up the lanes and fight the enemies they meet.\"", battle);
                var user = global::GameServer.State.Load(Path.Combine(data, "server")).Users.Single();
                Assert.Equal((int)Y3.Tutorial.TutorialState.Battle, user.TutorialProgress);
                Assert.True(user.Tutee);
            }
            finally { Directory.Delete(data, true); }
        }
    }
}
