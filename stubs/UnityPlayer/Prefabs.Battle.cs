// Prefab and scene content of the battle part of the game (prepare, the battle scene, its results): the
// background's sprite that the stage's replaces, the ability areas under their controller, a character's
// search areas, the buttons the Inspector wired, as the battle's controllers use them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static partial class SceneTable
    {
        static readonly Dictionary<string, Action<Component>> battle = new Dictionary<string, Action<Component>>
        {
            // The background's sprite, which the stage's replaces, and the three ability areas as children of their controller.
            ["Battle.BattleMain.BattleMainSceneController"] = c =>
            {
                var field = (Component)StoryGet(c, "fieldManager");
                var bg = (Component)StoryGet(field, "BGAnimator");
                bg.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Textures/BattleTemp/bg/btl_bg_00");
                // The background shakes when an enemy reaches the tree.
                bg.gameObject.AddComponent(c.GetType().Assembly.GetType("BGSoundWaveToggle"));
                var areas = (Component)StoryGet(c, "battleAbilityAreaCtr");
                foreach (var area in areas.GetComponentsInChildren(c.GetType().Assembly.GetType("Battle.BattleMain.BattleAbilityArea"), true)) area.transform.SetParent(areas.transform);
                // The scene's camera is orthographic and sized by the battle's camera scaler.
                Engine.Post(() =>
                {
                    var camera = c.gameObject.scene.GetRootGameObjects().SelectMany(g => g.GetComponents<Camera>()).First();
                    camera.orthographic = true;
                    camera.gameObject.AddComponent(c.GetType().Assembly.GetType("BattleCameraScaller"));
                });
                // The announcements (the battle's start, a boss) are off until shown; each one's animation turns it off at its end.
                foreach (var cutIn in new[] { "AnnounceCutInBattleStart", "AnnounceCutInBossBattle", "AnnounceCutInBossVertexBattle" })
                {
                    var go = (GameObject)StoryGet(c, cutIn);
                    go.SetActive(false);
                    go.AddComponent<BattleAnimationEnd>();
                }
            },
            // The warnings of an enemy coming, one a lane.
            // The pause and speed buttons call the battle's controller.
            ["Battle.BattleMain.BattleUI"] = c =>
            {
                Set(c, "enemyEmergenceAnime", BattleSlots(c, "enemyEmergence", 3).Select(g => g.AddComponent<Animator>()).ToList());
                var game = c.GetType().Assembly.GetType("Battle.BattleMain.BattleMainSceneController");
                foreach (var (button, method) in new[] { ("pauseBtn", "ButtonPause"), ("speedUpBtn", "ToggleGameSpeed") })
                    ((Button)StoryGet(c, button)).onClick.AddListener(() => game.GetMethod(method).Invoke(game.GetProperty("GameController").GetValue(null), null));
            },
            // An HP bar's colours, one set for each attribute (red, blue, green, yellow, purple).
            ["Battle.BattleMain.HpBarController"] = c =>
            {
                var set = Field(c.GetType(), "colors").FieldType.GetGenericArguments()[0];
                var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(set));
                foreach (var color in new[] { Color.red, Color.blue, Color.green, Color.yellow, Color.magenta })
                {
                    var one = Activator.CreateInstance(set);
                    Set(one, "Border", color);
                    Set(one, "Gauge", color);
                    list.Add(one);
                }
                Set(c, "colors", list);
            },
            // The win result: its three pairs' panels, the five places of the winners' models, a tap that ends the battle,
            // the supporter panel's button that asks the supporter to be friends.
            ["Battle.BattleResult.BattleResultWinController"] = c =>
            {
                Button(c, "Next", "OnBattleEnd");
                StoryButton(((Component)StoryGet(StoryGet(c, "friendResultCtr"), "requestButton")).gameObject, null, c, "OnFriendRequestSend");
            },
            // The lose result's choices: fight again, back to the story, or to the club (the cards).
            ["Battle.BattleResult.BattleResultLoseController"] = c =>
            {
                foreach (var (button, method) in new[] { ("Retry", "OnRetryBattle"), ("Return", "OnGotoStory"), ("Club", "OnGotoClub") })
                    StoryButton((GameObject)StoryGet(c, "buttons"), button, c, method);
            },
            // The supporter panel's card is a card thumbnail made from the thumbnails' prefab.
            ["Battle.BattleResult.UI.BattleResultFriendCharacterInfo"] = c => Prefab(c, "cardThumbnailPrefab", CardThumbnail.prefabPath),
            ["Battle.BattleResult.UI.BattleResultTeamPanelController"] = c =>
            {
                var list = (System.Collections.IList)Activator.CreateInstance(Field(c.GetType(), "pairs").FieldType);
                var pair = (Component)Resources.Load("Prefabs/Battle/BattleResult/PairPanel", Field(c.GetType(), "pairs").FieldType.GetGenericArguments()[0]);
                for (int i = 0; i < 3; i++) list.Add(((GameObject)UnityEngine.Object.Instantiate(pair.gameObject, c.transform)).GetComponent(pair.GetType()));
                Set(c, "pairs", list);
            },
            ["BattleWinAnimationController"] = c => Set(c, "charaModelRoot", BattleSlots(c, "charaModelRoot", 5).ToArray()),
            // A result's figure shows its number as it is; a dropped item has its three rarity stars.
            ["Battle.BattleResult.UI.FormatText"] = c => Set(c, "formatStr", "{0}"),
            ["Battle.BattleResult.UI.BattleResultTreasureItemInfo"] = c => Set(c, "stars", BattleSlots(c, "star", 3)),
            // The skill gauge's ten pieces and the skill buttons' four places (a pair's order).
            ["SAGaugeManager"] = c => Set(c, "piecePositions", BattleSlots(c, "piece", 10).Select(g => g.transform).ToArray()),
            ["SAButtonContainer"] = c =>
            {
                Set(c, "saButtonPos", BattleSlots(c, "saButtonPos", 4));
                Prefab(c, "buttonPrefab", "Prefabs/Battle/SAButton");
            },
            // A skill button: a frame for each of the five attributes, a piece for each cost of one to five.
            ["SAButtonManager"] = c =>
            {
                Art(c, "frameSprites", 5);
                Set(c, "SAConsumedPieces", BattleSlots(c, "SAConsumedPiece", 5).ToArray());
            },
            // The skill experience drop: a root for each of its four sizes.
            ["SkillExpDropController"] = c => Set(c, "roots", BattleSlots(c, "root", 4).ToArray()),
            // A damage number: a text for each digit, each in a holder of its own.
            ["Battle.BattleMain.DamageCounter"] = c => Set(c, "texts", BattleSlots(c, "digit", 5).Select(d =>
            {
                var text = new GameObject("text", typeof(RectTransform)).AddComponent<Text>();
                text.transform.SetParent(d.transform, false);
                return text;
            }).ToList()),
            // A character's view is the one on its own object (it finds its character beside it).
            ["Battle.BattleMain.PlayerChara"] = c => BattleBeside(c, "view"),
            // A character's and an enemy's search areas: one set of move and attack areas for each attack type (none, short, middle, long).
            ["PlayerCharaSearchAreaController"] = c => BattleAreas(c, "PlayerCharaSearchArea", "PlayerCharaSearchAttackArea", -1),
            ["EnemySearchAreaController"] = c => BattleAreas(c, "EnemySearchArea", "EnemySearchAttackArea", 1),
            // An enemy's view sits right under it (it finds its enemy as its parent); it has attacked no one yet.
            ["Battle.BattleMain.Enemy"] = c =>
            {
                var view = (Component)StoryGet(c, "view");
                var panel = view.transform.parent;
                view.transform.SetParent(c.transform, false);
                UnityEngine.Object.DestroyImmediate(panel.gameObject);
                BattleNone(c, "LastAttackChara");
            },
        };

        // What the battle's bundles held: the characters' base animator controller has nine motions (idle,
        // run, attack and damage both ways, and dying), which each character's own override.
        static readonly Dictionary<string, Action<UnityEngine.Object>> battleAssets = new Dictionary<string, Action<UnityEngine.Object>>
        {
            ["BattleCharacterAnimatorBase.controller"] = a => Art(a, "m_Clips", 9),
            // A cell of the battle's grid is a trigger as big as the cell (2.4 wide, a lane 1.44 high).
            ["Prefabs/Battle/BattleMain/GridPos"] = a =>
            {
                var cell = ((GameObject)a).AddComponent<BoxCollider2D>();
                cell.isTrigger = true;
                cell.size = new Vector2(2.4f, 1.44f);
            },
        };

        // An animation that turns its object off when it ends (two seconds after the object is shown).
        sealed class BattleAnimationEnd : MonoBehaviour
        {
            float shown;
            void OnEnable() => shown = Time.time;
            void Update() { if (Time.time - shown >= 2f) gameObject.SetActive(false); }
        }

        // A field that the prefab pointed at a component on the object itself, not at a child of its own.
        static void BattleBeside(Component c, string field)
        {
            var child = (Component)StoryGet(c, field);
            UnityEngine.Object.DestroyImmediate(child.transform.parent.gameObject);
            Set(c, field, c.GetComponent(Field(c.GetType(), field).FieldType));
        }

        // Places that a prefab laid out as its children.
        static List<GameObject> BattleSlots(Component c, string name, int count) => Enumerable.Range(0, count).Select(i =>
        {
            var go = new GameObject(name + i, typeof(RectTransform));
            go.transform.SetParent(c.transform, false);
            return go;
        }).ToList();

        // Each set's areas are triggers: the move area a circle, the attack area a lane-high band reaching
        // one, two or three cells ahead (a character faces the enemies' side, an enemy the tree's); type 0
        // (none) reaches around it.
        static void BattleAreas(Component c, string move, string attack, float ahead)
        {
            var set = Field(c.GetType(), "searcheAreas").FieldType.GetGenericArguments()[0];
            var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(set));
            for (int i = 0; i < 4; i++)
            {
                var s = Activator.CreateInstance(set);
                var m = BattleArea(c, "move" + i, move);
                var circle = m.gameObject.AddComponent<CircleCollider2D>();
                circle.isTrigger = true;
                circle.radius = 2.4f;
                Set(s, "Move", m);
                var a = BattleArea(c, "attack" + i, attack);
                if (i == 0) a.gameObject.AddComponent<CircleCollider2D>().radius = 2.4f;
                else
                {
                    var band = a.gameObject.AddComponent<BoxCollider2D>();
                    band.size = new Vector2(1.2f + 2.4f * i, 1f);
                    band.offset = new Vector2(ahead * band.size.x / 2, 0);
                }
                a.GetComponent<Collider2D>().isTrigger = true;
                Set(s, "Attack", a);
                // Off until the owner picks its set.
                m.gameObject.SetActive(false);
                a.gameObject.SetActive(false);
                list.Add(s);
            }
            Set(c, "searcheAreas", list);
        }

        // A reference the prefab left empty.
        static void BattleNone(Component c, string field)
        {
            UnityEngine.Object.DestroyImmediate(((Component)StoryGet(c, field)).transform.parent.gameObject);
            Set(c, field, null);
        }

        static Component BattleArea(Component parent, string name, string type)
        {
            var go = new GameObject(name, typeof(SpriteRenderer));
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent(parent.GetType().Assembly.GetType(type));
        }

        // A pair's special attack: its button's flick, the skill gauge and info, the skill's areas, its cut-in and
        // cutscene, an enemy's skill cut-in; the background's shakes end as their clips do.
        static readonly Dictionary<string, Action<Component>> battleSkills = new Dictionary<string, Action<Component>>
        {
            // Each shake, sound wave and quake of the background goes back to idling at its end.
            ["Battle.BattleMain.BattleMainSceneController"] = c => ClipAnimator((Component)StoryGet(StoryGet(c, "fieldManager"), "BGAnimator"), null,
                new[] { "Idling", "IsShakeL", "IsShakeM", "IsShakeS", "IsSoundWave", "IsQuake" }
                    .Select(n => n == "Idling" ? ClipOf(n, 0f) : ClipOf(n, 0.5f, (0.5f, "OnIdle", null))).ToArray()),
            // The skill info sits above the skill buttons (a flick up from a button ends on it).
            ["Battle.BattleMain.BattleUI"] = c => ((Component)StoryGet(c, "saInfo")).transform.parent.localPosition = new Vector3(0, 5, 0),
            // A skill button's event trigger: the press starts the flick, the drag moves it, letting go ends it.
            ["SAButtonManager"] = c => c.gameObject.AddComponent<SAButtonTrigger>(),
            // A gauge piece's image that its charge fills.
            ["SAGaugePieceManager"] = c => Set(c, "chargingFill", BattleSlots(c, "chargingFill", 1)[0].AddComponent<Image>()),
            // The skill info's comment scrolls in its scroller.
            ["SAInfoManager"] = c => Set(StoryGet(c, "commentScroller"), "content", ((Component)StoryGet(c, "SAComment")).gameObject),
            // A skill's rectangle area: its object is the one its size scales, a trigger of that size; the template is off.
            ["Battle.BattleMain.SkillSearchAreaLine"] = c =>
            {
                if (StoryGet(c, "lineObj") is GameObject line) UnityEngine.Object.DestroyImmediate(line.transform.parent.gameObject);
                Set(c, "lineObj", c.gameObject);
                c.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
                c.gameObject.SetActive(false);
            },
        };

        static readonly Dictionary<string, Action<UnityEngine.Object>> battleSkillAssets = new Dictionary<string, Action<UnityEngine.Object>>
        {
            // A skill's cut-in: its clip starts the skill's cutscene at 1 s and ends the cut-in at 1.5 s.
            ["Effects/Prefabs/Battle_Screen_Common_001"] = a => BattleClip(((GameObject)a).AddComponent<BattleCutinController>(), 1.5f,
                (1f, "OnCutscene", null), (1.5f, "OnDestroy", null)),
            // An enemy's skill cut-in ends itself at 1.5 s.
            ["Effects/Prefabs/Battle_Screen_Common_003"] = a => BattleClip(((GameObject)a).AddComponent<BattleEnemyCutinController>(), 1.5f,
                (1.5f, "OnDestroyAnimation", null)),
        };

        // A skill cutscene of each character (its number): the character's model plays its skill motion and the
        // cutscene's sound at 0.5 s, and the cutscene ends at 2 s.
        static readonly Dictionary<string, Action<UnityEngine.Object>> battleCutscenes = Enumerable.Range(1, 5).ToDictionary(
            i => $"Effects/Prefabs/Battle_Screen_Cutscene_{i:000}", i => (Action<UnityEngine.Object>)(a =>
            {
                var cutscene = ((GameObject)a).AddComponent<SkillCutsceneController>();
                cutscene.CharacterID = i;
                cutscene.gameObject.AddComponent<Battle.BattleMain.BattleAnimePlaySound>();
                BattleClip(cutscene, 2f, (0.5f, "CharacterModelAnimatorTrigger", "skill"), (0.5f, "PlayDirect", "battle_se_068"), (2f, "SelfDestroyer", null));
            }));

        // An animator on the component's object whose one state is a clip of that length with these events.
        static void BattleClip(Component c, float length, params (float time, string function, string arg)[] events) =>
            ClipAnimator(c, null, ClipOf(c.GetType().Name, length, events));

        // The skill button's event trigger (pointer down, drag, pointer up to its manager's OnDragStart, OnDrag, OnDragEnd).
        sealed class SAButtonTrigger : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IDragHandler,
            UnityEngine.EventSystems.IPointerUpHandler
        {
            public void OnPointerDown(UnityEngine.EventSystems.PointerEventData e) => GetComponent<SAButtonManager>().OnDragStart(e);
            public void OnDrag(UnityEngine.EventSystems.PointerEventData e) => GetComponent<SAButtonManager>().OnDrag(e);
            public void OnPointerUp(UnityEngine.EventSystems.PointerEventData e) => GetComponent<SAButtonManager>().OnDragEnd(e);
        }

        // The win result's rewards: its panels are off until it plays them, and the clips whose events its
        // steps wait on end by telling their object (the winners' animation turns the page; the team and
        // reward panels, a pair's rank bonus and a clear bonus star, shown on "Show", end their show); the
        // supporter panel's cancel button; a tap on the rank-up panel goes on.
        static readonly Dictionary<string, Action<Component>> battleRewards = new Dictionary<string, Action<Component>>
        {
            ["Battle.BattleResult.BattleResultWinController"] = c =>
            {
                foreach (var panel in new[] { "teamResultCtr", "itemResultCtr", "rankupResultCtr", "friendResultCtr" }) ((Component)StoryGet(c, panel)).gameObject.SetActive(false);
                StoryButton(((Component)StoryGet(c, "friendResultCtr")).gameObject, "Cancel", c, "OnFriendRequestCancel");
                var rankup = (Component)StoryGet(c, "rankupResultCtr");
                StoryButton(rankup.gameObject, null, rankup, "OnNext");
            },
            ["BattleWinAnimationController"] = c => ClipAnimator(c, null, ClipOf("Win", 4f, (4f, "NextPage", null))),
            ["Battle.BattleResult.UI.BattleResultTeamPanelController"] = c => ClipAnimator(c, "animator", ClipOf("Show", 1f, (1f, "OnShowAnimationFinish", null))),
            ["Battle.BattleResult.UI.BattleResultRankBonusInfo"] = c => ClipAnimator(c, "anime", ClipOf("Show", 1f, (1f, "OnAnimationFinish", null))),
            ["Battle.BattleResult.UI.BattleResultClearBonusInfo"] = c => ClipAnimator(c, "anime", ClipOf("Hide", 0f), ClipOf("Show", 0.5f, (0.5f, "OnShowAnimationFinish", null))),
            // The reward panel's drop is a template, off, that holds its script; a drop's thumbnails are their prefabs.
            ["Battle.BattleResult.UI.BattleResultItemPanelController"] = c =>
            {
                ClipAnimator(c, "animator", ClipOf("Show", 1f, (1f, "OnShowAnimationFinish", null)));
                var item = (GameObject)StoryGet(c, "itemPrefab");
                item.SetActive(false);
                item.AddComponent(Game("Battle.BattleResult.UI.BattleResultTreasureItemInfo"));
            },
            ["Battle.BattleResult.UI.BattleResultTreasureItemInfo"] = c =>
            {
                Prefab(c, "cardThumbPrefab", CardThumbnail.prefabPath);
                Prefab(c, "accessoryThumbPrefab", AccessoryThumbnail.prefabPath);
                Prefab(c, "enhancementThumbPrefab", EnhancementItemThumbnail.prefabPath);
                Prefab(c, "itemThumbPrefab", ItemThumbnail.prefabPath);
            },
        };

        // The field's items: a pair meets one with its ItemHitCollider, a trigger about its feet, and an item
        // with its own trigger, a child that tells the item who touched it.
        static readonly Dictionary<string, Action<UnityEngine.Object>> battleItems = new Dictionary<string, Action<UnityEngine.Object>>
        {
            ["Prefabs/Battle/BattleMain/PlayerPair"] = a => BattleTrigger((GameObject)a, "ItemHitCollider"),
            ["Prefabs/Battle/BattleMain/BattleItem"] = a =>
                BattleTrigger((GameObject)a, "collider").AddComponent(Game("Battle.BattleMain.BattleItemColliderController")),
        };

        // An item's look (its effect, Battle_Common_Common_005 to 011) stays until its "disappears" clip, whose
        // end removes it.
        static readonly Dictionary<string, Action<UnityEngine.Object>> battleItemLooks = Enumerable.Range(5, 7).ToDictionary(
            n => "Effects/Prefabs/Battle_Common_Common_" + n.ToString("000"), n => (Action<UnityEngine.Object>)(a =>
                ClipAnimator(((GameObject)a).AddComponent(Game("BattleItemController")), null,
                    ClipOf("idle", 0f), ClipOf("disappears", 0.5f, (0.5f, "OnDestroy", null)))));

        // A child of the prefab that is a trigger circle of radius 0.6 (two meet within half a cell).
        static GameObject BattleTrigger(GameObject parent, string name)
        {
            var go = Engine.AddPlaceholderChild(parent.transform, name);
            var circle = go.AddComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = 0.6f;
            return go;
        }
    }
}
