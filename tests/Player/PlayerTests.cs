using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Player
{
    public class PlayerTests
    {
        [Fact]
        public void TheBootChainTakesANewUserToTheTutorialAndALaterUserThroughTheLoginBonusHome()
        {
            var data = Player.NewFolder();
            try
            {
                // A new user: the title, a tap, the terms, a name, the download; then the tutorial's first scene (the opening scenario).
                var first = Player.Play(data, "wait 2\ndump\nclick TapArea\nwait 4\nclick ok\nwait 3\ntype input Aki\nclick ok\nwait 2\nclick ok\n"
                                       + "wait 4\nclick ok\nwait 20\ndump all\nquit\n");
                Assert.Contains("applicationVersion \"ver. 1.0.0\"", first);
                Assert.Contains("[App/Scenes/Scenario/ScenarioViewScene]", first);
                var state = global::GameServer.State.Load(Path.Combine(data, "server"));
                var user = Assert.Single(state.Users);
                Assert.Equal("Aki", user.Nickname);
                Assert.True(user.Tutee);

                // The same data folder again, the user now past the tutorial on the server: the user code
                // shows, the same user logs in, takes the day's two login bonus calendars and reaches Home.
                user.Tutee = false;
                user.TutorialProgress = (int)Y3.Tutorial.TutorialState.StageFinished;
                state.Save(Path.Combine(data, "server"));
                var second = Player.Play(data, "wait 2\ndump\nclick TapArea\nwait 4\ndump\nclick Next\nwait 2\ndump\nclick ok\nwait 2\nclick Next\nwait 2\nclick ok\nwait 6\ndump\nquit\n");
                Assert.Contains($"userIdArea \"{user.Code}\"", second);
                Assert.Contains("[App/Scenes/LoginBonus/LoginBonusScene]", second);
                Assert.Contains("title \"Login bonus\"", second);
                Assert.Contains("[App/Scenes/HomeScene]", second);
                Assert.Contains($"gameCoinPtTxt \"{user.Money:N0}\"", second);
                Assert.Contains("targetImage image=event_", second);
                Assert.Single(global::GameServer.State.Load(Path.Combine(data, "server")).Users);
            }
            finally { Directory.Delete(data, true); }
        }
    }
}
