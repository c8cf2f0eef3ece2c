// Prefab content of the tutorial's path (Y3/Tutorial, the tutorial steps of the scenes): what the prefabs
// it opens held.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static partial class SceneTable
    {
        // The tutorial's prefabs by path.
        static readonly Dictionary<string, Action<UnityEngine.Object>> tutorialAssets = new Dictionary<string, Action<UnityEngine.Object>>
        {
            // The full-screen tap layer (Y3.UI.FullScreenTap): a canvas whose button, with its image, covers
            // the screen.
            ["Layouts/Prefabs/Common/FullScreenTap"] = o =>
            {
                var canvas = Engine.AddPlaceholderChild(((GameObject)o).transform, "canvas").AddComponent<Canvas>();
                Engine.AddPlaceholderChild(canvas.transform, "tap").AddComponent<Image>().gameObject.AddComponent<Button>();
            },
        };
    }
}
