// Prefab and scene content of the story album (StoryAlbumScene): its three pages (the top with its
// categories, the stages of a category, the list of a stage's chapters and books), how they lead to each
// other, and the items the lists copy, as the controllers show them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static partial class SceneTable
    {
        static readonly Dictionary<string, Action<Component>> album = new Dictionary<string, Action<Component>>
        {
            // The top page ("Top", as GotoTopPage names it) leads to the stages of a category, they to the list;
            // the character stories go from the top to the list at once. Each page's close button goes to the top
            // and asks the root for its sound.
            ["Y3.StoryAlbum.StoryAlbumRootController"] = c =>
            {
                // The top comes last: it may go on to another page as soon as it appears.
                var stages = Page(c.transform, "Y3.StoryAlbum.StagePage", "Stage", false);
                var list = Link(stages, "nextPage", Page(c.transform, "Y3.StoryAlbum.ListPage", "List", false));
                var top = Page(c.transform, "Y3.StoryAlbum.TopPage", "Top", true);
                Link(top, "nextPage", stages);
                Link(top, "listPage", list);
                foreach (var page in new[] { stages, list })
                {
                    var close = StoryGet(page, "closeBtn");
                    Set(close, "selfPage", page);
                    Set(close, "targetPage", top);
                    ((Button)close).onClick.AddListener(() => Call(c, "PlayCancelSE"));
                }
            },
            // The items the lists copy are prefabs; a new book's or chapter's mark.
            ["Y3.StoryAlbum.StagePage"] = c => Prefab(c, "scenarioPrefab"),
            ["Y3.StoryAlbum.ListPage"] = c => Prefab(c, "itemPrefab"),
            ["Y3.UI.BasicItemView"] = c =>
            {
                if (StoryGet(c, "newImg") is Image mark) mark.sprite = StoryArt("album_new");
            },
        };
    }
}
