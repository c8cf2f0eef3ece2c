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

        [Fact]
        public void ScenarioLinesReachTheirCommandsAndTheMessageTypesOut()
        {
            // The pane prefab is missing content: a placeholder whose views are blank children.
            ScenarioPane.PaneOriginal = Object.Instantiate(Resources.Load<GameObject>("pane")).GetComponent<ScenarioPane>();
            ScenarioConfig.Instance.auto = true;
            ScenarioConfig.Instance.intervalForAutoWait = 0.05f;
            var ip = new GameObject("scenario").AddComponent<ScenarioInterpreter>();
            ip.Init();
            string finished = null;
            ip.onError += e => Assert.Fail(e);
            ip.onFinish += r => finished = r;
            ip.LoadText("pane_create main 0\npane_select main\nmes hero:Yuna null <b>Hi!</b>\nend done\n");
            ip.Run();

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
