using UnityEngine;
using UnityEngine.UI;

namespace Y3.Native
{
    /// <summary>The creator parts a dialog can be made of (ModalCreatorPrefabsName's Creator prefabs).</summary>
    public enum PrefabTypeEnum { GenericText, GenericInput, GenericButton, GenericButtonGreen }

    /// <summary>
    /// One part of a dialog that ModalObject.ModalFactory makes: a creator prefab of the type, named as the
    /// callbacks call the part, in the dialog's first view or in its button row.
    /// </summary>
    public class ModalCreatorItem
    {
        public enum PrefabLocationEnum { FirstView, Button }

        readonly PrefabTypeEnum type;
        readonly PrefabLocationEnum location;
        readonly string name;

        public ModalCreatorItem(PrefabTypeEnum type, PrefabLocationEnum location, string name)
        {
            this.type = type;
            this.location = location;
            this.name = name;
        }

        /// <summary>Makes the part in the dialog's container for its location (the dialog itself if it has none).</summary>
        internal ModalComponent Create(Transform dialog) => CreateIn(dialog.Find(location.ToString()) ?? dialog);

        internal ModalComponent CreateIn(Transform parent)
        {
            var path = type == PrefabTypeEnum.GenericText ? ModalCreatorPrefabsName.CreatorText
                : type == PrefabTypeEnum.GenericInput ? ModalCreatorPrefabsName.CreatorInputField
                : type == PrefabTypeEnum.GenericButtonGreen ? ModalCreatorPrefabsName.CreatorButtonGreen : ModalCreatorPrefabsName.CreatorButton;
            var part = Object.Instantiate(Resources.Load<GameObject>(path), parent, false);
            part.name = name;
            var component = part.GetComponent<ModalComponent>();
            if (component == null) component = part.AddComponent<ModalComponent>();
            component.ComponentName = name;
            if (type == PrefabTypeEnum.GenericText) part.GetComponent<Text>();
            else if (type == PrefabTypeEnum.GenericInput) part.GetComponent<InputField>();
            else part.GetComponent<Button>();
            return component;
        }
    }
}
