// Prefab and scene content of the story part of the game (chapter select, stage select, supporter and
// deck pick, the scenario view, battle prepare): the pages the story scenes held, which shows first, the
// tabs, buttons and art arrays the Inspector set, as the controllers show them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static partial class SceneTable
    {
        static readonly Dictionary<string, Action<Component>> story = new Dictionary<string, Action<Component>>
        {
            // The chapter pictures, named as GetSprite looks them up (Scenario + the chapter's image_id).
            ["StorySceneController"] = c => Set(c, "story_chapter", Enumerable.Range(1, 9).Select(i => StoryArt("Scenario" + i)).ToArray()),
            // The story scenes' pages (the chapter list, the stage map, the supporter list, the deck), each its scene's first.
            // The stage map's difficulty buttons (normal, hard, extreme; each an ImageSwapper of its state).
            ["SelectStagePage"] = c =>
            {
                StoryPage(c);
                Children(c, "difficultyButton", 3, (b, i) =>
                {
                    b.gameObject.AddComponent(c.GetType().Assembly.GetType("Y3.Utils.ImageSwapper"));
                    Engine.AddPlaceholderChild(b.transform, "label").AddComponent<Text>().text = new[] { "Normal", "Hard", "Extreme" }[i];
                });
                // What sits in what: the difficulty buttons and the star count on their base, the point text on
                // its, the weekday stamina bar on its button, the alert's text in the alert.
                StoryInto(c, "difficultyBase", "starCount");
                foreach (var b in (Button[])StoryGet(c, "difficultyButton")) b.transform.SetParent(((GameObject)StoryGet(c, "difficultyBase")).transform, false);
                StoryInto(c, "pointBase", "pointText");
                StoryInto(c, "staminaDisplayButton", "staminaBar");
                // The weekday stamina's button offers its recovery for gems.
                StoryButton(((Component)StoryGet(c, "staminaDisplayButton")).gameObject, null, c, "ShowRefillStaminaDialog");
                StoryInto(c, "clearAlert", "clearAlertText");
                // The detail button's label (the event's detail or the episode's news, as SetupPanels names it); it opens the episode's details.
                Engine.AddPlaceholderChild(((Component)StoryGet(c, "eventDetailButton")).transform, "label").AddComponent<Text>();
                StoryButton(((Component)StoryGet(c, "eventDetailButton")).gameObject, null, c, "OpenNews");
            },
            // A stage on the map: its kind's icon (a scenario, a battle, a boss, a weekday stage, as SetupWithData
            // picks them) and its stars.
            ["Y3.Entities.QuestComponent"] = c =>
            {
                var kind = (Component)StoryGet(c, "scenarioItem");
                Set(kind, "spriteContainer", new[] { "quest_scenario", "quest_battle", "quest_boss", "quest_daily" }.Select(StoryArt).ToArray());
                kind.GetComponent<Image>().sprite = ((Sprite[])StoryGet(kind, "spriteContainer"))[0];
                Set(Field(c.GetType(), "starItem").GetValue(c), "spriteContainer", new[] { "star1", "star2", "star3" }.Select(StoryArt).ToArray());
            },
            // The stage detail: its three score rewards, the enemies' elements (by Element, 0 none) and the stars.
            ["StageDetailDialog"] = c =>
            {
                StoryParts(c, "rewardItems", 3, null);
                StoryElements(c, "enemyElements");
                Children(c, "starsOverall", 3, (e, i) => Set(e, "spriteContainer", new[] { StoryArt("star_off"), StoryArt("star_on") }));
            },
            // The clear dialog: its three reward slots.
            ["StageClearDialog"] = c => StoryParts(c, "itemReward", 3, null),
            // The supporter list and its stage's enemy elements.
            ["SelectFriendPage"] = c =>
            {
                StoryPage(c);
                StoryElements(c, "enemyElements");
                // The cell the list copies, hidden in the scene.
                ((Component)StoryGet(c, "friendCellPrefab")).gameObject.SetActive(false);
                // The sort dialog (a prefab) and its button, the order's button (labelled with the order) and the reload.
                Prefab(c, "settingViewPrebfab");
                StoryButton(c.gameObject, "Sort", c, "OpenSort");
                var order = Engine.AddPlaceholderChild(c.transform, "Order").AddComponent<Button>();
                Engine.AddPlaceholderChild(order.transform, "label").AddComponent<Y3.UI.ExText>().TextDataId = Y3.Utils.TextData.IDs.Stage_SelecteFriend_Sort_SortAscending;
                order.onClick.AddListener(() => c.GetType().GetMethod("OnChangeSort").Invoke(c, new object[] { order }));
                StoryButton(c.gameObject, "Reload", c, "OnReloadFriend");
            },
            // A supporter: its friend and guest parts, its element (Element less 1), its accessories' slots.
            ["FriendCell"] = c =>
            {
                StoryParts(c, "FriendGuestItem", 2, null);
                Set(StoryGet(c, "elementIcon"), "spriteContainer", Enumerable.Range(1, 5).Select(n => StoryArt("element" + n)).ToArray());
                StoryParts(c, "accessorySlot", 2, null);
            },
            // The deck pick: the stage's enemy elements, the party the pages copy (a prefab), the
            // sortie button, the way to the deck edit, the scenario toggle and the leaders' skill buttons.
            ["DeckSelectPreparePage"] = c =>
            {
                StoryPage(c);
                StoryElements(c, "enemyElements");
                Prefab(c, "prefab");
                StoryButton(((Component)StoryGet(c, "attackButton")).gameObject, null, c, "OnReadyToAttack");
                StoryButton(c.gameObject, "Formation", c, "OnPressChangeFormation");
                StoryButton(c.gameObject, "LeaderSkill", c, "OnPressSkillLeft");
                StoryButton(c.gameObject, "FriendSkill", c, "OnPressSkillRight");
                var m = c.GetType().GetMethod("OnScenarioToggleChange");
                ((Toggle)StoryGet(c, "scenarioToggle")).onValueChanged.AddListener(_ => m.Invoke(c, null));
            },
            // A chapter's two lines telling what opens it (the chapter and the episode to finish), and its lock.
            ["StageComponent"] = c =>
            {
                Children(c, "requirementLabel", 2, null);
                ((Image)StoryGet(c, "requirementItem")).sprite = StoryArt("chapter_lock");
            },
            // The scenario view: no default pane of its own (InitializeScenario makes it from the original pane);
            // a tap on the view goes to the next message; the menu button opens the menu of skip, auto, log,
            // the message window's toggle, the hands-free mode and close; each mode's finish button ends it.
            ["biscuit.Scenario.ScenarioController"] = c =>
            {
                UnityEngine.Object.DestroyImmediate(((Component)StoryGet(c, "defaultPane")).transform.parent.gameObject);
                Set(c, "defaultPane", null);
                StoryButton((GameObject)StoryGet(c, "uiView"), "Next", c, "OnNextAction");
                StoryButton((GameObject)StoryGet(c, "openMenuButton"), null, c, "OnOpenMenu");
                foreach (var (label, method) in new[] { ("Skip", "OnSkip"), ("Auto", "OnAutoModeStart"), ("Log", "OnShowLogWindow"), ("Window", "OnToggleMessageWindow"), ("Drama", "OnDoramaModeStart"), ("Close", "OnHideMenu") })
                    StoryButton((GameObject)StoryGet(c, "menuButtons"), label, c, method);
                StoryButton((GameObject)StoryGet(c, "autoModeFinishButton"), null, c, "OnAutoModeFinish");
                StoryButton((GameObject)StoryGet(c, "doramaModeFinishButton"), null, c, "OnDoramaModeFinish");
                // Shown when asked for: the menu, the modes' end buttons, the message log.
                foreach (var f in new[] { "menuButtons", "autoModeFinishButton", "doramaModeFinishButton" }) ((GameObject)StoryGet(c, f)).SetActive(false);
                ((Component)StoryGet(c, "messageLogView")).gameObject.SetActive(false);
            },
            // The chapter list's two tabs, scenario and event, each wired to its handler.
            ["SelectChapterPage"] = c =>
            {
                StoryPage(c);
                var tab = (Component)Field(c.GetType(), "tabby").GetValue(c);
                for (int i = tab.transform.childCount - 1; i >= 0; i--) UnityEngine.Object.DestroyImmediate(tab.transform.GetChild(i).gameObject);
                Set(tab, "togglePrefabObject", null);
                Set(tab, "firstActiveToggle", null);
                var tabs = new[] { ("Story", "OnChangeToScenario"), ("Event", "OnChangeToEvent") };
                Set(c, "buttons", tabs.Select((t, i) => StoryTab(tab.transform, t.Item1, i, c, t.Item2)).ToArray());
                // The event banner the scroll copies, hidden in the scene.
                ((Component)StoryGet(c, "bannerPrefab")).gameObject.SetActive(false);
            },
        };

        // A story scene's page, the first it shows, in a frame of its own (the object its PageView goes on, the
        // scene's canvas).
        static void StoryPage(Component c)
        {
            Set(c, "isInitialView", true);
            if (c.transform.parent != null) return;
            var frame = new GameObject(c.name + "Panel", typeof(RectTransform), typeof(GraphicRaycaster));
            // Through the page first, so that the frame lands in the page's scene.
            frame.transform.SetParent(c.transform, false);
            frame.transform.SetParent(null, false);
            c.transform.SetParent(frame.transform, false);
        }

        // An array field of parts, each a blank object of the scene (its own fields filled in).
        static void StoryParts(Component c, string field, int count, Action<Component, int> setup)
        {
            var f = Field(c.GetType(), field);
            var e = f.FieldType.GetElementType();
            var a = Array.CreateInstance(e, count);
            for (int i = 0; i < count; i++)
            {
                var go = Engine.AddPlaceholderChild(c.transform, field + (i + 1));
                var part = e == typeof(GameObject) ? null : go.GetComponent(e) ?? go.AddComponent(e);
                setup?.Invoke(part, i);
                a.SetValue(e == typeof(GameObject) ? go : (object)part, i);
            }
            f.SetValue(c, a);
        }

        // Three enemy elements, each an ImageSwapper by Element (0 none).
        static void StoryElements(Component c, string field) =>
            Children(c, field, 3, (e, i) => Set(e, "spriteContainer", Enumerable.Range(0, 6).Select(n => StoryArt("element" + n)).ToArray()));

        static object StoryGet(object o, string field) => Field(o.GetType(), field).GetValue(o);

        // Moves the object of a field under the object of another, as the scene had it.
        static void StoryInto(Component c, string parent, string child)
        {
            var p = StoryGet(c, parent);
            ((Component)StoryGet(c, child)).transform.SetParent(p is GameObject g ? g.transform : ((Component)p).transform, false);
        }

        // A button wired to a method of the component: the object itself, or a labelled child of it.
        static void StoryButton(GameObject at, string label, Component target, string method)
        {
            var go = label == null ? at : Engine.AddPlaceholderChild(at.transform, label);
            if (label != null) Engine.AddPlaceholderChild(go.transform, "label").AddComponent<Text>().text = label;
            var m = target.GetType().GetMethod(method, Type.EmptyTypes);
            (go.GetComponent<Button>() ?? go.AddComponent<Button>()).onClick.AddListener(() => m.Invoke(target, null));
        }

        static Sprite StoryArt(string name)
        {
            var s = (Sprite)Activator.CreateInstance(typeof(Sprite), true);
            s.name = name;
            return s;
        }

        // A tab of a ToggleTab: a labelled toggle (named by its label and "Tab") with its page number, its Y3Toggle's callback wired to the page's method.
        static Toggle StoryTab(Transform tab, string label, int page, Component target, string method)
        {
            var go = Engine.AddPlaceholderChild(tab, label + "Tab");
            var y3 = go.AddComponent(target.GetType().Assembly.GetType("Y3Toggle"));
            Set(y3, "PageNo", page);
            UnityEngine.Object.DestroyImmediate(((Component)Field(y3.GetType(), "Toggle").GetValue(y3)).transform.parent.gameObject);
            Set(y3, "Toggle", go.GetComponent<Toggle>());
            var text = Engine.AddPlaceholderChild(go.transform, "label").AddComponent<Text>();
            text.text = label;
            Set(y3, "title", text);
            var m = target.GetType().GetMethod(method, new[] { typeof(bool) });
            ((Toggle.ToggleEvent)Field(y3.GetType(), "Callback").GetValue(y3)).AddListener(on => m.Invoke(target, new object[] { on }));
            return go.GetComponent<Toggle>();
        }
    }
}
