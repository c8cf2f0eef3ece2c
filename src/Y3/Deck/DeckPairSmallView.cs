using UnityEngine;

namespace Y3.Deck
{
	/// <summary>
	/// A pair shown small in the pair picker; it keeps the mark of being the selected pair.
	/// </summary>
	public class DeckPairSmallView : MonoBehaviour
	{
		[SerializeField] private GameObject selectedMark;

		/// <summary>
		/// Drops the selected mark when another pair is picked.
		/// </summary>
		public void RelaseSelected()
		{
			selectedMark.SetActive(false);
		}
	}
}
