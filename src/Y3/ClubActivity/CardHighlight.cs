/*
 * Overlay for a card thumbnail that shows busy and selected marks; marking busy also tints every
 * sibling under the same parent.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Utils;

namespace Y3.ClubActivity
{
	public class CardHighlight : MonoBehaviour
	{
		[SerializeField]
		public Image busy;

		[SerializeField]
		public Image selected;

		public void SetBusy(bool show)
		{
			busy.gameObject.SetActive(show);
			// Dark gray at 0.3 per channel when busy, white otherwise, applied with zero duration.
			var color = !show ? Color.white : new Color(0.3f, 0.3f, 0.3f);
			foreach (Transform t in transform.parent)
			{
				if (t != transform)
				{
					color.ToColor(t, duration: 0f);
				}
			}
		}

		public void SetSelect(bool show)
		{
			selected.gameObject.SetActive(show);
		}
	}
}
