using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Player
{
    // The story, from the footer as a user reaches it.
    public class StoryTests
    {
        static global::GameServer.User User(string data) => global::GameServer.State.Load(Path.Combine(data, "server")).Users[0];

        [Fact]
        public void AStageIsPickedFromTheChapterListWithItsSupporterSortedAndReloadedAndDeckAndStartsForItsStamina()
        {
            var data = Player.HomeReady();
            try
            {
                var before = User(data);
                var output = Player.Play(data, Player.ToHome + "click Story\nwait 4\nclick StagePrefab(Clone)#2\nwait 1\ndump\nclick EventTab\nwait 1\ndump\n"
                                               + "click StagePrefab(Clone)#1\nwait 4\nclick BaseQuest(Clone)#1\nwait 2\ndump\nclick ok\nwait 4\ndump\n"
                                               + "click Sort\nwait 1\nclick Name\nclick ok\nwait 1\ndump\nclick Order\nwait 1\ndump\nclick Reload\nwait 3\ndump\n"
                                               + "click selectButton\nwait 4\ndump\nclick scenarioToggle\nclick attackButton\nwait 1\nclick ok\nwait 6\nquit\n");
                var dumps = output.Split("clicked ");
                // The story tab: the open chapter and the locked one, which tells what opens it and stays shut.
                var chapters = dumps.Single(d => d.StartsWith("StagePrefab(Clone)#2"));
                Assert.Contains("background image=Scenario1", chapters);
                Assert.Contains("requirementItem image=chapter_lock", chapters);
                Assert.Contains("Text2 \"Clear The Old Shrine to unlock.\"", chapters);
                Assert.DoesNotContain("StoryScene_Sub", chapters);
                // The event tab: the running event with its time left.
                Assert.Contains("leftTimeText \"あと<color=#F08300FF>", dumps.Single(d => d.StartsWith("EventTab")));
                // Its stage map and the first stage's detail, then the supporters and the decks.
                var detail = dumps.Single(d => d.StartsWith("BaseQuest(Clone)#1"));
                Assert.Contains("episodeTitle \"Lantern Festival Lights on the River\"", detail);
                Assert.Contains("staminaUse \"10\"", detail);
                Assert.Contains("titleText \"Friend Ticket\"", detail);
                var lists = dumps.Where(d => d.StartsWith("ok\n[")).ToList();
                Assert.Contains("[App/Scenes/Story/StoryScene_Friend]", lists[0]);
                // The supporters by name, then the other way round, then reloaded in the server's order.
                static string[] Names(string dump) => dump.Split('\n').Where(l => l.Contains("guestNameText \"")).Select(l => l.Trim().Split('"')[1]).ToArray();
                Assert.Equal(new[] { "Hiro", "Kaito", "Nanami" }, Names(lists[1]));
                Assert.Equal(new[] { "Nanami", "Kaito", "Hiro" }, Names(dumps.Single(d => d.StartsWith("Order"))));
                Assert.Equal(new[] { "Kaito", "Nanami", "Hiro" }, Names(dumps.Single(d => d.StartsWith("Reload"))));
                var deck = dumps.Single(d => d.StartsWith("selectButton"));
                Assert.Contains("[App/Scenes/Story/StoryScene_Deck]", deck);
                Assert.Contains("staminaReduceLabel \"10\"", deck);
                // The sortie: the battle prepare scene started the stage on the server, which took its stamina.
                var after = User(data);
                var quest = Assert.Single(after.Transactions, t => t.Kind == "event_quest");
                Assert.Equal(5001, quest.TargetId);
                Assert.Equal(1, quest.Count);
                Assert.Equal(before.Stamina - 10, after.Stamina);
            }
            finally { Directory.Delete(data, true); }
        }

        [Fact]
        public void TheAlbumFromTheStageMapReadsANewBookOnTheServerReplaysItAndComesBack()
        {
            var data = Player.HomeReady();
            try
            {
                // The books the first two stages' scenarios gave, none read yet.
                var state = global::GameServer.State.Load(Path.Combine(data, "server"));
                state.Users[0].AdventureBooks.AddRange(new long[] { 1, 2 });
                state.Save(Path.Combine(data, "server"));
                const string books = "click storyBtn\nwait 2\nclick button#1\nwait 1\nclick button#1\nwait 1\ndump\n";
                var output = Player.Play(data, Player.ToHome + "click Story\nwait 4\nclick StagePrefab(Clone)#1\nwait 4\nclick openSubScenarioButton\nwait 4\ndump\n"
                                               + "click closeBtn\nwait 1\n" + books + "click button#1\nwait 1\nclick ok\nwait 3\nclick ok\nwait 6\ndump\n"
                                               + "click openMenuButton\nwait 1\nclick Skip\nwait 6\n" + books + "click backButton\nwait 2\nclick backButton\nwait 2\nclick backButton\nwait 4\ndump\nquit\n");
                var dumps = output.Split("clicked ");
                // The stage map's button opens the album on its days.
                Assert.Contains("titleTxt \"Days\"", dumps.Single(d => d.StartsWith("openSubScenarioButton")));
                // The story's books, both new; the first is read and replayed, then the album is back and only the other is new.
                var before = dumps.First(d => d.StartsWith("button#1\n["));
                var after = dumps.Last(d => d.StartsWith("button#1\n["));
                Assert.Contains("backTxt \"The Quiet Town\"", before);
                static string Book(string dump, string title) => dump.Substring(dump.IndexOf("titleTxt \"" + title)).Split("BasicItemView")[0];
                Assert.Contains("album_new", Book(before, "A Letter"));
                Assert.Contains("[App/Scenes/Scenario/ScenarioViewScene]", dumps.Single(d => d.StartsWith("ok\n[")));
                Assert.Contains("uiText \"A letter waits on Aki's desk.\"", output);
                Assert.Contains("[App/Scenes/StoryAlbum/StoryAlbumScene]", after);
                Assert.DoesNotContain("album_new", Book(after, "A Letter"));
                Assert.Contains("album_new", Book(after, "Shadows at the Station"));
                // Back from the album's pages, the header's back leads to the stage map the album was opened from.
                Assert.Contains("[App/Scenes/Story/StoryScene_Sub]", dumps.Last());
                var user = global::GameServer.State.Load(Path.Combine(data, "server")).Users[0];
                Assert.Equal(new long[] { 1 }, user.AdventureBooksRead);
            }
            finally { Directory.Delete(data, true); }
        }

        [Fact]
        public void AnEpisodesFirstClearAndItsAllStarsListTheServersRewardsAndABookRewardOpensItsMemory()
        {
            var data = Player.HomeReady();
            try
            {
                // The first chapter and the forest's battle cleared with every score: the clearing's scenario ends episode 3.
                var state = global::GameServer.State.Load(Path.Combine(data, "server"));
                state.Users[0].Stages.AddRange(Enumerable.Range(1001, 6).Select(id => new global::GameServer.StageProgress { StageId = id, Finished = true, ClearCount = 1, Scores = { 1, 2, 3 } }));
                state.Save(Path.Combine(data, "server"));
                var before = User(data);
                var output = Player.Play(data, Player.ToHome + "click Story\nwait 4\nclick StagePrefab(Clone)#2\nwait 4\nclick BaseQuest(Clone)#2\nwait 3\nclick OK\nwait 6\n"
                                               + "click openMenuButton\nwait 1\nclick Skip\nwait 8\ndump\nquit\n");
                var dialogs = output.Substring(output.IndexOf("clicked Skip")).Split("stageClearDialog(Clone)");
                Assert.Equal(3, dialogs.Length);
                // The first clear: the finished rewards of the episode's last battle, whose book opens its memory dialog.
                Assert.Contains("chapterName \"Into the Trees\"", dialogs[1]);
                Assert.Contains("firstLabel \"Coins\"", dialogs[1]);
                Assert.Contains("secondLabel \"x1500   \"", dialogs[1]);
                Assert.Contains("firstLabel \"Into the Forest\"", dialogs[1]);
                Assert.Contains("storyAlbumDialog(Clone)", dialogs[1]);
                Assert.Contains("storyTitle \"Into the Forest\"", dialogs[1]);
                // All stars: the episode's completed rewards, which the server gave with the clear (the gems besides the scenario's score).
                var slots = dialogs[2].Split("itemReward");
                foreach (var (name, count) in new[] { ("Gems", 50), ("Feast Noodles", 2), ("Star Flower", 1) })
                    Assert.Contains(slots, slot => slot.Contains($"firstLabel \"{name}\"") && slot.Contains($"secondLabel \"x{count}   \""));
                var after = User(data);
                static int Held(System.Collections.Generic.List<global::GameServer.Item> items, long id) => items.FirstOrDefault(i => i.MasterId == id)?.Quantity ?? 0;
                Assert.Equal(before.FreeBillingPoint + 10 + 50, after.FreeBillingPoint);
                Assert.Equal(Held(before.EnhancementItems, 3) + 2, Held(after.EnhancementItems, 3));
                Assert.Equal(Held(before.EvolutionItems, 10130) + 1, Held(after.EvolutionItems, 10130));
            }
            finally { Directory.Delete(data, true); }
        }
    }
}
