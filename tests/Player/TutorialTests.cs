using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Player
{
    // The tutorial as a new user meets it, from a clean data folder.
    public class TutorialTests
    {
        const string ToBossLane = "drag PlayerPair(Clone)#1 pos_2_6\ndrag PlayerPair(Clone)#2 pos_2_6\ndrag PlayerPair(Clone)#3 pos_2_6\n";

        static string Repeat(string commands, int times) => string.Concat(Enumerable.Repeat(commands, times));

        // A step: its button (or what shows it ready) is there, it settles, it is clicked.
        static string Tap(string name, string ready = null) => $"waitfor {ready ?? name} 30\nwait 0.5\nclick {name}\n";

        static string Taps(params string[] names) => string.Concat(names.Select(n => Tap(n)));

        // A step on a button that the tutorial's pointer holds: the last pointer gone, the next one there.
        static string Pointed(string name) => $"wait 0.2\nwaitfor TutorialCommonUI(Clone) 30\nclick {name}\n";

        // The title takes a tap once its notices are in and its "touch to start" shows again (the title's Start,
        // a frame after it is there, hides it while they load).
        const string Title = "waitfor TapArea 30\nwait 0.5\nwaitfor touchStartTxt 30\nclick TapArea\n";

        [Fact]
        public void ANewUserPlaysTheWholeTutorialToHomeAndASecondStartOpensOnHome()
        {
            var data = Player.NewFolder();
            try
            {
                // The title, the terms, a name, the download; the opening scenario (its first line typed out), its four lines and its end.
                var output = Player.Play(data, Title + Tap("ok", "RegulationAgreePopup(Clone)") + "waitfor InputNamePopup(Clone) 30\ntype input Aki\nclick ok\n"
                                        + Tap("ok", "GenericMsgBoxOkCancel(Clone)") + Tap("ok", "GenericMsgBoxOk(Clone)")
                                        + "waitfor Next 60\nwait 3\ndump\n" + Repeat("click Next\nwaitfor BattleMainSceneController 1.5\n", 12)
                                        // The first hint's two pages; the boss count's hint comes with the first enemy down.
                                        + "waitfor _baseDialog(Clone) 60\ndump\nclick nextButton\nwait 0.5\nclick closeButton\nwait 1\n"
                                        + "waitfor _baseDialog(Clone) 90\nwait 0.5\nclick closeButton\nwait 1\n"
                                        // A pair sent to the middle lane; the boss's hint; the pairs gathered in the boss's lane (once more if it
                                        // still stands after 45 s: a drag sends the pairs back to that cell, so not more often).
                                        + "drag PlayerPair(Clone)#1 pos_1_6\nwaitfor _baseDialog(Clone) 90\nwait 0.5\nclick closeButton\n"
                                        + ToBossLane + "waitfor HomeSceneRootController 45\n" + ToBossLane + "waitfor HomeSceneRootController 60\n" + "waitfor TutorialBaseDialog(Clone) 30\ndump\nquit\n");
                var scenario = output.Split("clicked Next")[0];
                Assert.Contains("[App/Scenes/Scenario/ScenarioViewScene]", scenario);
                Assert.Contains("uiText \"Spring in Kirameki. The last train has just left.\"", scenario);
                // The scenario's end is the tutorial's battle step, kept by the server; the battle made of the
                // tutorial's own data (its cards and stage) loads and opens with its first hint.
                var battle = output.Substring(output.LastIndexOf("clicked Next"));
                Assert.Contains("[BattleMainScene]", battle);
                Assert.Contains("description \"Your pairs walk up the lanes and fight the enemies they meet.\"", battle);
                // The boss beaten, the tutorial's result and terminator lead to Home and its first hint, the step the server keeps.
                var home = output.Substring(output.LastIndexOf("dragged PlayerPair(Clone)#3 to pos_2_6"));
                Assert.Contains("[App/Scenes/HomeScene]", home);
                Assert.Contains("description \"This is your home. From here you can go anywhere.\"", home);
                var user = global::GameServer.State.Load(Path.Combine(data, "server")).Users.Single();
                Assert.Equal((int)Y3.Tutorial.TutorialState.Home, user.TutorialProgress);
                Assert.True(user.Tutee);

                // Started again on Home: the card hub, the enhancement of the tutorial's card with its noodles and its result,
                // its evolution, its cutscene (a tap counts once it has played) and result.
                output = Player.Play(data, Title + Taps("Next", "Close", "Card(Clone)") + Pointed("CardEnhancement") + Pointed("CardThumbnail(Clone):#0")
                                        + Taps("Next", "Close") + Pointed("SelectItemCell(Clone):#0") + Pointed("maxButton") + Pointed("submit")
                                        + Taps("ok(Clone)", "FullScreenTap(Clone)", "Close", "Card(Clone)") + Pointed("CardEvolution") + Pointed("CardThumbnail(Clone):#0")
                                        + Taps("Next", "Close", "success(Clone)", "ok(Clone)")
                                        + "waitfor FullScreenTap(Clone) 30\nwait 1\n" + Repeat("click FullScreenTap(Clone)\nwaitfor ok 1\n", 10)
                                        // The friend gacha, its draw and result; the card hub's deck list and its pointer on pair 2's supporter.
                                        + Taps("ok", "Close", "Gacha(Clone)") + Pointed("Draw 1") + Taps("ok(Clone)", "FullScreenTap(Clone)", "Close", "Card(Clone)")
                                        + Pointed("Deck") + "waitfor PartyListView(Clone) 30\n" + Pointed("supporterButton")
                                        // The drawn card as the supporter, its dialog; the story's first chapter, the stage map's dialog.
                                        + Pointed("CardThumbnail(Clone):#1") + Pointed("okBtn") + "waitfor closeButton 30\nwait 0.5\ndump\nclick closeButton\n"
                                        + Tap("Story(Clone)") + Pointed("StagePrefab(Clone)") + "waitfor closeButton 30\nwait 0.5\ndump\nclick closeButton\n"
                                        // The tutorial over, the header's back (the stage map hides the footer): the day's login bonuses, then Home.
                                        + "wait 2\nclick backButton\nwaitfor LoginBonusRootController 30\nwait 1\ndump\n" + Taps("Next", "ok", "Next", "ok")
                                        + "waitfor HomeSceneRootController 30\nwait 2\ndump\nquit\n");
                var dialogs = output.Split("clicked closeButton");
                Assert.Contains("description \"Your new card now supports your leader. Next, the story. Tap Story.\"", dialogs[0]);
                Assert.Contains("description \"Choose a stage and start your story!\"", dialogs[1]);
                var bonus = output.Substring(output.IndexOf("clicked backButton"));
                Assert.Contains("[App/Scenes/LoginBonus/LoginBonusScene]", bonus);
                Assert.Contains("daily(Clone)", bonus);
                home = output.Substring(output.LastIndexOf("[App/Scenes/HomeScene]"));
                Assert.DoesNotContain("Tutorial", home);
                user = global::GameServer.State.Load(Path.Combine(data, "server")).Users.Single();
                Assert.Equal((int)Y3.Tutorial.TutorialState.StageFinished, user.TutorialProgress);
                Assert.False(user.Tutee);
                Assert.Equal(1, user.CheckinDays);

                // A second start the same day opens on Home, the tutorial not started again.
                output = Player.Play(data, Title + "waitfor HomeSceneRootController 30\nwait 2\ndump\nquit\n");
                Assert.Contains("[App/Scenes/HomeScene]", output);
                Assert.DoesNotContain("Tutorial", output);
                Assert.DoesNotContain("LoginBonusScene", output);
                user = global::GameServer.State.Load(Path.Combine(data, "server")).Users.Single();
                Assert.Equal((int)Y3.Tutorial.TutorialState.StageFinished, user.TutorialProgress);
            }
            finally { Directory.Delete(data, true); }
        }
    }
}
