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
		public virtual void HideTextItem()
		{
			// GetComponentsInChildren skips inactive objects by default, so texts already hidden
			// here are not found again by this call.
			Text[] texts = this.GetComponentsInChildren<Text>();
			foreach (Text t in texts) {
				t.gameObject.SetActive (false);
			}

		}

		public virtual void ShowTextItem()
		{
			// Only texts whose objects are still active are found, so texts hidden by HideTextItem
			// are not shown again by this call.
			Text[] texts = this.GetComponentsInChildren<Text>();
			foreach (Text t in texts) {
				t.gameObject.SetActive (true);
			}
		}

	}

}
