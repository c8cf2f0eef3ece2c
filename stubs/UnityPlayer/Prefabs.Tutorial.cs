// Prefab content of the tutorial's path (Y3/Tutorial, the tutorial steps of the scenes): what the scenes and
// prefabs it opens held.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityPlayer
{
    public static partial class SceneTable
    {
        static readonly Dictionary<string, Action<Component>> tutorial = new Dictionary<string, Action<Component>>
        {
            // The battle's tutorial dialog waits hidden, and so do the two dialogs it copies to show a hint.
            ["Battle.BattleMain.BattleMainSceneController"] = c =>
            {
                var dialog = (Component)Field(c.GetType(), "tutorialDialog").GetValue(c);
                foreach (var template in new[] { "_baseDialog", "_imageDialog" })
                    ((Component)Field(dialog.GetType(), template).GetValue(dialog)).gameObject.SetActive(false);
                dialog.gameObject.SetActive(false);
            },
        };
    }
}
