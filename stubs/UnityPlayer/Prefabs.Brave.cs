// Prefab content of the brave system (BraveSystemScene): the list's item and confirmation dialog
// prefabs, the cost views inside an item, the dialog's close button.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static partial class SceneTable
    {
        static readonly Dictionary<string, Action<Component>> brave = new Dictionary<string, Action<Component>>
        {
            // The components' rows and the raise's confirmation are prefabs.
            ["Y3.BraveSystem.ListView"] = c => { Prefab(c, "itemPrefab"); Prefab(c, "confirmDialogPrebfab", "Layouts/Prefabs/BraveSystem/ConfirmDialog"); },
            // A row's raise button, its coin and resource costs (each an icon and a count), the three resources' icons.
            ["Y3.BraveSystem.ItemView"] = c =>
            {
                Part(c, "button").name = "raiseButton";
                Fresh(c, "braveCoinView");
                Fresh(c, "itemView");
                Art(c, "icons", 3);
            },
        };

        static readonly Dictionary<string, Action<UnityEngine.Object>> braveAssets = new Dictionary<string, Action<UnityEngine.Object>>
        {
            // The confirmation dialog: its ConfirmDialog on the base, the levels, costs and submit button in its
            // confirm view; the result's close button closes it.
            ["Layouts/Prefabs/BraveSystem/ConfirmDialog"] = o =>
            {
                var dialog = ((GameObject)o).AddComponent(Game("Y3.BraveSystem.ConfirmDialog"));
                foreach (var part in new[] { "datailTxt", "levelTxt", "nextDatailTxt", "nextlevelTxt", "maxBraveCoinTxt", "maxResourceTxt", "submitButton", "braveCoinView", "itemView" })
                    Part(dialog, part).parent.SetParent(Part(dialog, "confirmView"), false);
                var result = (Component)Field(dialog.GetType(), "resultView").GetValue(dialog);
                var close = (Component)Field(result.GetType(), "closeButton").GetValue(result);
                close.gameObject.AddComponent<ModalComponent>().ComponentDismiss = ModalComponent.ComponentDissmissEnum.Success;
            },
        };
    }
}
