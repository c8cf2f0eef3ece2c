/*
 * Shows the after object when on and the before object otherwise.
 */
using UnityEngine;

namespace Y3.Card
{
	public class ChangeEvolutionToggle : MonoBehaviour
	{
		[SerializeField]
		private GameObject toBefore;

		[SerializeField]
		private GameObject toAfter;

		public void SetActive(bool isOn)
		{
			toBefore.SetActive(!isOn);
			toAfter.SetActive(isOn);
		}
	}
}
