/*
 * Toggle with a label. On each value change it sets its target graphic to transparent black
 * (Color.white times zero) when on and to white when off. It also switches the label colour
 * between onColor and offColor. The label text is set from a TextData id or from ToString().
 */
using UnityEngine;
using UnityEngine.UI;

using UniRx;

using Y3.Utils;

namespace Y3.View.Thumb {
	public class MenuToggle : BaseButton<MenuToggle> {
		[SerializeField]
		protected Text typeText;

		[SerializeField]
		protected Toggle toggle;

		[SerializeField]
		protected Color offColor;

		[SerializeField]
		protected Color onColor;

		public Toggle ToggleComponent { get { return toggle; } }

		private void Awake() {
			// Falls back to a Toggle on the same object when none is assigned in the inspector.
			if( toggle == null ) {
				toggle = GetComponent<Toggle>();
			}

			toggle.OnValueChangedAsObservable().Subscribe(
				value => {
					toggle.targetGraphic.color = value ? Color.white * 0.0f : Color.white;
					typeText.color = value ? onColor : offColor;
				}
			);
		}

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
