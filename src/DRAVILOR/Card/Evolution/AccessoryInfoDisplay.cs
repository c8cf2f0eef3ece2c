/*
 * Shows one accessory thumbnail with a count label. SetData destroys any existing children of the
 * container before creating a fresh thumbnail, and Count writes "x" plus the number, for example 3
 * gives "x3".
 */
using DRAVILOR.Data;
using Y3.Utils;
using Y3.Tutorial;

using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Y3.Data;

namespace DRAVILOR.Card.Evolution {
	public class AccessoryInfoDisplay : MonoBehaviour {
		[SerializeField] protected RectTransform thumbContainer = null;
		[SerializeField] protected Text countLabel = null;

		public int Count {
			set {
				countLabel.text = string.Format("x{0}", value);
			}
		}

		public virtual void SetData(MasterAccessoryData accessoryMaster) {
			foreach (Transform n in thumbContainer.transform) {
				Destroy (n.gameObject);
			}
			AccessoryThumbnail thumbnailUI = AccessoryThumbnail.Create (thumbContainer, false);
			thumbnailUI.SetData (accessoryMaster);
			thumbnailUI.SetDisplayMode (AccessoryThumbnail.DisplayMode.HideBarAndAnimation);
		}

		public void SetActive(bool boo){
			gameObject.SetActive(boo);
		}
	}
}
