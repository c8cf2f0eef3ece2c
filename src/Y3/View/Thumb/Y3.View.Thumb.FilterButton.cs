/*
 * Element filter button that takes its icon colour and label from ConstsSettings; for Element.All
 * it hides the icon and centres the label.
 */
using UnityEngine;
using UnityEngine.UI;

using Y3.Data;
using Y3.Utils;

namespace Y3.View.Thumb {
    public class FilterButton : MenuToggle {
		[SerializeField]
		private Image elementIcon = null;

        public void SetElement(Element e) {
            if (e == Element.All) {
                elementIcon.gameObject.SetActive(false);
                typeText.alignment = TextAnchor.MiddleCenter;
                typeText.rectTransform.localPosition = Vector3.zero;
            }
            // These lookups also run for Element.All, so All needs a colour and a name entry.
            elementIcon.color = ConstsSettings.colors[e];
            this.SetTextDataId(ConstsSettings.displayNames[e]);
        }
    }
}
