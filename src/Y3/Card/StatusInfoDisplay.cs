/*
 * Holds the text labels for a card's level and stats, plus the next-level label and experience
 * bar; it has no logic.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Y3.Card
{
	public class StatusInfoDisplay : MonoBehaviour
	{
        public Text lvLabel;
        public Text hpLabel;
		public Text atkLabel;
		public Text weightLabel;
		public Text aglLabel;
		public Text crtLabel;
		public Text costLabel;

		public Text nextLevelPerLabel;
		public RectTransform expBar;
    }
}
