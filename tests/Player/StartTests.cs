using System;
using System.IO;
using Xunit;

namespace Tests.Player
{
    // The start's other paths: a later download, the splash, the download's tips and mascot, an unreadable settings file.
    public class StartTests
    {
        [Fact]
        public void DuringANewUsersDownloadTheMascotEatsTheTipsWordsItIsSentToAndTheNextTipSlidesIn()
        {
            var data = Player.NewFolder();
            try
            {
                // At the download's confirmation the first tip and the mascot show; it is sent onto three words of the
                // tip in turn (eating the first word it reaches each time), then the tip's 30 seconds run out.
                var output = Player.Play(data, "wait 2\nclick TapArea\nwait 4\nclick ok\nwait 3\ntype input Aki\nclick ok\nwait 2\nclick ok\nwait 1\ndump\n"
                                       + "drag gyuki Jerky3Word#2\nwait 3\ndrag gyuki Jerky3Word#1\nwait 3\ndrag gyuki Jerky7Word\nwait 3\ndump all\nwait 24\ndump\nquit\n");
                var dumps = output.Split("[App/Scenes/Download/FirstResourceDownloadScene]");
                Assert.Equal(4, dumps.Length);
                Assert.Contains($"Name \"{TipsTextData.GetCharacterName(1)}\"", dumps[1]);
                Assert.Contains($"Message \"{TipsTextData.GetChacatrerMessage(1).Substring(0, 17)}", dumps[1]);
                Assert.Contains("gyuki image=gyuki", dumps[1]);
                // Three of its four words are eaten and gone, and the third meal levels the mascot up.
                var first = dumps[2].Substring(dumps[2].IndexOf("tipBS#1"), dumps[2].IndexOf("tipBS#2") - dumps[2].IndexOf("tipBS#1"));
                Assert.Single(first.Split('\n'), l => l.Contains("Jerky"));
                Assert.Contains("LevelupEffect(Clone)", dumps[2]);
                // The first tip is gone, the second in its place and the third waits with its words.
                Assert.DoesNotContain(TipsTextData.GetCharacterName(1), dumps[3]);
                Assert.Contains($"Name \"{TipsTextData.GetCharacterName(2)}\"", dumps[3]);
                Assert.Contains("tipBS#3", dumps[3]);
                Assert.Contains($"Name \"{TipsTextData.GetCharacterName(3)}\"", dumps[3]);
                Assert.DoesNotContain("Exception", output);
            }
            finally { Directory.Delete(data, true); }
        }

        [Fact]
        public void ASettingsFileThatDoesNotDecryptOnThisDeviceLeavesTheDefaultsAndTheTitleGoesOn()
        {
            var data = Player.NewFolder();
            try
            {
                // A settings file brought from another device, or damaged, does not decrypt here.
                Directory.CreateDirectory(Path.Combine(data, "persistent"));
                File.WriteAllText(Path.Combine(data, "persistent", "UserSetting.yyy"), "AAAA");
                var output = Player.Play(data, "wait 2\nclick TapArea\nwait 4\ndump\nquit\n");
                Assert.Contains("RegulationAgreePopup(Clone)", output);
                Assert.DoesNotContain("Exception", output);
            }
            finally { Directory.Delete(data, true); }
        }

        [Fact]
        public void ANewResourceVersionOnTheServerIsDownloadedAtTheNextLoginWhichThenReachesHome()
        {
            var data = Player.HomeReady();
            try
            {
                File.WriteAllText(Path.Combine(data, "server", "settings.json"), "{\"resource_version\": \"2\"}");
                var output = Player.Play(data, "wait 2\nclick TapArea\nwait 4\ndump\nclick ok\nwait 10\ndump\nquit\n");
                int download = output.IndexOf("[App/Scenes/Download/FirstResourceDownloadScene]", StringComparison.Ordinal);
                Assert.True(download >= 0, "no download");
                Assert.Contains("title \"データダウンロード\"", output);
                Assert.True(output.IndexOf("[App/Scenes/HomeScene]", download, StringComparison.Ordinal) > download, "no Home after the download");
                Assert.DoesNotContain("Exception", output);
            }
            finally { Directory.Delete(data, true); }
        }
    }
}
