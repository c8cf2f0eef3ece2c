using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Player
{
    // Club activity, opened from its banner on Home.
    public class ClubTests
    {
        [Fact]
        public void ASentSheetIsListedAndARequestTakenIntoAFreeSlotFinishesQuicklyAndPaysItsReward()
        {
            var data = Player.HomeReady();
            try
            {
                var server = Path.Combine(data, "server");
                var before = global::GameServer.State.Load(server).Users[0];
                // Home's fourth banner opens the send page; the first sheet is sent, then on the receive page the
                // first request is taken by two cards, the second by the other two, and the first finished at once.
                var output = Player.Play(data, Player.ToHome + "click image3\nclick bannerButton\nwait 3\nclick SendCell(Clone)#1\nwait 1\n"
                    + "click greenButton\nwait 2\ndump\nclick tab1\nwait 3\nclick ReceiveCell(Clone)#1\nwait 2\nclick CardThumbnail(Clone):#0\n"
                    + "click CardThumbnail(Clone):#1\nclick selectBtn\nwait 3\nclick ReceiveCell(Clone)#2\nwait 2\nclick CardThumbnail(Clone):#2\n"
                    + "click CardThumbnail(Clone):#3\nclick selectBtn\nwait 3\ndump\nclick ReceiveCell(Clone)#1\nwait 2\nclick greenButton\nwait 3\ndump\nquit\n");
                var dumps = output.Split("[App/Scenes/HomeScene]");
                // The sent sheet: its seed player has taken it on.
                Assert.Contains("label \"Post (1/3)\"", dumps[1]);
                Assert.Contains("friendNameText \"Kaito\"", dumps[1]);
                // Home's two roots share one header.
                Assert.Single(dumps[1].Split('\n'), l => l == "  HeaderManager");
                // Each request went to a free slot of its own.
                Assert.Contains("label \"Take on (2/3)\"", dumps[2]);
                var after = global::GameServer.State.Load(server).Users[0];
                var noodles = after.EnhancementItems.Single(i => i.MasterId == 1).Quantity - before.EnhancementItems.Single(i => i.MasterId == 1).Quantity;
                Assert.Contains(noodles, new[] { 2, 4 });
                Assert.Contains($"rewardDescTxt \"Plain Noodlesx{noodles}を受け取りました\"", dumps[3]);
                Assert.Equal(before.FreeBillingPoint - 1, after.FreeBillingPoint);
                Assert.Equal("r2", Assert.Single(after.ClubSlots, s => s.RequestId != null).RequestId);
                Assert.Equal(1, Assert.Single(after.OrderedSheets).MasterId);
            }
            finally { Directory.Delete(data, true); }
        }
    }
}
