/*
 * Plays a scenario-only stage from start to finish with one click script: the download prompt, the
 * first line, auto mode, a tap, the log, skip, back, then Home. Each step's dump is checked
 * against the three known lines, and the saved stage is checked for completion. After here can
 * take the nth echo of a command and always stops at the next "clicked ".
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Player
{
    // Scenario playback from the story: a scenario-only stage of the stage map.
    public class ScenarioTests
    {
        // The dump after a command's echo, up to the next command's.
        static string After(string output, string command, int nth = 1)
        {
            int at = -1;
            // Each round searches from one past the previous hit, so nth = 1 finds the first echo
            // and nth = 2 the second.
            for (int i = 0; i < nth; i++) at = output.IndexOf("clicked " + command + "\n", at + 1, StringComparison.Ordinal);
            Assert.True(at >= 0, "not clicked: " + command);
            // 9 is the length of "clicked " plus the newline, so at lands just after the echo.
            at += command.Length + 9;
            int end = output.IndexOf("clicked ", at, StringComparison.Ordinal);
            return end < 0 ? output.Substring(at) : output.Substring(at, end - at);
        }

        /// <summary>
        /// The lines in the order the scenario shows them; shown[i] must hold line i.
        /// </summary>
        static readonly (string name, string text)[] Lines =
        {
            ("Narrator", "A letter waits on Aki's desk."),
            ("Aki", "No name on it... only a drawing of the station."),
            ("Rin", "Maybe someone wants to meet you there?"),
        };

        [Fact]
        public void AScenarioStageDownloadsPlaysByItselfInAutoModeUntilItsFinishThenByTapsShowsItsLogSkipsAndIsClearedBackOnTheStageMapWhoseBackLeadsToTheChapters()
        {
            var data = Player.HomeReady();
            try
            {
                var output = Player.Play(data, Player.ToHome + "click Story\nwait 3\nclick StagePrefab(Clone)#1\nwait 3\n"
                    + "click BaseQuest(Clone)#1\nwait 3\ndump\nclick OK\nwait 6\ndump\nclick openMenuButton\nwait 1\nclick Auto\nwait 2\n"
                    + "click autoModeFinishButton\nwait 4\ndump\nclick Next\nwait 4\ndump\n"
                    + "click openMenuButton\nwait 1\nclick Log\nwait 1\ndump\nclick Close\nwait 1\nclick Skip\nwait 8\ndump\n"
                    + "click backButton\nwait 4\ndump\nclick Home\nwait 4\ndump\nquit\n");
                // The dump after choosing the quest must contain the scenario's download prompt
                // text.
                Assert.Contains("シナリオデータダウンロード", After(output, "BaseQuest(Clone)#1"));
                // The second line comes by itself in auto mode and stays once it is finished.
                var shown = new[] { After(output, "OK"), After(output, "autoModeFinishButton"), After(output, "Next") };
                // Once auto mode is finished, its button is gone and the third speaker has not
                // appeared yet.
                Assert.DoesNotContain("autoModeFinishButton", shown[1]);
                Assert.DoesNotContain($"uiText \"{Lines[2].name}\"", shown[1]);
                for (int i = 0; i < Lines.Length; i++)
                {
                    Assert.Contains($"uiText \"{Lines[i].name}\"", shown[i]);
                    Assert.Contains($"uiText \"{Lines[i].text}\"", shown[i]);
                }
                var log = After(output, "Log");
                // Log lines are trimmed and only name and message lines are kept; Chunk(2) joins
                // each name with the message after it. Any missing, extra or reordered entry
                // breaks the equality with Lines.
                Assert.Equal(Lines.Select(l => $"actorNameText \"{l.name}\"/messageText \"{l.text}\""),
                    log.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("actorNameText \"") || l.StartsWith("messageText \""))
                        .Chunk(2).Select(p => string.Join("/", p)));
                // Skip leaves the scenario and returns to the stage map's page.
                var map = After(output, "Skip");
                Assert.Contains("[App/Scenes/Story/StoryScene_Sub]", map);
                Assert.Contains("SelectStagePage", map);
                Assert.DoesNotContain("ScenarioViewScene", map);
                // One back from the stage map reaches the chapters (not the stage map or the scenario again), whose footer leads Home.
                Assert.Contains("[App/Scenes/Story/StoryScene]", After(output, "backButton"));
                Assert.Contains("[App/Scenes/HomeScene]", After(output, "Home"));
                // Stage 1001 must be saved as finished.
                var stage = global::GameServer.State.Load(Path.Combine(data, "server")).Users[0].Stages.Single(s => s.StageId == 1001);
                Assert.True(stage.Finished);
            }
            finally { Directory.Delete(data, true); }
        }
    }
}
