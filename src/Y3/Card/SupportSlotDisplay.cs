/*
 * Holds a slot container, an SP label and sprite sets for unit and accessory slots, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Y3.Card
{
	public class SupportSlotDisplay : MonoBehaviour
	{
		public RectTransform SlotContainer;
		public Text SpLabel;
		public Sprite[] UnitSlotSprite;
		public Sprite[] AccessorySlotSprite;

	}
}
