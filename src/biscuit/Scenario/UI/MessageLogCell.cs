/*
 * One row of the message log: it shows a speaker name and message with the configured fonts and
 * line spacing, and, when voice data exists, shows a voice button and an icon taken from the first
 * voice.
 */
using UnityEngine;
using UnityEngine.UI;
using biscuit.Scenario.Entity;
using biscuit.Scenario.Common;
using System.Collections.Generic;

namespace biscuit.Scenario.UI
{
	public class MessageLogCell : MonoBehaviour
	{
		[SerializeField] Image actorImage;
		[SerializeField] Text actorNameText;
		[SerializeField] Text messageText;
		[SerializeField] Button voiceButton;
		/// <summary>
		/// Kept so PlayVoice can replay the same voices later; null or empty means the row has no
		/// voice.
		/// </summary>
		private List<VoiceData> voices;

		public void Show(bool flg)
		{
			this.gameObject.SetActive(flg);
		}

		/// <summary>
		/// This overload only sets the name and leaves the font unchanged; a null actor clears the
		/// name.
		/// </summary>
		public void SetActor(ActorEntity actor)
		{
			if (actor != null)
			{
				this.actorNameText.text = actor.Name;
			}
			else
			{
				this.actorNameText.text = string.Empty;
			}
		}

		public void SetActor(string actorName)
		{
			this.actorNameText.text = actorName;

			string messageFontName = ScenarioConfig.Instance.detaultNameFont;
			if (!string.IsNullOrEmpty(messageFontName))
			{
				Font loadedFont = DataLoader.LoadFont(messageFontName);
				if (loadedFont != null)
				{
					this.actorNameText.font = loadedFont;
				}
			}
		}

		public void SetMessage(string message)
		{
			this.messageText.text = message;
			this.messageText.lineSpacing = ScenarioConfig.Instance.messageLineSpacing;

			string messageFontName = ScenarioConfig.Instance.detaultMessageFont;
			if (!string.IsNullOrEmpty(messageFontName))
			{
				Font loadedFont = DataLoader.LoadFont(messageFontName);
				if (loadedFont != null)
				{
					this.messageText.font = loadedFont;
				}
			}

		}

		public void SetVoices(List<VoiceData> voices)
		{
			this.voices = voices;
			// Without voices the button is hidden and the icon image is left as it was.
			if (voices == null || voices.Count == 0)
			{
				voiceButton.gameObject.SetActive(false);
			}
			else
			{
				voiceButton.gameObject.SetActive(true);
				actorImage.sprite = DataLoader.LoadLogIcon(voices[0].Name);
				// The image is made opaque white only when an icon was found, so a failed load
				// keeps the previous tint.
				if (actorImage.sprite != null)
				{
					actorImage.color = Color.white;
				}
			}
		}

		public void PlayVoice() {
			if (this.voices != null && this.voices.Count > 0)
			{
				// Playing voices are stopped through the first entry before each voice in the list
				// is loaded and started in order.
				this.voices[0].StopAllVoice();
				foreach (var voice in this.voices)
				{
					voice.LoadAndPlay();
				}
			}
		}
	}
}
