using System;
using System.IO;
using Xunit;

namespace Tests.Player
{
    // Home's present box and missions, as a user past the tutorial reaches them.
    public class HomeTests
    {
        // Plays from the title with a Home-ready user; gives the output and the user before and after.
        static (string output, global::GameServer.User before, global::GameServer.User after) Play(string commands)
        {
            var data = Player.HomeReady();
            try
            {
                var server = Path.Combine(data, "server");
                var before = global::GameServer.State.Load(server).Users[0];
                var output = Player.Play(data, Player.ToHome + commands + "quit\n");
                return (output, before, global::GameServer.State.Load(server).Users[0]);
            }
            finally { Directory.Delete(data, true); }
        }

        // A mission's row in a dump of the list: from its title to the next row.
        static string Mission(string dump, string title)
        {
            int at = dump.IndexOf($"lblDesc \"{title}\"", StringComparison.Ordinal);
            Assert.True(at >= 0, "no mission " + title);
            int end = dump.IndexOf("MissionNodeView(Clone)", at, StringComparison.Ordinal);
            return end < 0 ? dump.Substring(at) : dump.Substring(at, end - at);
        }

        [Fact]
        public void PresentsAreReceivedOneAndAllIntoTheHoldingsAndShownInTheHistory()
        {
            var (output, before, after) = Play("click presentBoxBtn\nwait 2\ndump\nclick receiveBtn#3\nwait 2\ndump\nclick ok\nwait 1\nclick Receive all\nwait 2\ndump\n"
                                               + "click ok\nwait 1\nclick rightButton\nwait 2\ndump\nclick leftButton\nwait 2\ndump\n");
            var dumps = output.Split("[App/Scenes/HomeScene]");
            // The welcome gifts and the day's login bonuses, the badge on.
            foreach (var gift in new[] { "Fox Noodles x2", "River Charm x1", "GameCoinPoint x1000", "BillingPoint x50" }) Assert.Contains($"nameText \"{gift}\"", dumps[1]);
            Assert.Contains("presentBadge image=presentBadge", dumps[1]);
            // The coins leave the list for the header.
            Assert.DoesNotContain("nameText \"GameCoinPoint x1000\"", dumps[2]);
            Assert.Contains("nameText \"BillingPoint x50\"", dumps[2]);
            Assert.Contains($"gameCoinPtTxt \"{before.Money + 1000:N0}\"", dumps[2]);
            // The rest with one tap: the box is empty, the badge off.
            Assert.Contains("label \"\\nFox Noodles <color=#E95295>x2</color>\\nRiver Charm <color=#E95295>x1</color>\\nBillingPoint <color=#E95295>x50</color>\\n\"", dumps[3]);
            Assert.Contains("emptyCautionLabel \"The present box is empty.\"", dumps[3]);
            Assert.DoesNotContain("nameText", dumps[3]);
            Assert.DoesNotContain("presentBadge", dumps[3]);
            Assert.Contains($"billingPtTxt \"{before.FreeBillingPoint + 50}\"", dumps[3]);
            foreach (var gift in new[] { "Fox Noodles x2", "River Charm x1", "GameCoinPoint x1000", "BillingPoint x50" }) Assert.Contains($"nameText \"{gift}\"", dumps[4]);
            Assert.Contains("emptyCautionLabel \"The present box is empty.\"", dumps[5]);
            Assert.DoesNotContain("nameText", dumps[5]);
            Assert.All(after.Gifts, g => Assert.NotNull(g.ReceivedAt));
            Assert.Equal(before.Money + 1000, after.Money);
            Assert.Equal(before.EnhancementItems.Find(i => i.MasterId == 2).Quantity + 2, after.EnhancementItems.Find(i => i.MasterId == 2).Quantity);
            Assert.Contains(after.Accessories, a => a.MasterId == 2);
        }

        [Fact]
        public void ACompleteMissionIsClaimedOnceIntoTheHoldingsAndAnotherGoesToItsScreen()
        {
            var (output, before, after) = Play("dump\nclick button#1\nwait 3\ndump\nclick Report\nwait 2\ndump\nclick ok\nwait 3\ndump\nclick Reported\nwait 2\n"
                                               + "click Button(Clone)#3\nwait 1\ndump\nclick ok\nwait 3\ndump\n");
            var dumps = output.Split("[App/Scenes/Mission/Mission]");
            // Checked in once: one check-in done, the three days' one on its way.
            Assert.Contains("text \"1/1\"", Mission(dumps[1], "Check in"));
            Assert.Contains("\"Report\" [button]", Mission(dumps[1], "Check in"));
            Assert.Contains("text \"1/3\"", Mission(dumps[1], "Check in on three days"));
            Assert.Contains("missionBadge image=missionBadge", dumps[0]);
            // Its reward, then the mission reported and the coins held.
            Assert.Contains("title \"Mission reward\"", dumps[2]);
            Assert.Contains("txtReward \"Coinsx500\"", dumps[2]);
            Assert.Contains("\"Reported\" [button, not interactable]", Mission(dumps[3], "Check in"));
            Assert.Contains("numArchivement \"1\"", dumps[3]);
            Assert.Contains($"gameCoinPtTxt \"{before.Money + 500:N0}\"", dumps[3]);
            Assert.Contains("nothing to click: Reported", output);
            // A gacha mission's go button asks, then opens the gacha.
            Assert.Contains("label \"Go to Gacha?\"", dumps[4]);
            Assert.Contains("[App/Scenes/Gacha/GachaScene]", output);
            Assert.Equal(before.Money + 500, after.Money);
            Assert.Equal(2, after.Missions[9]);
        }
    }
}
