// Prefab and scene content of club activity (its root and pages on the Home scene): the send and receive
// pages with their tabs, lists, buttons and cell prefabs, a cell's object for each challenge state.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static partial class SceneTable
    {
        static readonly Dictionary<string, Action<Component>> club = new Dictionary<string, Action<Component>>
        {
            // The two pages, neither shown until OnLoaded picks one; on each, tab1 opens the receive page and
            // tab2 the send page.
            ["Y3.ClubActivity.ClubActivityRootController"] = c =>
            {
                var pages = new[] { (Component)Field(c.GetType(), "receivePage").GetValue(c), (Component)Field(c.GetType(), "sendPage").GetValue(c) };
                foreach (var page in pages)
                {
                    Link(page, "nextPage", null);
                    for (int i = 0; i < 2; i++)
                    {
                        var tab = Part(page, "tab" + (i + 1)).gameObject.AddComponent(Game("Y3.View.PageViewButton"));
                        Link(tab, "selfPage", page);
                        Link(tab, "targetPage", pages[i]);
                        Child<Y3.UI.ExText>(tab, "label");
                    }
                }
            },
            // A page's list, filter and order buttons, the reward's view and the cells are prefabs.
            ["Y3.ClubActivity.SendPage"] = ClubPage,
            ["Y3.ClubActivity.ReceivePage"] = c => { ClubPage(c); Fresh(c, "cardList"); Prefab(c, "quickConfPrefab"); },
            // A cell: an object for each state; the send, cancel, challenge, quick finish and complete marks.
            ["Y3.ClubActivity.SendCell"] = c => ClubCell(c, ("sendButton", "Idle"), ("cancelButton", "Wait")),
            ["DRAVILOR.ClubActivity.ReceiveCell"] = c => { ClubCell(c, ("challengeButton", "Idle"), ("quickCompleteButton", "Run")); Prefab(c, "cardThumbPrefab"); },
            // The cards to pick for a challenge, each with its highlight.
            ["Y3.ClubActivity.CardList"] = c => { ThumbList(c); Prefab(c, "highlightPrefab"); },
        };

        static void ClubPage(Component c)
        {
            Fresh(c, "scrollRect");
            Fresh(c, "filterBtn");
            Fresh(c, "orderBtn");
            Prefab(c, "completePrefab");
            Prefab(c, "cellPrefab");
        }

        static void ClubCell(Component c, params (string field, string state)[] marks)
        {
            foreach (Y3.ClubActivity.ClubActivityConstants.ChallengeState state in Enum.GetValues(typeof(Y3.ClubActivity.ClubActivityConstants.ChallengeState)))
                Dict(c, "stateGameObjectDict", state, Engine.AddPlaceholderChild(c.transform, state.ToString()));
            foreach (var (field, under) in new[] { ("completeButton", "End") }.Concat(marks))
                Set(c, field, Engine.AddPlaceholderChild(c.transform.Find(under), field).AddComponent<Image>());
        }
    }
}
