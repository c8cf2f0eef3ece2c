// Prefab content of the gacha and the shops: what their scenes and prefabs held beyond their
// components' fields (the tabs and containers a dictionary names, a button's labels, Inspector-wired
// clicks), as the code that reads them shows.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static partial class SceneTable
    {
        static readonly Dictionary<string, Action<Component>> shop = new Dictionary<string, Action<Component>>
        {
            // The gacha top: a tab and a container for each kind a player draws from. The containers
            // come before the manager in the scene: they have woken (and know their kind) when it hides them.
            ["DRAVILOR.Gacha.Top.ContainerManager"] = c =>
            {
                var assembly = c.GetType().Assembly;
                foreach (var kind in new[] { "Friend", "Billing" })
                {
                    var tab = Child<TabButton>(c, kind + "Tab");
                    tab.targetGraphic = Child<Image>(tab, "selected");
                    Dict(c, "tabButtons", Enum.Parse(assembly.GetType("DRAVILOR.Gacha.Kind"), kind), tab);
                    var container = Engine.AddPlaceholderChild(c.transform.parent, kind.ToLower() + "Container")
                        .AddComponent(assembly.GetType("DRAVILOR.Gacha.Top." + kind + "Container"));
                    container.transform.SetAsFirstSibling();
                    Dict(c, "containers", Enum.Parse(assembly.GetType("DRAVILOR.Gacha.Kind"), kind), container);
                }
            },
            // A container's draw button and ticket row are prefabs; a ticket's name is on its button.
            ["DRAVILOR.Gacha.Top.BillingContainer"] = DrawPrefabs,
            ["DRAVILOR.Gacha.Top.FriendContainer"] = DrawPrefabs,
            ["DRAVILOR.Gacha.GachaTicketView"] = c => OnButton(c, "titleTxt", "button"),
            // A draw button: its label for each kind of draw and its price or days left for each display.
            ["DRAVILOR.Gacha.Top.GachaPlayButtonView"] = c =>
            {
                var button = Child<Button>(c, "button");
                Set(c, "background", button.targetGraphic = Child<Image>(button, "background"));
                var type = c.GetType();
                // The code writes the single and multi labels; the daily and ticket ones are fixed.
                foreach (var (text, fixedText) in new[] { ("Single", ""), ("Multi", ""), ("Daily", "Once a day"), ("Ticket", "Use a ticket") })
                {
                    var label = Child<Text>(button, text.ToLower() + "Label");
                    label.text = fixedText;
                    Dict(c, "gachaTextDict", Enum.Parse(type.GetNestedType("TextType"), text), label);
                }
                foreach (var display in Enum.GetNames(type.GetNestedType("DisplayType")))
                {
                    var view = Engine.AddPlaceholderChild(button.transform, display.ToLower() + "Count").AddComponent(type.Assembly.GetType("CountDisplayView"));
                    Set(view, "text", Child<Text>(view, "count"));
                    Dict(c, "countDisplayDict", Enum.Parse(type.GetNestedType("DisplayType"), display), view);
                }
            },
            // The draw's show. Its animator controller and clips are art that isn't here, and the stand-in
            // animator moves between no states; the code decides a tap by the current clip's name, so the
            // animator stays in the result stage's clip: each tap ends one prize's show, the last one goes
            // on to the result. The effect sets the code indexes hold one object a rarity or a prize.
            ["GachaAnimationController"] = c =>
            {
                c.gameObject.AddComponent<Animator>().Play("GachaAnimation_3-1_1_ani");
                foreach (var (field, count) in new[] { ("flowerPieceSet", 10), ("charaBirthPar", 4), ("resultSSREffect", 2), ("godTreeRareEffect", 2) })
                    Set(c, field, Enumerable.Range(1, count).Select(i => Engine.AddPlaceholderChild(c.transform, field + i)).ToArray());
                Set(c, "charaBodyMaterial", Enumerable.Range(1, 4).Select(i => new Material(Shader.Find("")) { name = "charaBodyMaterial" + i }).ToArray());
            },
            // The draw's result: a prize's thumbnail is a prefab.
            ["GachaResultController"] = c => { PrefabAsset(c, "cardThumbnail"); PrefabAsset(c, "accessoryThumbnail"); },
            // The card auto-combine shown over a draw's result: its own camera, a flower and a burst for each
            // rarity, slots for the accessories it gives, and a tap that goes on to the next card.
            ["CardAutoCombineController"] = c =>
            {
                Child<Camera>(c, "camera");
                foreach (var (field, count) in new[] { ("charaBackFlower", 4), ("kakuseiBurst", 4), ("getElementIconRoot", 4) })
                    Set(c, field, Enumerable.Range(1, count).Select(i => Engine.AddPlaceholderChild(c.transform, field + i)).ToArray());
                Button(c, "Next", "NextPage");
            },
            // The gyuki's one mesh has two materials, its eyes and its mouth.
            ["GyukiController"] = c => ((Renderer)Field(c.GetType(), "gyukiSmr").GetValue(c)).materials =
                new[] { new Material(Shader.Find("")) { name = "eye" }, new Material(Shader.Find("")) { name = "mouth" } },
            // The point shop: the product lists are prefabs; the tabs are toggles in a group, each wired to
            // the method that shows its list or sub-scene (4 and 5 are the in-app purchase and the billing
            // point services, as OnLoaded numbers them). Nothing here has room items (DataStore.RoomItemData
            // is never loaded; the room is Home), so the room tab is hidden. The shop unloads its tabs' scenes and
            // itself (autoUnloadScene off), opened from the header or the footer.
            ["DRAVILOR.Shop.ShopSceneRootController"] = c =>
            {
                ((Y3.Scene.SceneRootController)c).autoUnloadScene = false;
                foreach (var list in new[] { "buyItemListPrefab", "buyAccessoryListPrefab", "buyCardListPrefab", "buyRoomItemListPrefab" }) PrefabAsset(c, list);
                var group = Child<ToggleGroup>(c, "tabs");
                var buttons = (System.Collections.IList)Field(c.GetType(), "buttons").GetValue(c);
                foreach (var (name, scene, method) in new[] { ("ItemsTab", "", "ShowItemScene"), ("AccessoriesTab", "", "ShowShopAccessoryItemScene"),
                    ("CardsTab", "", "ShowShopCard"), ("RoomTab", "", "ShowRoomItemScene"), ("GemsTab", "App/Scenes/Shop/ShopIABItemScene", "ShowIABItemScene"),
                    ("ServicesTab", "App/Scenes/Shop/ShopAccountingItemScene", "ShowAccountingItemScene") })
                {
                    var toggle = Child<Toggle>(group, name);
                    toggle.group = group;
                    var show = c.GetType().GetMethod(method);
                    toggle.onValueChanged.AddListener(_ => show.Invoke(c, new object[] { toggle }));
                    var item = Activator.CreateInstance(buttons.GetType().GetGenericArguments()[0]);
                    Set(item, "scenePath", scene);
                    Set(item, "button", toggle);
                    buttons.Add(item);
                    toggle.gameObject.SetActive(name != "RoomTab");
                }
            },
            // A product list: its confirm popup, buy button and page marks are prefabs.
            ["DRAVILOR.Shop.BuyItemListView"] = ProductList,
            ["DRAVILOR.Shop.BuyRoomItemListView"] = ProductList,
            ["Y3.Shop.BuyAccessoryListView"] = ProductList,
            ["Y3.Shop.BuyCardItemListView"] = ProductList,
            // A product: a tap on it (its name is on its button) opens the confirm popup.
            ["DRAVILOR.Shop.BuyItemButton"] = c => OnButton(c, "txtName"),
            ["DRAVILOR.Shop.BuyRoomItemButton"] = c => OnButton(c, "txtName"),
            ["Y3.Shop.BuyAccessoryButton"] = c => OnButton(c, "txtName"),
            ["Y3.Shop.BuyCardButton"] = c => OnButton(c, "txtName"),
            // A confirm popup's buy buttons are labelled by text id (the buy-all one formats it with the count).
            ["DRAVILOR.Shop.ConfirmBuyItemPopupView"] = BuyLabels,
            ["Y3.Shop.ConfirmBuyAccessoryPopupView"] = BuyLabels,
            ["Y3.Shop.ConfirmBuyCardPopupView"] = BuyLabels,
            // The billing point services: their popups are prefabs; each button shows its label.
            ["Y3.Shop.AccountingItemRootController"] = c =>
            {
                foreach (var popup in new[] { "confirmRecoverStaminaPopupObj", "confirmIncreaseBoxPopupObj", "popupStatsObj" }) PrefabAsset(c, popup);
                foreach (var (button, label) in new[] { ("btnRecoverStamina", Y3.Utils.TextData.IDs.Shop_BuyRecoverStamina),
                    ("btnBoxUpperLimit", Y3.Utils.TextData.IDs.Shop_BuyBoxUpperLimit), ("btnPossessionAccountingItem", Y3.Utils.TextData.IDs.BillingItem) })
                    Label((Component)Field(c.GetType(), button).GetValue(c), "label", label);
            },
            // The in-app purchase: a pack's button and the birthdate popup are prefabs; a pack's points are on its button.
            ["IABSceneRootController"] = c => { PrefabAsset(c, "IABItemBuyButtonPrefab"); PrefabAsset(c, "confirmUserAgePopupPrefab"); },
            ["BuyIABItemButton"] = c => OnButton(c, "txtNumber"),
            // A badge's count (one made below the placeholders' depth has none yet).
            ["CounterBadge"] = c => { if (Field(c.GetType(), "text").GetValue(c) == null) Set(c, "text", Child<Text>(c, "text")); },
        };

        static void DrawPrefabs(Component c)
        {
            PrefabAsset(c, "buttonsPrefabs");
            PrefabAsset(c, "ticketPrefab");
        }

        static void ProductList(Component c)
        {
            foreach (var prefab in new[] { "confirmPopupObj", "buyButtonObj", "pagenationPrefab" }) PrefabAsset(c, prefab);
        }

        // A product's text (in its panel) sits on its buy button.
        static void OnButton(Component c, string text, string buttonField = "btnBuy")
        {
            var label = (Component)Field(c.GetType(), text).GetValue(c);
            var button = (Component)Field(c.GetType(), buttonField).GetValue(c);
            if (label && button) label.transform.parent.SetParent(button.transform, false);
        }

        static void BuyLabels(Component c)
        {
            foreach (var (field, id) in new[] { ("buyButton", Y3.Utils.TextData.IDs.Shop_Buy1Item), ("buyMaxButton", Y3.Utils.TextData.IDs.Shop_Num) })
            {
                var submit = (DRAVILOR.Shop.SubmitButton)Field(c.GetType(), field).GetValue(c);
                if (submit && submit.button) submit.title = Label(submit.button, "title", id);
            }
        }

        // A label in the Inspector: a text of the game's text table.
        static Y3.UI.ExText Label(Component c, string name, Y3.Utils.TextData.IDs id)
        {
            var label = Child<Y3.UI.ExText>(c, name);
            label.TextDataId = id;
            return label;
        }

        // A field that names a prefab: the prefab (one for all who name it) in place of the blank scene object.
        static Component PrefabAsset(Component c, string field)
        {
            var f = Field(c.GetType(), field);
            if (f.GetValue(c) is Component old && old && old.transform.parent?.name == field + "Panel") UnityEngine.Object.DestroyImmediate(old.transform.parent.gameObject);
            var prefab = (Component)Resources.Load("Prefabs/" + f.FieldType.Name, f.FieldType);
            f.SetValue(c, prefab);
            return prefab;
        }

        // A new child of the component's object carrying a T.
        static T Child<T>(Component c, string name) where T : Component => Engine.AddPlaceholderChild(c.transform, name).AddComponent<T>();

        // Adds an entry to a serialized dictionary field (a SerializableDictionaryBase).
        static void Dict(Component c, string field, object key, object value)
        {
            var dict = Field(c.GetType(), field).GetValue(c);
            dict.GetType().GetMethod("Add", new[] { key.GetType(), Field(c.GetType(), field).FieldType.BaseType.GetGenericArguments()[1] }).Invoke(dict, new[] { key, value });
        }
    }
}
