/*
 * Controls the message window: it tweens the panel and name background colors, swaps the
 * background sprite from a list, toggles the name label, and hides or shows the window by scale.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using biscuit.Scenario.Common;

namespace biscuit.Scenario.UI {
	public class MessageView : MonoBehaviour {

		[SerializeField] GameObject messageViewPanel;
		[SerializeField] Image bgImage;
		[SerializeField] Image nameBgImage;
		[SerializeField] GameObject nameLabel;
		[SerializeField] List<Sprite> bgList = new List<Sprite>();

		private bool isShow = true;

		/// <summary>
		/// The a argument drives the CanvasGroup alpha, not the image colors, which get full
		/// opacity; the name background and fade run alongside the color tween, and onFinish fires
		/// after all of them end.
		/// </summary>
		public void ChangePanelColor(float r, float g, float b, float a, float duration, Action onFinish) {
			var seq = DOTween.Sequence();
			
			var newBgColor = new Color(r, g, b);
			seq.Append(bgImage.DOColor(newBgColor, duration));
			seq.Join(nameBgImage.DOColor(newBgColor, duration));

			var cg = GetComponent<CanvasGroup>();
			if (cg != null) {
				seq.Join(cg.DOFade(a, duration));
			}
			
			seq.AppendCallback(()=>{
				if(onFinish != null) { onFinish(); }
			});
		}

		public void ChangePanel(int index)
		{
			// Out-of-range indexes fall back to the first sprite, e.g. 5 with three sprites shows
			// index 0, so the list needs at least one entry.
			if(0 > index || this.bgList.Count <= index) { index = 0; }

			var bg = this.bgList[index];
			this.bgImage.sprite = bg;
			this.bgImage.SetNativeSize();
		}

		public void ShowNameLabel(bool flg)
		{
			this.nameLabel.SetActive(flg);
		}

		public void ShowToggle()
		{
			this.Show(!isShow);
		}

		public void Show(bool flg) {
			if(flg) {
				// Scaling to zero hides the window while the object stays active.
				gameObject.transform.localScale = Vector3.one;
			}else {
				gameObject.transform.localScale = Vector3.zero;
			}

			isShow = flg;
		}
	}
}
