using System;
using UnityEngine;
using UnityEngine.UI;

namespace DRAVILOR.Shop
{
	/// <summary>
	/// Shows the time left until a shop closes and counts it down once a second; an end time of 0
	/// means the shop does not close and hides the timer.
	/// </summary>
	public class CountdownShopTimer : MonoBehaviour
	{
		[SerializeField] private Text timeText;

		private string title;
		private DateTime endTime;

		public void SetTimeLeftData(int unixtime, string title)
		{
			this.title = title;
			endTime = DateTimeOffset.FromUnixTimeSeconds(unixtime).UtcDateTime;
			gameObject.SetActive(unixtime > 0);
			UpdateText();
		}

		private void Update()
		{
			UpdateText();
		}

		/// <summary>
		/// Days are shown only when a day or more is left, e.g. "1d 02:03:04", then "02:03:04".
		/// </summary>
		private void UpdateText()
		{
			var left = endTime - DateTime.UtcNow;
			if (left < TimeSpan.Zero) left = TimeSpan.Zero;
			var time = left.Days > 0 ? left.ToString(@"d\d\ hh\:mm\:ss") : left.ToString(@"hh\:mm\:ss");
			timeText.text = title + " " + time;
		}
	}
}
