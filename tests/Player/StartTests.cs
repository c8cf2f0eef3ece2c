using System;
using System.IO;
using Xunit;

namespace Tests.Player
{
    // The start's other paths: a later download, the splash.
    public class StartTests
    {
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
