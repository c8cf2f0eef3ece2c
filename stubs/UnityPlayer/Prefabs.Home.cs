// Prefab content of Home's present box and missions: what their prefabs held beyond their components'
// fields (the two-tab dialog's tabs, as its ToggleTab registers them; the mission list's prefabs), as the
// code that reads them shows.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static partial class SceneTable
    {
        static readonly Dictionary<string, Action<Component>> home = new Dictionary<string, Action<Component>>
        {
            // Home's present and mission badges are pictures.
            ["Y3.Home.HomeSceneRootController"] = c =>
            {
                foreach (var badge in new[] { "presentBadge", "missionBadge" }) ((Image)StoryGet(c, badge)).sprite = StoryArt(badge);
            },
            // The two-tab dialog: its left and right buttons are the tabs of its ToggleTab (pages 0 and 1,
            // each with its label), the left one on first.
            ["Y3.UI.DoubleTabDialog"] = c =>
            {
                var tab = (Component)Field(c.GetType(), "toggleTab").GetValue(c);
                for (int i = tab.transform.childCount - 1; i >= 0; i--) UnityEngine.Object.DestroyImmediate(tab.transform.GetChild(i).gameObject);
                var pages = new[] { "leftButton", "rightButton" };
                for (int page = 0; page < pages.Length; page++)
                {
                    var toggle = (Toggle)Field(c.GetType(), pages[page]).GetValue(c);
                    var panel = toggle.transform.parent;
                    toggle.transform.SetParent(tab.transform, false);
                    UnityEngine.Object.DestroyImmediate(panel.gameObject);
                    var y3 = toggle.gameObject.AddComponent(c.GetType().Assembly.GetType("Y3Toggle"));
                    // Its Toggle is the tab's own (Awake takes it); no other toggle lies under the tab.
                    UnityEngine.Object.DestroyImmediate(toggle.transform.Find("TogglePanel").gameObject);
                    Set(y3, "PageNo", page);
                }
                Set(tab, "firstActiveToggle", Field(c.GetType(), "leftButton").GetValue(c));
            },
            // The mission list: a mission, a milestone mark and a reward (in its grid) are prefabs.
            ["MissionBoxView"] = c =>
            {
                foreach (var prefab in new[] { "missionNode", "archivementPointPrefab", "rewardItemPrefab", "rewardContaierPrefab" }) PrefabAsset(c, prefab);
            },
            // A mission: its report and try buttons are prefabs; its gauge shows the progress as a count.
            ["MissionNodeView"] = c =>
            {
                PrefabAsset(c, "rewardButtonPrefab");
                PrefabAsset(c, "tryButtonPrefab");
                var gauge = (Component)Field(c.GetType(), "barGauge").GetValue(c);
                if (Field(gauge.GetType(), "text").GetValue(gauge) == null) Set(gauge, "text", Engine.AddPlaceholderChild(gauge.transform, "text").AddComponent<Text>());
            },
        };
    }
}
