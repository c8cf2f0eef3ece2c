/*
 * Shows a speaker's name, widening the name background to fit the text and applying the configured
 * default name font when one is set and loads.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using biscuit.Scenario.Common;
using biscuit.Scenario.UI;

namespace biscuit.Scenario.UI 
{
	public class ActorNameView : MonoBehaviour
	{
		[SerializeField] Text uiText;
		[SerializeField] Image nameBG;

		private float DEFAULT_BG_WIDTH = 400.0f;
		private float SIDE_SPACE = 140.0f;

		public void SetName (string name)
		{
			uiText.text = name;

			// 背景の大きさを調整
			if(nameBG != null){
				// Width never drops below 400; e.g. a preferred text width of 300 gives 440, while
				// 200 gives 400.
				nameBG.rectTransform.sizeDelta = new Vector2(Math.Max(DEFAULT_BG_WIDTH, uiText.preferredWidth + SIDE_SPACE), nameBG.preferredHeight);
			}

			string messageFontName = ScenarioConfig.Instance.detaultNameFont;
			if (!string.IsNullOrEmpty(messageFontName))
			{
				Font loadedFont = DataLoader.LoadFont(messageFontName);
				if (loadedFont != null)
				{
					uiText.font = loadedFont;
				}
			}
		}
	}
}
