using UnityEngine;
using UnityEngine.UI;
using DRAVILOR.UI;
namespace DRAVILOR.View.Thumb
{
	/// <summary>
	/// Base for thumbnails shown by RecycleScrollView; subclasses must implement SetData, which is
	/// called whenever a recycled cell is given a new data entry.
	/// </summary>
	public abstract class BaseThumb<T> : RecycleScrollView.BaseItem<T>
	{
		private Text[] hiddenTexts = new Text[0];

		public virtual void HideTextItem()
		{
			// GetComponentsInChildren skips inactive objects by default, so texts already hidden
			// here are not found again by this call; the ones hidden are kept for ShowTextItem.
			Text[] texts = this.GetComponentsInChildren<Text>();
			foreach (Text t in texts) {
				t.gameObject.SetActive (false);
			}
			hiddenTexts = texts;
		}

		public virtual void ShowTextItem()
		{
			// Shows again only the texts that HideTextItem hid.
			foreach (Text t in hiddenTexts) {
				t.gameObject.SetActive (true);
			}
		}

	}

}
