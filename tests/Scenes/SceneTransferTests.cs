/*
 * Checks SceneTransfer against scenes registered with Engine.AddScene, each given a path, an index
 * and root components. The constructor resets the engine, the loaded scenes and the history before
 * every test, since xUnit builds a new instance per test and this state is shared. Loaded lists
 * the names of the loaded scenes in load order. Showing accepts only that exact list, and only
 * while no transfer is running, so a test can wait on it with Engine.RunUntil.
 */
using System.Linq;
using Battle.BattleResult;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Y3.Scene;

namespace Tests.Scenes
{
    public class SceneTransferTests
    {
        const string Home = "App/Scenes/HomeScene", Story = "App/Scenes/Story/StoryScene", Card = "App/Scenes/Card/CardScene";

        public SceneTransferTests()
        {
            Engine.Reset();
            SceneTransfer.KillAll();
            SceneTransfer.ClearHistory();
            // As the start scene does: the buttons play their sounds.
            Y3.Sound.Conductor.Initialize();
        }

        static string[] Loaded() => Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name).ToArray();

        static bool Showing(params string[] scenes) => !SceneTransfer.SceneIsTransferring && Loaded().SequenceEqual(scenes);

        [Fact]
        public void ASingleLoadHandsItsDataToTheSceneAndBackReturnsThroughTheHistory()
        {
            // Home, Story and Card get only root controllers. The terminator gets
            // BattleTerminatorSceneCtlr, and the 5-second limit below leaves room for its
            // two-second delay.
            Engine.AddScene("App/Scenes/Battle/BattleTerminatorScene", 33, typeof(BattleTerminatorSceneCtlr));
            Engine.AddScene(Home, 6, typeof(SceneRootController));
            Engine.AddScene(Story, 8, typeof(SceneRootController));
            Engine.AddScene(Card, 9, typeof(SceneRootController));

            // The terminator goes on, two seconds after its OnLoaded, to the path it was handed.
            SceneTransfer.LoadSceneSingle("App/Scenes/Battle/BattleTerminatorScene", null, Card);
            Assert.True(Engine.RunUntil(() => Showing(Card), 5));
            // History lists the newest entry first: Card on Story on Home, although only Card was
            // asked for.
            Assert.Equal(new[] { Card, Story, Home }, SceneTransfer.History.Select(h => h.scenePath));

            SceneTransfer.Back();
            Assert.True(Engine.RunUntil(() => Showing(Story), 2));
            SceneTransfer.Back();
            Assert.True(Engine.RunUntil(() => Showing(Home), 2));
            // A Back with only Home in the history leaves Home loaded. Running 0.2 seconds lets
            // any transfer that had begun show up in the loaded list.
            SceneTransfer.Back();
            Engine.Run(0.2f);
            Assert.Equal(new[] { Home }, Loaded());
        }

        [Fact]
        public void AFooterButtonOpensItsSceneInPlaceOfThePageAndTheBackButtonReturns()
        {
            // Each SceneObject's Setup configures its component once it is added: the button's
            // target scene or shortcut, and the object name that GameObject.Find looks for.
            Engine.AddScene(Home, 6, new SceneObject(typeof(SceneRootController)),
                new SceneObject(typeof(SceneButton)) { Setup = c => { ((SceneButton)c).sceneName = Story; c.name = "toStory"; } });
            Engine.AddScene(Story, 8, new SceneObject(typeof(SceneRootController)),
                new SceneObject(typeof(SceneButton)) { Setup = c => { ((SceneButton)c).sortcuts = ScenePathList.ShortCuts.Back; c.name = "back"; } });
            SceneTransfer.LoadSceneSingle(Home);
            Assert.True(Engine.RunUntil(() => Showing(Home), 2));
            // One more frame lets the new scene's components run Start before the button is
            // clicked.
            Engine.Frame();

            Assert.True(EventSystem.Click(GameObject.Find("toStory")));
            Assert.True(Engine.RunUntil(() => Showing(Story), 2));
            Assert.Equal(new[] { Story, Home }, SceneTransfer.History.Select(h => h.scenePath));
            // A footer button opens its scene additively over Home, and the history's newest entry
            // records that mode.
            Assert.Equal(LoadSceneMode.Additive, SceneTransfer.History.Peek().mode);

            Engine.Frame();
            Assert.True(EventSystem.Click(GameObject.Find("back")));
            Assert.True(Engine.RunUntil(() => Showing(Home), 2));
            Assert.Equal(new[] { Home }, SceneTransfer.History.Select(h => h.scenePath));
        }
    }
}
