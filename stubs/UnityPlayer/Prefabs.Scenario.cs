// Prefab content of the scenario view's parts (biscuit/Prefab/ScenarioView) beyond what Prefabs.Story.cs
// gives it: the message log's close button and its cell template, the message window's parts, as the Inspector held them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityPlayer
{
    public static partial class SceneTable
    {
        static readonly Dictionary<string, Action<Component>> scenario = new Dictionary<string, Action<Component>>
        {
            // The message log: its cell is a template (AddMessageLog shows each copy), its close button
            // ends the log and lets the script go on.
            ["biscuit.Scenario.UI.MessageLogView"] = c =>
            {
                ((Component)StoryGet(c, "cellOriginal")).gameObject.SetActive(false);
                StoryButton(c.gameObject, "Close", c, "OnClose");
            },
            // A pane's message window holds its text and the speaker's name (it hides and shows them).
            ["biscuit.Scenario.Common.ScenarioPane"] = c =>
            {
                StoryInto(c, "messageCanvas", "messageViewText");
                StoryInto(c, "messageCanvas", "actorNameView");
            },
        };
    }
}
