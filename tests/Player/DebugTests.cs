using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Player
{
    // The debug scenes of a development build.
    public class DebugTests
    {
        [Fact]
        public void AStagePickedInTheStoryIsPlayedFromTheDummyDeckSelectAndTheDebugBattleScene()
        {
            var data = Player.HomeReady();
            try
            {
                // A stage picked in the story and sortied, then Home's debug battle and the debug battle scene by name.
                var output = Player.Play(data, Player.ToHome + "click Story\nwait 4\nclick EventTab\nwait 1\nclick StagePrefab(Clone)#1\nwait 4\nclick BaseQuest(Clone)#1\nwait 2\nclick ok\nwait 4\n"
                                               + "click selectButton\nwait 4\nclick scenarioToggle\nclick attackButton\nwait 1\nclick ok\nwait 6\n"
                                               + "scene HomeScene\nwait 4\nclick Battle\nwait 3\ndump\ntype testBattleInput 5001\nclick startBtn\nwait 6\n"
                                               + "scene DebugBattleStoryScene\nwait 3\ndump\nclick Speed\nclick Start\nwait 3\ndump\nclick End\nwait 6\ndump\nquit\n");
                var dumps = output.Split("clicked ");
                Assert.Contains("testBattleInput [input \"\"]", dumps.Single(d => d.StartsWith("Battle\n")).Split("[BattleDeckSelectDummyScene]")[1]);
                // Only the start is open until a transaction is made and its battle got; then retire and end.
                var debug = output.Substring(output.IndexOf("loading DebugBattleStoryScene", StringComparison.Ordinal)).Split("clicked ")[0];
                Assert.Contains("Start [button]", debug);
                Assert.Contains("End [button, not interactable]", debug);
                var started = dumps.Single(d => d.StartsWith("Start\n"));
                Assert.Contains("Start [button, not interactable]", started);
                Assert.Contains("Retire [button]", started);
                Assert.Contains("End [button]", started);
                // The result is sent with the speed score off; the event's stage map shows the stage's two scores.
                var end = dumps.Single(d => d.StartsWith("End\n"));
                Assert.Contains("[App/Scenes/Story/StoryScene_Sub]", end);
                Assert.Contains("starItem image=star2", end);
                // The server: the sortie's, the dummy's (both started) and the debug scene's quest, started and settled.
                var user = global::GameServer.State.Load(Path.Combine(data, "server")).Users[0];
                var quests = user.Transactions.Where(t => t.Kind == "event_quest").ToList();
                Assert.Equal(3, quests.Count);
                Assert.All(quests, t => Assert.Equal((5001L, 1), (t.TargetId, t.Count)));
                Assert.Equal(new[] { false, false, true }, quests.Select(t => t.Settled));
                var stage = Assert.Single(user.Stages);
                Assert.Equal(new[] { 1, 3 }, stage.Scores);
            }
            finally { Directory.Delete(data, true); }
        }
    }
}
