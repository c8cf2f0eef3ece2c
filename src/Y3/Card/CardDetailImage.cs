/*
 * Holds references to a card image, its element background and the element sprites.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Y3.Card
{
	public class CardDetailImage : MonoBehaviour
	{
		public Image cardImage;

		public Image elemetBackground;

		public Sprite[] elemets;
	}
}
