// Prefab content of the card part of the game (the hero hub, card list, enhancement, evolution, deck,
// accessories, items): the pages the scenes held, which of them shows first, and the buttons and page
// links the Inspector set.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static partial class SceneTable
    {
        static readonly Dictionary<string, Action<Component>> cards = new Dictionary<string, Action<Component>>
        {
            // The hero hub: a Top page whose buttons (buttonBase, in the order the tutorial points at
            // them) open the card list, the deck, enhancement, evolution, accessories, and the item page.
            ["Y3.Card.CardSceneRootController"] = c =>
            {
                var top = Page(c.transform, "Y3.View.BaseView", "Top", true);
                var buttons = (RectTransform)Field(c.GetType(), "buttonBase").GetValue(c);
                buttons.parent.SetParent(top.transform, false);
                foreach (var s in new[] { "CardList", "Deck", "CardEnhancement", "CardEvolution", "Accessory" }) SceneButton(buttons, s);
                var item = Page(c.transform, "Y3.Card.ItemPage", "Item", false);
                var link = Label(Engine.AddPlaceholderChild(buttons, "Item"), "Item").AddComponent(Game("Y3.Card.PageButton"));
                Set(link, "page", item);
            },
            // The card list: one page, the cards in List mode (a tap opens the card's detail).
            ["Y3.Card.Evolution.CardListSceneRootController"] = c =>
            {
                var list = Page(c.transform, "Y3.Card.Enhancement.SelectCardPage", "List", true);
                Set(list, "cardDisplayMode", Enum.Parse(Game("CardThumbnail+DisplayMode"), "List"));
            },
            // Enhancement: the cards (Enhancement mode) first, a tap on one leads to its items, a pick of
            // one to how many to use; the effect is made from its own prefab.
            ["Y3.Card.CardEnhancementSceneRootController"] = c =>
            {
                var cards = (Component)Field(c.GetType(), "selectCardPage").GetValue(c);
                Set(cards, "isInitialView", true);
                Set(cards, "cardDisplayMode", Enum.Parse(Game("CardThumbnail+DisplayMode"), "Enhancement"));
                var items = Link(cards, "nextPage", (Component)Field(c.GetType(), "selectItemPage").GetValue(c));
                Link(Link(items, "nextPage", (Component)Field(c.GetType(), "itemSettingPage").GetValue(c)), "nextPage", null);
                Prefab(c, "effectPrefab");
            },
            // An item to pick for the card: the whole cell is its toggle.
            ["DRAVILOR.Card.Enhancement.SelectItemPage"] = c =>
            {
                var cell = Prefab(c, "enhanceItmPrefab", "Layouts/Prefabs/Card/SelectItemCell");
                if (cell.GetComponents<Toggle>().Length > 0) return;
                Drop(cell, "toggle");
                Set(cell, "toggle", cell.gameObject.AddComponent<Toggle>());
            },
            // The confirmation and the result are dialogs of their own prefabs.
            ["Y3.Card.Enhancement.ItemSettingPage"] = c => { Prefab(c, "confirmPrefab"); Prefab(c, "resultModal", "Layouts/Prefabs/Card/EnhancementResult"); },
            // The enhancement's cutscene: its clip has the eater speak two seconds in.
            ["CardPowerUpController"] = c => { Objects(c, "successEffect", 2); ClipAnimator(c, null, ClipOf("CardPowerUp", 3f, (2f, "Voice2On", null))); },
            // The accessory enhancement's effect: its clip has the character speak a second in.
            ["AccesoryEffectController"] = c => ClipAnimator(c, null, ClipOf("ElementPowerUp", 3.5f, (1f, "VoiceOn", null))),
            // The card auto-combine over a draw's result: its clip (and each replay's, for the next card) goes on to the
            // skip state at its end.
            ["CardAutoCombineController"] = c => ClipAnimator(c, null, ClipOf("CardAutoCombine", 2f, (2f, "AimationTriggerSkip", null)),
                ClipOf("skip", 0f), ClipOf("replay", 2f, (2f, "AimationTriggerSkip", null))),
            ["Y3.Card.Enhancement.CardInfoView"] = c => { Fresh(c, "expFill"); Fresh(c, "arrows"); Fresh(c, "elementImg"); },
            // Evolution: the cards in Evolution mode (those that can evolve stand out).
            ["DRAVILOR.Card.Evolution.CardEvolutionSceneRootController"] = c =>
            {
                var cards = (Component)Field(c.GetType(), "selectCardPage").GetValue(c);
                Set(cards, "isInitialView", true);
                Set(cards, "cardDisplayMode", Enum.Parse(Game("CardThumbnail+DisplayMode"), "Evolution"));
                Link(cards, "nextPage", null);
            },
            // The evolution's before and after (four evolution stars), its materials (three) and their counts.
            ["Y3.Card.Evolution.CardInfoDisplay"] = EvolutionStars,
            // The result's timeline calls back a second in (the new slot's unlock starts); each support slot has its
            // unlock effect, hidden until then, whose clip opens the slot and then goes on.
            ["Y3.Card.Evolution.ResultCardInfoDisplay"] = c =>
            {
                EvolutionStars(c); Children(c, "evoIconFlash", 4, null);
                ClipAnimator((Component)StoryGet(c, "timelineCallback"), null, ClipOf("EvolutionResult", 1.5f, (1f, "TimeLineCallbacker", null)));
                foreach (Transform slot in Part((Component)StoryGet(c, "supportSlotDisplay"), "SlotContainer"))
                {
                    var unlock = new GameObject("unlock", typeof(RectTransform));
                    unlock.transform.SetParent(slot, false);
                    unlock.AddComponent<UnlockEffect>();
                    ClipAnimator(unlock.transform, null, ClipOf("SlotUnlock", 1f, (0.5f, "UnlockEvent", null), (1f, "NextEvent", null)));
                    unlock.SetActive(false);
                }
            },
            // Its submit and cancel are the dialog's success and cancel buttons.
            ["Y3.Card.Evolution.ConfirmPage"] = c =>
            {
                Under(Part(c, "itemCountDisplayContainer"), Game("ItemCountDisplay"), "material", 3);
                foreach (var (field, part) in new[] { ("submit", "success"), ("cancel", "cancel") })
                    if (c.transform.Find(part) is Transform t) Link(c, field, t.GetComponent<Button>());
            },
            ["Y3.Card.Evolution.ConfirmEvolutionContent"] = c => Under(Part(c, "itemCountDisplayContainer"), Game("ItemCountDisplay"), "material", 3),
            ["ItemCountDisplay"] = c => Art(c, "sprites", 2),
            ["Y3.Utils.ImageSwapper"] = c => Art(c, "spriteContainer", 5),
            // The evolution's cutscene: four rank marks (as many ranks at most); its animator plays the first clip, lights the new
            // rank, plays the second clip and at its end lets a tap leave (MotionEnd).
            ["EvolutionAnimationContoller"] = c =>
            {
                foreach (var f in new[] { "evoRankMarkFrame", "evoRankMarkEffect", "evoRankMarkImage" }) Objects(c, f, 4);
                Set(c, "evoRankMax", 4);
                var animator = c.gameObject.AddComponent<Animator>();
                c.gameObject.AddComponent<Timeline>().Steps = new (float, Action)[]
                {
                    (0f, () => animator.Play("EvolutionAnimationScene_ani_1")),
                    (1f, () => Call(c, "EvoRankEffectStart")),
                    (1.5f, () => animator.Play("EvolutionAnimationScene_ani_2")),
                    (2.5f, () => Call(c, "MotionEnd")),
                };
            },
            // Decks: the deck list (a page of pairs for each deck) first, a pair's edit next; the list's
            // auto formation and edit buttons and the edit's back button were wired in the scene.
            ["Y3.Deck.DeckRootController"] = c =>
            {
                var list = Page(c.transform, "Y3.Deck.DeckListPage", "DeckList", true);
                Link(list, "nextPage", Page(c.transform, "Y3.Deck.SelectPairPage", "SelectPair", false));
            },
            ["Y3.Deck.DeckListPage"] = c =>
            {
                Prefab(c, "partyPrefab");
                var auto = (Button)Field(c.GetType(), "autoButton").GetValue(c);
                if (auto) auto.onClick.AddListener(() => Call(c, "AutoFormation"));
                Button(c, "Edit", "EditFormation");
            },
            // The edit's back button; its supporter panel's OK saves and its cancel goes back.
            ["Y3.Deck.SelectPairPage"] = c =>
            {
                Button(c, "Back", "Back");
                var supporter = (Component)Field(c.GetType(), "supporterChangeScript").GetValue(c);
                if (!supporter) return;
                ((Button)Field(supporter.GetType(), "okBtn").GetValue(supporter)).onClick.AddListener(() => Call(c, "Submit"));
                ((Button)Field(supporter.GetType(), "cancelBtn").GetValue(supporter)).onClick.AddListener(() => Call(c, "Back"));
            },
            // The supporter panel's rows: the supporter and the two accessories.
            ["DRAVILOR.Deck.DeckChangeSupporter"] = c =>
            {
                var types = new[] { "SUPPORTER", "ACC_1", "ACC_2" };
                var keys = Array.CreateInstance(Game("Y3.Deck.DeckConstants+SlotType"), types.Length);
                var rows = Array.CreateInstance(Game("DRAVILOR.Deck.DeckSupportComponent"), types.Length);
                for (int i = 0; i < types.Length; i++)
                {
                    keys.SetValue(Enum.Parse(keys.GetType().GetElementType(), types[i]), i);
                    rows.SetValue(Made(c.transform, rows.GetType().GetElementType(), types[i]), i);
                }
                var slots = Field(c.GetType(), "slots").GetValue(c);
                Set(slots, "_keys", keys);
                Set(slots, "_values", rows);
                ((ISerializationCallbackReceiver)slots).OnAfterDeserialize();
                Link(c, "selectedSlot", null);
            },
            ["EditMainUnit"] = c => Fresh(c, "mainSlot"),
            ["Y3.Deck.PartyListView"] = c => Set(c, "slots", Typed(Under(c.transform, Game("Y3.Deck.DeckPairView"), "pair", 3))),
            ["DRAVILOR.Deck.DeckSlot"] = c => Prefab(c, "prefab", "Layouts/Prefabs/Deck/SlotThumbnail"),
            ["PageScroll"] = c => Fresh(c, "scrollRect"),
            // The item list: a page holding the list, its tabs (materials, enhancement items, the rest)
            // and rows made from prefabs, each row's whole cell its button.
            ["Y3.Itemlist.ItemListSceneRootController"] = c =>
                Made(Page(c.transform, "Y3.View.BaseView", "ItemList", true).transform, Game("Y3.Itemlist.ItemListView"), "itemList"),
            ["Y3.Itemlist.ItemListView"] = c =>
            {
                foreach (var (field, path) in new[] { ("enhanceItmPrefab", "EnhancementItemCell"), ("miscItemPrefab", "MiscItemCell") })
                {
                    var cell = Prefab(c, field, "Layouts/Prefabs/Item/" + path);
                    if (cell.GetComponents<Button>().Length > 0) continue;
                    Drop(cell, "button");
                    Set(cell, "button", cell.gameObject.AddComponent<Button>());
                }
                Prefab(c, "evoItmPrefab", "Layouts/Prefabs/Item/EvolutionItemCell");
            },
            // A card or accessory list: its view, and its thumbnails made from a prefab.
            ["CardThumbListController"] = ThumbList,
            ["AccessoryThumbnailListController"] = ThumbList,
            ["Y3.Deck.DeckAccessoryThumbnailListController"] = ThumbList,
            // An accessory's thumbnail: art by element (5) and rarity (4).
            ["AccessoryThumbnail"] = c => { Art(c, "elementIcons", 5); Art(c, "frameImgs", 4); Art(c, "bgImgs", 4); },
            // A list's view: the sort and filter dialog and its rows and buttons are prefabs; a menu button
            // or toggle shows its label on itself, a toggle's background is its picture.
            ["Y3.View.Thumb.ThumbnailListView"] = c => Prefab(c, "settingViewPrebfab"),
            ["Y3.View.Thumb.SettingView"] = c => { Prefab(c, "sortComponentPrefab"); Prefab(c, "sortButtonPrefab"); },
            ["Y3.View.Thumb.MenuButton"] = c => LabelOn(c, "button"),
            ["Y3.View.Thumb.SortButton"] = MenuToggle,
            ["Y3.View.Thumb.FilterButton"] = MenuToggle,
            // A card's thumbnail: art by element (5) and rarity (4), four star backgrounds, three stars.
            ["CardThumbnail"] = c =>
            {
                Art(c, "elementIcons", 5); Art(c, "frameImgs", 4);
                Children(c, "evoltionBgs", 4, null); Children(c, "evoltionIcons", 3, null);
            },
            // A card's detail: element art, the support slots (a unit slot and three accessory slots, art
            // before and after evolution), the leader, active and support skills, four evolution stars and
            // the accessories the four evolutions give.
            ["Y3.Card.CardDetailImage"] = c => Art(c, "elemets", 5),
            ["Y3.Card.SupportSlotDisplay"] = c =>
            {
                Art(c, "UnitSlotSprite", 2); Art(c, "AccessorySlotSprite", 2);
                Under(((Component)Field(c.GetType(), "SlotContainer").GetValue(c))?.transform, typeof(Image), "slot", 4);
            },
            ["Y3.Card.CardDetailView"] = c =>
            {
                foreach (var skill in Under(Part(c, "skillContainer"), Game("SkillInfoDisplay"), "skill", 3)) skill.gameObject.AddComponent<Button>();
                foreach (var star in Under(Part(c, "evolutionIconDisplay"), typeof(Toggle), "star", 4)) { }
                foreach (var reward in Under(Part(c, "getAccessoryContainer"), Game("Y3.Card.GetAccessoryDisplay"), "reward", 4)) reward.gameObject.AddComponent<Button>();
            },
            ["SkillInfoDisplay"] = c => { Art(c, "iconSprite", 3); Art(c, "bordSprite", 3); },
        };

        static void ThumbList(Component c) { Fresh(c, "view"); Prefab(c, "thumbnailPrefab"); }

        static void EvolutionStars(Component c) => Under(Part(c, "evolIconContainer"), typeof(Toggle), "star", 4);

        static void Call(Component c, string method) =>
            c.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Invoke(c, null);

        // The card part's prefabs by path.
        static readonly Dictionary<string, Action<UnityEngine.Object>> cardAssets = new Dictionary<string, Action<UnityEngine.Object>>
        {
            // Auto formation asks what to put first: the parameters (0) or an element (1-5), each a button
            // that closes the dialog with success.
            ["Layouts/Prefabs/Modal/Card/ConfirmAutoFormation"] = o =>
            {
                var labels = new[] { "Parameter", "Red", "Blue", "Green", "Yellow", "Violet" };
                for (int i = 0; i < labels.Length; i++)
                {
                    var choice = Label(Engine.AddPlaceholderChild(((GameObject)o).transform, i.ToString()), labels[i]).AddComponent<ModalComponent>();
                    choice.ComponentDismiss = ModalComponent.ComponentDissmissEnum.Success;
                }
            },
        };

        static Type Game(string type) => typeof(SceneBuildIndex).Assembly.GetType(type);

        // A page of a scene: a BaseView by its id in a frame of its own, shown first or not, leading to
        // no next page until linked.
        static Component Page(Transform parent, string type, string id, bool initial)
        {
            var frame = new GameObject(id + "Panel", typeof(RectTransform));
            frame.transform.SetParent(parent, false);
            var page = Engine.AddPlaceholderChild(frame.transform, id).AddComponent(Game(type));
            Set(page, "isInitialView", initial);
            if (Field(page.GetType(), "nextPage") != null) Link(page, "nextPage", null);
            return page;
        }

        // A button that loads a shortcut's scene, labelled with its display name.
        static Component SceneButton(Transform parent, string shortcut)
        {
            var cut = Enum.Parse(Game("Y3.Scene.ScenePathList+ShortCuts"), shortcut);
            var go = Label(Engine.AddPlaceholderChild(parent, shortcut), (string)Game("Y3.Scene.ScenePathList").GetMethod("GetDisplayName", new[] { cut.GetType() }).Invoke(null, new[] { cut }));
            var b = go.AddComponent(Game("Y3.Scene.SceneButton"));
            Set(b, "sortcuts", cut);
            Set(b, "sceneName", Game("Y3.Scene.ScenePathList").GetMethod("GetScenePath").Invoke(null, new[] { cut }));
            return b;
        }

        static Transform Part(Component c, string field) => ((Component)Field(c.GetType(), field).GetValue(c))?.transform;

        // A list of components as an array of their type, for an array field.
        static Array Typed(List<Component> parts)
        {
            var a = Array.CreateInstance(parts.Count > 0 ? parts[0].GetType() : typeof(Component), parts.Count);
            for (int i = 0; i < parts.Count; i++) a.SetValue(parts[i], i);
            return a;
        }

        // Children of a part that hold a component each (rows, slots, stars), numbered from 1; those
        // there already are kept.
        static List<Component> Under(Transform parent, Type type, string name, int count)
        {
            var made = new List<Component>();
            for (int i = 1; parent != null && i <= count; i++)
            {
                Transform child = null;
                foreach (Transform t in parent) if (t.name == name + i) child = t;
                made.Add((child ? child.gameObject : Engine.AddPlaceholderChild(parent, name + i)).GetComponent(type));
            }
            return made;
        }

        // A page's link to another page (nextPage), in place of the blank page made for it.
        static Component Link(Component page, string field, Component target)
        {
            Drop(page, field);
            Set(page, field, target);
            return target;
        }

        // Takes away the blank object made for a field, with its panel.
        static void Drop(Component c, string field)
        {
            var old = Field(c.GetType(), field).GetValue(c) switch { Component part => part ? part.gameObject : null, GameObject go => go, _ => null };
            if (old && old.transform.parent != null && old.transform.parent.name == field + "Panel") UnityEngine.Object.DestroyImmediate(old.transform.parent.gameObject);
        }

        // An array of objects (effects shown one or another), each a blank child.
        static void Objects(Component c, string field, int count)
        {
            var a = new GameObject[count];
            for (int i = 0; i < count; i++) a[i] = Engine.AddPlaceholderChild(c.transform, field + i);
            Set(c, field, a);
        }

        // A part made with its own fields filled (in a plain holder, so the placeholders' depth starts again).
        static Component Made(Transform parent, Type type, string name)
        {
            var holder = new GameObject(name + "Panel", typeof(RectTransform));
            holder.transform.SetParent(parent, false);
            return Engine.AddPlaceholderChild(holder.transform, name).GetComponent(type);
        }

        // A field whose object the placeholders left unfilled for depth: an object made anew, whose own
        // fields are filled.
        static Component Fresh(Component c, string field)
        {
            var f = Field(c.GetType(), field);
            Drop(c, field);
            var part = Made(c.transform, f.FieldType, field);
            f.SetValue(c, part);
            return part;
        }

        // A field that refers to a prefab: a prefab of the field's type (one for all who name it, or the
        // one at the path), in place of the blank scene object.
        static Component Prefab(Component c, string field, string path = null)
        {
            var f = Field(c.GetType(), field);
            Drop(c, field);
            var prefab = Resources.Load(path ?? "Prefabs/" + f.FieldType.Name, f.FieldType);
            f.SetValue(c, prefab);
            return prefab as Component;
        }

        static void MenuToggle(Component c)
        {
            var toggle = (Toggle)LabelOn(c, "toggle");
            if (toggle) toggle.targetGraphic = Engine.AddPlaceholderChild(toggle.transform, "background").AddComponent<Image>();
        }

        // Puts the typeText label of a menu button or toggle on its control, where a click by its text finds it.
        static Component LabelOn(Component c, string control)
        {
            var target = (Component)Field(c.GetType(), control).GetValue(c);
            var label = (Component)Field(c.GetType(), "typeText").GetValue(c);
            if (target && label) label.transform.SetParent(target.transform, false);
            return target;
        }

        static GameObject Label(GameObject go, string text)
        {
            go.AddComponent<Button>();
            Engine.AddPlaceholderChild(go.transform, "label").AddComponent<Text>().text = text;
            return go;
        }
    }

    // A scene's animation as its Animator would run it: each step (a clip started, an animation event
    // sent) at its time, in seconds after the object starts.
    public sealed class Timeline : MonoBehaviour
    {
        public (float at, Action step)[] Steps = new (float, Action)[0];
        float start;
        int next;

        void Start() => start = Time.time;

        void Update()
        {
            while (next < Steps.Length && Time.time - start >= Steps[next].at) Steps[next++].step();
        }
    }
}
