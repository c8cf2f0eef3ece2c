using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.Player
{
    // A quest battle from the story's stage start, as a user plays it.
    public class BattleTests
    {
        static global::GameServer.User User(string data) => global::GameServer.State.Load(Path.Combine(data, "server")).Users[0];

        // From Home to the battle of the story's second stage, the user's own deck and the first supporter.
        const string ToBattle = "click Story\nwait 4\nclick StagePrefab(Clone)#1\nwait 4\nclick BaseQuest(Clone)#2\nwait 2\nclick ok\nwait 4\n"
                              + "click selectButton\nwait 4\nclick scenarioToggle\nclick attackButton\nwait 1\nclick ok\nwait 10\n";

        // A user on Home who has read the first stage's scenario, which opens the battle of the second.
        static string SecondStageOpen()
        {
            var data = Player.HomeReady();
            var state = global::GameServer.State.Load(Path.Combine(data, "server"));
            state.Users[0].Stages.Add(new global::GameServer.StageProgress { StageId = 1001, Finished = true, ClearCount = 1 });
            state.Save(Path.Combine(data, "server"));
            return data;
        }

        [Fact]
        public void AStoryStageIsWonByTheUsersMovesAndItsResultIsTheServersAndTheStageIsCleared()
        {
            var data = SecondStageOpen();
            try
            {
                var before = User(data);
                // The pair touched readies its special attack; once the gauge holds a piece (a second one charging), its
                // button is flicked up.
                var output = Player.Play(data, Player.ToHome + ToBattle + "dump\nclick Home\nwait 1\n"
                                               + "drag PlayerPair(Clone)#1 pos_1_6\nwaitfor piece(Clone)#2 40\ndrag SAButton(Clone)#1 saInfo\nwait 1\ndump\nwait 6\ndump\n"
                                               + "waitfor Cancel 150\ndump\nclick Next\nwait 5\ndump\nclick backButton\nwait 3\nclick Home\nwait 4\ndump\nquit\n");
                var dumps = output.Split("\n[App/Scenes/Battle/BattleResultWinScene]");
                Assert.Equal(2, dumps.Length);
                var battle = dumps[0].Split("dragged PlayerPair(Clone)#1 to pos_1_6");
                // The battle hides the header and the footer: the footer's Home is not there to leave it.
                Assert.DoesNotContain("  HeaderManager\n", battle[0]);
                Assert.DoesNotContain("  FooterManager\n", battle[0]);
                Assert.Contains("nothing to click: Home", battle[0]);
                // The battle runs: its timer, the boss coming after the enemies the pairs beat, their damage.
                Assert.Contains("timeText \"1:", battle[0]);
                Assert.Contains("badgeText \"4\"", battle[0]);
                Assert.DoesNotContain("badgeText \"4\"", battle[1]);
                Assert.Contains("DamageCount(Clone)\n              digit0\n                text \"", battle[1]);
                // The special attack's cut-in plays, then ends and the battle goes on; nothing in the battle or its result throws.
                var flick = battle[1].Split("dragged SAButton(Clone)#1 to saInfo")[1].Split("[BattleMainScene]");
                Assert.Contains("CutIn2DCanvas\n              Battle_Screen_Common_001(Clone)", flick[1]);
                Assert.Contains("skillNameText \"Rising Strike<size=80>Lv.</size>1\"", flick[1]);
                Assert.DoesNotContain("Battle_Screen_Common_001(Clone)", flick[2]);
                Assert.DoesNotContain(output.Split('\n'), l => l.StartsWith("Exception in"));
                // The win result: the experience and money the server gave for the stage.
                var after = User(data);
                var win = dumps[1].Split("clicked Next");
                Assert.Contains($"addExpText \"{after.Exp - before.Exp}\"", win[0]);
                Assert.Contains($"addMoneyText \"{after.Money - before.Money}\"", win[0]);
                // Its rewards played: the money counted up, each drop opened to its count and thumbnail (the enhancement items given).
                Assert.Contains($"currentMoneyText \"{after.Money}\"", win[0]);
                var drops = Regex.Matches(win[0], "stackText \"(\\d+)\"\\s+itemThumnailRootPanel\\s+itemThumnailRoot\\s+EnhancementItemThumbnail");
                Assert.Equal(after.EnhancementItems.Sum(i => i.Quantity) - before.EnhancementItems.Sum(i => i.Quantity), drops.Sum(m => int.Parse(m.Groups[1].Value)));
                // Back on the story's stage map, the stage cleared and its rewards held.
                Assert.Contains("[App/Scenes/Story/StoryScene_Sub]", win[1]);
                // The header is back and input is the user's again: its back button leads to the chapters, whose footer's Home
                // is tapped and Home opens.
                Assert.Contains("[App/Scenes/HomeScene]", win[1].Split("clicked backButton\nclicked Home\n")[1]);
                Assert.Contains(after.Stages, s => s.StageId == 1002 && s.Finished);
                Assert.True(after.Exp > before.Exp);
                Assert.True(after.EnhancementItems.Sum(i => i.Quantity) > before.EnhancementItems.Sum(i => i.Quantity));
                Assert.DoesNotContain(after.Transactions, t => t.TargetId == 1002 && !t.Settled);
            }
            finally { Directory.Delete(data, true); }
        }

        [Fact]
        public void AStoryStageIsLostWhenTheBossReachesTheTreeAndItsResultLeavesTheStageUncleared()
        {
            var data = SecondStageOpen();
            try
            {
                var before = User(data);
                // The pairs go to the top lane, one a cell, away from the boss's lane (2): it walks through to the tree.
                var output = Player.Play(data, Player.ToHome + ToBattle + "drag PlayerPair(Clone)#1 pos_0_5\nwait 1\ndrag PlayerPair(Clone)#2 pos_0_6\nwait 1\n"
                                               + "drag PlayerPair(Clone)#3 pos_0_7\nwait 1\ndrag PlayerPair(Clone)#4 pos_0_9\nwaitfor Return 180\ndump\nclick Return\nwaitfor SelectStagePage 20\ndump\n"
                                               + "click backButton\nwait 3\nclick Home\nwait 4\ndump\nquit\n");
                var dumps = output.Split("\n[App/Scenes/Battle/BattleResultLoseScene]");
                Assert.Equal(2, dumps.Length);
                var lose = dumps[1].Split("clicked Return");
                // The lose result's hint, then back on the story's stage map, the header back: its back button leads to the
                // chapters, whose footer's Home opens Home.
                Assert.Contains("hintText \"", lose[0]);
                Assert.Contains("[App/Scenes/Story/StoryScene_Sub]", lose[1]);
                Assert.Contains("[App/Scenes/HomeScene]", lose[1].Split("clicked backButton\nclicked Home\n")[1]);
                // The server settled the quest as a defeat: nothing cleared, nothing given.
                var after = User(data);
                Assert.DoesNotContain(after.Stages, s => s.StageId == 1002);
                Assert.Contains(after.Transactions, t => t.TargetId == 1002 && t.Settled);
                Assert.Equal(1, after.Count("battle_defeats"));
                Assert.Equal((before.Exp, before.Money), (after.Exp, after.Money));
            }
            finally { Directory.Delete(data, true); }
        }
    }
}
