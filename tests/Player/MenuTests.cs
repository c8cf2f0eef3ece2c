using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.Player
{
    // The menu and the title's account transfer, as a user reaches them.
    public class MenuTests
    {
        [Fact]
        public void ANameAndAVolumeSetInTheMenuStayAndATransferPasswordMovesTheUserToANewDevice()
        {
            var data = Player.HomeReady();
            var device = Player.NewFolder();
            try
            {
                // A new name (on the profile and the server), the BGM muted and saved, a transfer password.
                var before = Assert.Single(global::GameServer.State.Load(Path.Combine(data, "server")).Users);
                var menu = Player.Play(data, Player.ToHome + "click Menu\nwait 3\nclick Profile\nwait 3\nclick changeName\nwait 1\ntype input Mika\nclick ok\nwait 2\n"
                                               + "dump\nclick ok\nwait 1\nclick close\nwait 2\nclick Settings\nwait 2\nclick volumeButton#1\nclick volumeButton#1\nclick Save\nwait 2\n"
                                               + "click Transfer\nwait 2\nclick Publish\nwait 2\ndump\n"
                                               // Then a stage of the story's first chapter and, after a restart (its stage map hides the footer), one of
                                               // the event's chapter keep their positions.
                                               + "click Story\nwait 4\nclick StagePrefab(Clone)#1\nwait 4\nclick BaseQuest(Clone)#1\nwait 2\nclick Skip\nwait 4\nquit\n");
                Player.Play(data, Player.ToHome + "click Story\nwait 4\nclick EventTab\nwait 1\nclick StagePrefab(Clone)#1\nwait 4\nclick BaseQuest(Clone)#1\nwait 2\nclick ok\nwait 4\n"
                                               + "click selectButton\nwait 4\nclick attackButton\nwait 1\nclick ok\nwait 2\nquit\n");
                Assert.Contains("userName \"Mika\"", menu);
                Assert.Equal("Mika", global::GameServer.State.Load(Path.Combine(data, "server")).Users[0].Nickname);
                Assert.Contains($"userId \"{before.Code}\"", menu);
                var password = Regex.Match(menu, "passField \\[input \"(\\w+)\"\\]").Groups[1].Value;
                Assert.NotEmpty(password);

                // After a restart the title reaches Home; the menu's Title shows the title alone, whose tap reaches Home again with
                // its header and footer, and the BGM is still muted (the SE as it was).
                var settings = Player.Play(data, Player.ToHome + "click Menu\nwait 3\nclick Title\nwait 4\ndump\n" + Player.ToHome
                                                   + "click Menu\nwait 3\nclick Settings\nwait 2\ndump\nquit\n");
                var title = settings.Split("clicked Title")[1].Split("clicked TapArea")[0];
                Assert.Contains("[App/Scenes/StartScene]", title);
                Assert.DoesNotContain("HeaderManager", title);
                Assert.DoesNotContain("FooterManager", title);
                Assert.Matches("bgmSlider\\s+volumeLabelPanel\\s+volumeLabel \"0\"", settings);
                Assert.Matches("seSlidder\\s+volumeLabelPanel\\s+volumeLabel \"50\"", settings);

                // A new device of the same server: a wrong password is refused, the right one moves the
                // user, and after the splash the title shows its code and the user logs in to its own profile.
                Directory.CreateDirectory(Path.Combine(device, "server"));
                File.Copy(Path.Combine(data, "server", "state.json"), Path.Combine(device, "server", "state.json"));
                var transfer = Player.Play(device, $"wait 2\nclick InheritedButton\nwait 1\ntype idInput {before.Code}\ntype passInput x{password}\n"
                                                   + "click InheritedExecute\nwait 1\nclick ok\nwait 2\ndump\nclick ok\nwait 1\n"
                                                   + $"type passInput {password}\nclick InheritedExecute\nwait 1\nclick ok\nwait 2\ndump\nclick ok\nwait 1\ndump\n"
                                                   + "wait 14\ndump\nclick TapArea\nwait 4\nclick ok\nwait 20\nclick Menu\nwait 3\nclick Profile\nwait 3\ndump\nquit\n");
                Assert.Contains("title \"Data transfer failed\"", transfer);
                Assert.Contains("label \"the ID or the password does not match\"", transfer);
                Assert.Contains("title \"Data transfer succeeded\"", transfer);
                Assert.Contains("[App/Scenes/SplashScene]", transfer);
                Assert.Contains($"userIdArea \"{before.Code}\"", transfer);
                Assert.Contains("userName \"Mika\"", transfer);
                var after = Assert.Single(global::GameServer.State.Load(Path.Combine(device, "server")).Users);
                Assert.NotEqual(before.Uuid, after.Uuid);
            }
            finally
            {
                Directory.Delete(data, true);
                if (Directory.Exists(device)) Directory.Delete(device, true);
            }
        }
    }
}
