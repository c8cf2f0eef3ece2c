using System.Collections.Generic;
using System.Linq;
using biscuit.Scenario;
using biscuit.Scenario.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Scenario
{
    public class ScenarioInterpreterTests
    {
        public ScenarioInterpreterTests() { Engine.Reset(); }

        // The scenario's files: no actor but "plain" has a model, whose description names no motions, and the
        // previous scenario voices a line without the optional fourth argument.
        class Loader : DefaultDataLoader, IDataLoader
        {
            public new string LoadIgnoreText(string path, bool cache = false) => null;
            public new string LoadLive2DModelJson(string path, bool cache = false) =>
                path == "plain/model.json" ? "{\"model\":\"plain.moc\",\"textures\":[]}" : null;
            public new byte[] LoadLive2DMocData(string path, bool cache = false) => new byte[0];
            public new string LoadScenarioText(string path, bool cache = false) => "voice_play hero v001\nmes hero v002 Hello\n";
            public new Sprite LoadTransCharacterImage(string path, bool cache = false) => null;
        }

        string finished;

        // The pane (its prefab is missing content: a placeholder whose views are blank children) and the scenario's
        // files, then an interpreter that runs the text; a script error fails the test.
        ScenarioInterpreter Run(string text)
        {
            ScenarioPane.PaneOriginal = Object.Instantiate(Resources.Load<GameObject>("pane")).GetComponent<ScenarioPane>();
            DataLoader.SetLoader(new Loader());
            var ip = new GameObject("scenario").AddComponent<ScenarioInterpreter>();
            ip.Init();
            ip.onError += e => Assert.Fail(e);
            ip.onFinish += r => finished = r;
            ip.LoadText(text);
            ip.Run();
            return ip;
        }

        [Fact]
        public void APreloadSkipsAMissingModelAndALogLoadTakesAVoiceWithoutItsOptionalArgument()
        {
            var ip = Run("pane_create main 0\npane_select main\nauto_load\nlog_message_load prev\nend done\nactor ghost\nactor plain\n");

            Assert.True(Engine.RunUntil(() => finished != null, 5));
            Assert.Equal("done", finished);
            Assert.Equal("Hello", ip.currentPane.MessageLog.Single().Message);
        }

        [Fact]
        public void AnActorMovesForItsOwnTimeAndAnEntityIsDeletedOrHiddenByItsInstanceName()
        {
            // The move to three position units takes the fifth of a second it is given; the effects are named apart from
            // their prefab, and one is deleted and one hidden by that name.
            var ip = Run("pane_create main 0\npane_select main\nactor plain 0 0 0\nactor_move plain 3 0.2 true\n"
                + "transform_prefab fx:kept 0 false\ntransform_prefab fx:gone 0 false\ntransform_prefab fx:hidden 0 false\ndel fx:gone\ntransform_prefab_hide hidden\nend done\n");

            Assert.True(Engine.RunUntil(() => finished != null, 5));
            Assert.InRange(Time.time, 0.2f, 1f);
            Assert.NotNull(ip.currentPane.FindEntity("kept"));
            Assert.Null(ip.currentPane.FindEntity("gone"));
            Assert.Null(ip.currentPane.FindEntity("hidden"));
        }

        [Fact]
        public void ScenarioLinesReachTheirCommandsAndTheMessageTypesOut()
        {
            ScenarioConfig.Instance.auto = true;
            ScenarioConfig.Instance.intervalForAutoWait = 0.05f;
            var ip = Run("pane_create main 0\npane_select main\nmes hero:Yuna null <b>Hi!</b>\nend done\n");

            Assert.Equal("Pane: main", ip.currentPane.name);
            Assert.Same(ip.pane["main"], ip.currentPane);
            var log = ip.currentPane.MessageLog.Single();
            Assert.Equal(("Yuna", "Hi!"), (log.ActorName, log.Message));

            // The script waits for the message to type out; auto mode then goes on.
            var shown = new List<string>();
            var text = ip.currentPane.GetComponentsInChildren<Text>(true);
            Assert.True(Engine.RunUntil(() =>
            {
                foreach (var t in text) if (t.text != "" && !shown.Contains(t.text)) shown.Add(t.text);
                return finished != null;
            }, 5));
            Assert.Equal("done", finished);
            // The name view, then the message a character at a time with its tag kept closed.
            Assert.Equal(new[] { "Yuna", "<b>H</b>", "<b>Hi</b>", "<b>Hi!</b>" }, shown);
        }
    }
}
