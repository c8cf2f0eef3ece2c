/*
 * Button whose label is set either from a TextData entry's text by id or from any value's
 * ToString().
 */
using UnityEngine;
using UnityEngine.UI;

using Y3.Utils;

namespace Y3.View.Thumb {
    public class MenuButton : BaseButton<MenuButton> {
        [SerializeField]
        protected Text typeText;
		public Button button;

        private void SetText(string text) {
            typeText.text = text;
        }

        public void SetTextDataId(TextData.IDs id) {
            SetText(TextData.Get(id).text);
        }

        public void SetType<T>(T type) {
            SetText(type.ToString());
        }
    }
}
