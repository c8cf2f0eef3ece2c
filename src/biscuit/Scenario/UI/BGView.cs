/*
 * Background view whose SetScale tweens its RectTransform uniformly to the given scale over the
 * given duration.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using biscuit.Scenario.Common;
using biscuit.Scenario.UI;

namespace biscuit.Scenario.UI {
	public class BGView : ScenarioBaseView {

		public override void SetScale(float scale, float duration)
		{			
			var rt = GetComponent<RectTransform>();
			rt.DOScale(scale, duration);
		}
	}
}
