// Prefab content of the start of the game (the splash, the download): the splash's panels, which of
// them it shows in turn, and their pictures; the download's tip cards, their words and the mascot.
using System;
using System.Collections.Generic;
using System.Linq;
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
            // The download's tips: a canvas that the scene's camera (orthographic) shows, scaled to the screen as
            // Unity scales a camera's canvas; the mascot on it, and the first two cards (tips 1 and 2, the second
            // waiting to the right) made from the card prefab, each with its words on its message.
            ["TipsBackscreenManager"] = c =>
            {
                c.transform.localScale = Vector3.one * (2 * 5f / Screen.height);
                Engine.Post(() => c.gameObject.scene.GetRootGameObjects().SelectMany(g => g.GetComponents<Camera>()).First().orthographic = true);
                var gyuki = (GameObject)StoryGet(c, "gyuki");
                gyuki.transform.localPosition = new Vector3(-300, -250);
                gyuki.AddComponent<Image>().sprite = StoryArt("gyuki");
                gyuki.AddComponent<Animator>();
                var trigger = gyuki.AddComponent<BoxCollider2D>();
                trigger.isTrigger = true;
                trigger.size = new Vector2(120, 120);
                gyuki.AddComponent<DownloadGyukiController>();
                Prefab(c, "tipBSPrefab", "Prefabs/Download/TipBS");
                foreach (var n in new[] { 3, 5, 7 }) Prefab(c, $"jerky{n}Word", $"Prefabs/Download/Jerky{n}Word");
                var words = new[] { 3, 5, 7 }.Select(n => (GameObject)StoryGet(c, $"jerky{n}Word")).ToArray();
                foreach (var (field, id) in new[] { ("topSlide", 1), ("nextSlide", 2) })
                {
                    Drop(c, field);
                    var card = UnityEngine.Object.Instantiate((GameObject)StoryGet(c, "tipBSPrefab"), c.transform, false);
                    card.name = "tipBS#" + id;
                    card.transform.localPosition = new Vector3(2000 * (id - 1), 0);
                    var tip = card.GetComponent<TipsBackscreenController>();
                    Set(tip, "gyuki", gyuki);
                    Set(tip, "characterID", (long)id);
                    foreach (var jerky in JerkyData.GetJerkies(id))
                    {
                        var word = UnityEngine.Object.Instantiate(words[(int)jerky.Type], tip.transform.Find("Message"), false);
                        word.name = words[(int)jerky.Type].name;
                        word.transform.localPosition = jerky.Position;
                    }
                    Set(c, field, card);
                }
            },
            // A card: its picture, name and message are its own children (the manager finds them by name).
            ["TipsBackscreenController"] = c =>
            {
                foreach (var (field, child) in new[] { ("character", "character"), ("name", "Name"), ("message", "Message") })
                {
                    var part = (Component)StoryGet(c, field);
                    var panel = part.transform.parent;
                    part.transform.SetParent(c.transform, false);
                    part.name = child;
                    UnityEngine.Object.DestroyImmediate(panel.gameObject);
                }
                Drop(c, "gyuki");
                Set(c, "gyuki", null);
            },
            // The mascot's level-up effect is a prefab.
            ["DownloadGyukiController"] = c => Prefab(c, "levelupEffect", "Prefabs/Download/LevelupEffect"),
        };

        // The card prefab carries its card; a word prefab its picture, its collider (the size of its 3, 5 or 7
        // letters) on a kinematic body (words touch the mascot's trigger, not each other), and its script.
        static readonly Dictionary<string, Action<UnityEngine.Object>> startAssets = new Dictionary<string, Action<UnityEngine.Object>>
        {
            ["Prefabs/Download/TipBS"] = a => ((GameObject)a).AddComponent<TipsBackscreenController>(),
            ["Prefabs/Download/Jerky3Word"] = a => Word((GameObject)a, 3),
            ["Prefabs/Download/Jerky5Word"] = a => Word((GameObject)a, 5),
            ["Prefabs/Download/Jerky7Word"] = a => Word((GameObject)a, 7),
        };

        static void Word(GameObject word, int letters)
        {
            word.AddComponent<RawImage>();
            word.AddComponent<BoxCollider2D>().size = new Vector2(30 * letters, 30);
            word.AddComponent<Rigidbody2D>().isKinematic = true;
            word.AddComponent<Jerky>();
        }
    }
}
