// Prefab and scene content of friends (the friend scene's pages: the list of friends or requests, the
// search by code and its result; the tabs, buttons and the prefabs of a cell and a profile).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static partial class SceneTable
    {
        static readonly Dictionary<string, Action<Component>> friend = new Dictionary<string, Action<Component>>
        {
            // The tabs (friends, requests, search: the menus in order), the list shown first, the buttons'
            // labels, and the cell and the profile made from their prefabs.
            ["DRAVILOR.Friend.RootContainer"] = c =>
            {
                var tab = (Component)Field(c.GetType(), "menuTab").GetValue(c);
                for (int i = tab.transform.childCount - 1; i >= 0; i--) UnityEngine.Object.DestroyImmediate(tab.transform.GetChild(i).gameObject);
                Set(tab, "togglePrefabObject", null);
                var tabs = new[] { ("FriendListTab", "Friends"), ("RequestTab", "Requests"), ("SearchTab", "Search") };
                for (int i = 0; i < tabs.Length; i++)
                {
                    var y3 = Engine.AddPlaceholderChild(tab.transform, tabs[i].Item1).AddComponent(Game("Y3Toggle"));
                    Set(y3, "PageNo", i);
                    UnityEngine.Object.DestroyImmediate(((Component)Field(y3.GetType(), "Toggle").GetValue(y3)).transform.parent.gameObject);
                    UnityEngine.Object.DestroyImmediate(((Component)Field(y3.GetType(), "title").GetValue(y3)).transform.parent.gameObject);
                    Set(y3, "title", Engine.AddPlaceholderChild(y3.transform, "label").AddComponent<Text>());
                    ((Text)Field(y3.GetType(), "title").GetValue(y3)).text = tabs[i].Item2;
                    if (i == 0) Set(tab, "firstActiveToggle", y3.GetComponent<Toggle>());
                }
                Set(Field(c.GetType(), "scrollPage").GetValue(c), "isInitialView", true);
                foreach (var f in new[] { "friendCounter", "sortButton", "orderbyButton", "toSerchIdButton" })
                    Engine.AddPlaceholderChild((Field(c.GetType(), f).GetValue(c) is GameObject go ? go : ((Component)Field(c.GetType(), f).GetValue(c)).gameObject).transform, "label").AddComponent<Text>();
                Prefab(c, "friendCell", "Layouts/Prefabs/Friend/FriendCell");
                Prefab(c, "friendProfilePage", "Layouts/Prefabs/Friend/FriendProfile");
            },
            ["Y3.Friend.InputPage"] = c => Engine.AddPlaceholderChild(((Component)Field(c.GetType(), "submitButton").GetValue(c)).transform, "label").AddComponent<Text>(),
            // A cell's buttons show their labels.
            ["Y3.Friend.FriendCell"] = c =>
            {
                foreach (var f in new[] { "approvalButton", "rejectButton", "requestButton" })
                    Engine.AddPlaceholderChild(((Component)Field(c.GetType(), f).GetValue(c)).transform, "label").AddComponent<Text>();
            },
        };
    }
}
