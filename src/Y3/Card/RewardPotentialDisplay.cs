/*
 * Holds the labels, bar and stamp for one potential reward, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Y3.Card
{
	public class RewardPotentialDisplay : MonoBehaviour
	{
		public Text nameLabel;
		public Text necessaryPotentialLabel;
		public RectTransform potentialBar;
		public Image getStamp;
	}
}
