// Prefab and scene content of the menu (the menu scene's pages: the top page and its links, the profile,
// the system settings, the support and web pages, the transfer password) and of the title's sub-menu and
// account transfer menu: the pages, which shows first, and the buttons and page links the Inspector set.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static partial class SceneTable
    {
        static readonly Dictionary<string, Action<Component>> menu = new Dictionary<string, Action<Component>>
        {
            // The menu's pages: the top page first; its links open the profile, the settings, the support
            // page (whose links open the web page on an article) and the transfer page, friends (a scene) and the title.
            ["MenuSceneController"] = c =>
            {
                var top = Page(c.transform, "MenuTopPage", "Top", true);
                var web = Page(c.transform, "WebPage", "Web", false);
                var support = Page(c.transform, "SupportPage", "Support", false);
                foreach (var (label, article) in new[] { ("Contact us", "inquiry"), ("Terms of use", "terms") })
                    Set(PageLink(support, web, label), "targetUrlLabel", article);
                foreach (var (label, page) in new[] { ("Profile", "ProfilePage"), ("Settings", "SystemPage"), ("Transfer", "TransferPage") })
                    PageLink(top, Page(c.transform, page, label, false), label);
                PageLink(top, support, "Support");
                var friends = Label(Engine.AddPlaceholderChild(top.transform, "Friends"), "Friends").AddComponent(Game("Y3.Scene.SceneButton"));
                Set(friends, "sceneName", Game("Y3.Scene.ScenePathList").GetField("Friend").GetValue(null));
                Label(Engine.AddPlaceholderChild(top.transform, "Title"), "Title").GetComponent<Button>().onClick.AddListener(() => Call(c, "ReturnToTitle"));
            },
            ["MenuTopPage"] = c => ((Button)Field(c.GetType(), "achivementButton").GetValue(c)).onClick.AddListener(() => Call(c, "OnClickAchievement")),
            // A profile shows the leader and supporter (pictures, rarities, names and levels) and two accessories.
            ["FriendProfile"] = c =>
            {
                Children(c, "characterName", 4, null); Children(c, "rarityIcon", 4, null); Children(c, "characterlevel", 4, null);
                Children(c, "mainSubImage", 2, null);
                Set(c, "accessorySlot", Typed(new List<Component> { Made(c.transform, Game("DRAVILOR.Deck.DeckSlot"), "accessory1"), Made(c.transform, Game("DRAVILOR.Deck.DeckSlot"), "accessory2") }));
                Fresh(c, "supporterSlot");
                // As a dialog (a friend's profile), its close button cancels it.
                ((Component)Field(c.GetType(), "close").GetValue(c)).gameObject.AddComponent<ModalComponent>().ComponentDismiss = ModalComponent.ComponentDissmissEnum.Cancel;
            },
            // The settings: three volumes (each with its three volume pictures), the push toggle, and the
            // default, cancel and save buttons.
            ["SystemPage"] = c =>
            {
                Button(c, "Default", "OnDefault"); Button(c, "Cancel", "OnCancel"); Button(c, "Save", "OnSave");
            },
            ["SoundSettingItem"] = c => Children(c, "volumeImage", 3, null),
            ["TransferPage"] = c => { Button(c, "Publish", "OnPublish"); Button(c, "Close", "OnClose"); },
            // The support dialog's close button is the dialog's cancel part.
            ["DRAVILOR.UI.SupportWebViewDialog"] = c => ((Button)Field(c.GetType(), "closeButton").GetValue(c)).onClick.AddListener(() =>
            {
                var cancel = c.transform.Find("cancel");
                if (cancel != null) UnityEngine.EventSystems.EventSystem.Click(cancel.gameObject);
            }),
            // The title's account transfer menu and sub-menu.
            ["InheritedMenu"] = c => { Button(c, "InheritedExecute", "InheritedAction"); Button(c, "InheritedClose", "CloseAction"); },
            ["TitleSubMenu"] = c =>
            {
                Button(c, "Information", "InformationAction"); Button(c, "Inquiry", "InquiryAction");
                Button(c, "CacheDelete", "CacheDeleteAction"); Button(c, "SubMenuClose", "CloseAction");
            },
        };

        // A button of a page that switches to another page, labelled.
        static Component PageLink(Component from, Component to, string label)
        {
            var go = new GameObject(label, typeof(RectTransform));
            go.transform.SetParent(from.transform, false);
            var link = go.AddComponent(Game("Y3.View.PageViewButton"));
            Engine.AddPlaceholderChild(go.transform, "label").AddComponent<Text>().text = label;
            Set(link, "selfPage", from);
            Set(link, "targetPage", to);
            return link;
        }
    }
}
