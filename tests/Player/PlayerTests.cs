using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Player
{
    // Drives the player program as a user would: typed commands in, the dump out.
    public class PlayerTests
    {
        static string Play(string data, string commands)
        {
            var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "UnityPlayer.dll")}\" --data \"{data}\"")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
            };
            start.Environment.Remove("UNITY_DATA_DIR");
            using var p = Process.Start(start);
            var err = p.StandardError.ReadToEndAsync();
            p.StandardInput.Write(commands);
            p.StandardInput.Close();
            var output = p.StandardOutput.ReadToEnd();
            Assert.True(p.WaitForExit(180_000), "the player did not quit");
            return output + err.Result;
        }

        [Fact]
        public void TheBootChainTakesANewUserToTheTutorialAndALaterUserThroughTheLoginBonusHome()
        {
            var data = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                // A new user: the title, a tap, the terms, a name, the download; then the tutorial's first scene.
                var first = Play(data, "wait 2\ndump\nclick TapArea\nwait 4\nclick ok\nwait 3\ntype input Aki\nclick ok\nwait 2\nclick ok\n"
                                       + "wait 4\nclick ok\nwait 20\ndump all\nquit\n");
                Assert.Contains("applicationVersion \"ver. 1.0.0\"", first);
                Assert.Contains("[App/Scenes/Battle/BattlePrepareScene]", first);
                var state = global::GameServer.State.Load(Path.Combine(data, "server"));
                var user = Assert.Single(state.Users);
                Assert.Equal("Aki", user.Nickname);
                Assert.True(user.Tutee);

                // The same data folder again, the user now past the tutorial on the server: the user code
                // shows, the same user logs in, takes the day's two login bonus calendars and reaches Home.
                user.Tutee = false;
                user.TutorialProgress = (int)Y3.Tutorial.TutorialState.StageFinished;
                state.Save(Path.Combine(data, "server"));
                var second = Play(data, "wait 2\ndump\nclick TapArea\nwait 4\ndump\nclick Next\nwait 2\ndump\nclick ok\nwait 2\nclick Next\nwait 2\nclick ok\nwait 6\ndump\nquit\n");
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
