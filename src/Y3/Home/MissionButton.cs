/*
 * A mission button that shows either the beginner icon or the normal icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Y3.Home
{
	public class MissionButton : MonoBehaviour
	{
		[SerializeField] private Image beginnerIcon; 
		[SerializeField] private Image icon;
		[SerializeField] public Button button;
		private bool isBeginner = true;

		public bool IsBeginner{
			get{ return isBeginner; }
			// Setting the value makes exactly one of the two icons active; the initial true does
			// not change the icons until the setter is used.
			set{
				isBeginner = value;
				beginnerIcon.gameObject.SetActive(isBeginner);
				icon.gameObject.SetActive(!isBeginner);
			}
		}	
	}
}
