// Prefab content of the start of the game (the splash, the download): the splash's panels, which of
// them it shows in turn, and their pictures.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static partial class SceneTable
    {
        static readonly Dictionary<string, Action<Component>> start = new Dictionary<string, Action<Component>>
        {
            // The splash: its container holds a panel each (two logos, the text, the update and the
            // maintenance notices), which the splash shows and hides itself (they are no pages); the logos
            // and the text are shown in turn.
            ["SplashSceneController"] = c =>
            {
                var container = ((GameObject)Field(c.GetType(), "panelContainer").GetValue(c)).transform;
                foreach (Transform old in container) UnityEngine.Object.DestroyImmediate(old.gameObject);
                Component Panel(string type, string name)
                {
                    var panel = Engine.AddPlaceholderChild(container, name).AddComponent(Game(type));
                    Set(panel, "pagingEnable", false);
                    return panel;
                }
                var shown = new List<Component>();
                foreach (var logo in new[] { "Logo1", "Logo2" })
                {
                    var panel = Panel("SplashBasePanel", logo);
                    Engine.AddPlaceholderChild(panel.transform, "logo").AddComponent<Image>().sprite = StoryArt(logo.ToLowerInvariant());
                    shown.Add(panel);
                }
                shown.Add(Panel("SplashTextPanel", "Text"));
                Panel("SplashUpdatePanel", "Update");
                Panel("SplashMentePanel", "Mente");
                Set(c, "panels", Typed(shown));
            },
        };
    }
}
