// Prefab content of the debug scenes of a development build: Home's debug battle button, the dummy deck
// select, the debug battle scene's score toggles and its buttons, wired as the Inspector did.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static partial class SceneTable
    {
        static readonly Dictionary<string, Action<Component>> debug = new Dictionary<string, Action<Component>>
        {
            // Home's debug battle (its Battle handler).
            ["Y3.Home.HomeSceneRootController"] = c => Button(c, "Battle", "Battle"),
            // The dummy deck select: the battle's number typed in, its start and retry buttons.
            ["Battle.BattleDummy.BattleDummyController"] = c =>
            {
                ((Button)Field(c.GetType(), "startBtn").GetValue(c)).onClick.AddListener(() => Call(c, "ButtonStartBattle"));
                Button(c, "Retry", "ButtonRetry");
            },
            // The debug battle: the scores it reports (scenario, speed, no injury) and its start, retire and end.
            ["DebugBattleRootController"] = c =>
            {
                Set(c, "toggle", Typed(new[] { "Scenario", "Speed", "NoInjury" }.Select(n =>
                {
                    var t = Engine.AddPlaceholderChild(c.transform, n).AddComponent<Toggle>();
                    t.isOn = true;
                    return (Component)t;
                }).ToList()));
                Set(c, "button", Typed(new[] { ("Start", "StartBattle"), ("Retire", "RetireBattle"), ("End", "EndBattle") }.Select(b =>
                {
                    var button = Label(Engine.AddPlaceholderChild(c.transform, b.Item1), b.Item1).GetComponent<Button>();
                    button.onClick.AddListener(() => Call(c, b.Item2));
                    return (Component)button;
                }).ToList()));
            },
        };
    }
}
