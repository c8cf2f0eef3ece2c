using System;
using System.IO;
using Xunit;

namespace Tests.Player
{
    // The debug scenes of a development build.
    public class DebugTests
    {
        [Fact]
        public void HomesDebugBattleOpensTheDummyDeckSelectAndTheDebugBattleSceneLoadsByName()
        {
            var data = Player.HomeReady();
            try
            {
                var output = Player.Play(data, Player.ToHome + "click Battle\nwait 3\ndump\nscene DebugBattleStoryScene\nwait 3\ndump\nquit\n");
                int dummy = output.IndexOf("[BattleDeckSelectDummyScene]", StringComparison.Ordinal);
                Assert.True(dummy >= 0, "no dummy deck select");
                Assert.Contains("testBattleInput [input \"\"]", output.Substring(dummy));
                var debug = output.Substring(output.IndexOf("loading DebugBattleStoryScene", StringComparison.Ordinal));
                Assert.Contains("[DebugBattleStoryScene]", debug);
                // Only the start is open until a transaction is made.
                Assert.Contains("Start [button]", debug);
                Assert.Contains("Retire [button, not interactable]", debug);
                Assert.Contains("End [button, not interactable]", debug);
            }
            finally { Directory.Delete(data, true); }
        }
    }
}
