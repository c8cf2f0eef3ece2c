/*
 * Search page: takes a numeric user id of up to 10 digits and emits it on the search stream when
 * submit is pressed. The submit button is enabled only while the field holds text.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Y3.Friend
{
	public class InputPage : BasePage
	{
		private Subject<string> onSearchObserver = new Subject<string>();

		[SerializeField]
		private Button submitButton;

		[SerializeField]
		private InputField inputField;
		
		public IObservable<string> AsSearchObserver()
		{
			return onSearchObserver.AsObservable();
		}

		private void Awake()
		{
			inputField.characterLimit = 10;
			inputField.contentType = InputField.ContentType.IntegerNumber;
			inputField.lineType = InputField.LineType.SingleLine;

			//ボタン制御
			inputField.OnValueChangedAsObservable()
			  .Subscribe(_ =>
			  {
				  submitButton.interactable = inputField.text.Length > 0;
			  });

			submitButton.GetComponentInChildren<Text>().text = Y3.Utils.ConvertUtil.ConvertToString(Y3.Utils.TextData.IDs.Search);
			submitButton.OnClickAsObservable().Subscribe(_ =>
			{
				onSearchObserver.OnNext(inputField.text);
			});
		}

		public override void OnAppearWindow(object data)
		{
			base.OnAppearWindow(data);

			// Clearing a field that held text also fires the value-changed handler, which disables
			// the submit button again.
			inputField.text = string.Empty;
		}
	}
}
