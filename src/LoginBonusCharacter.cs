/*
 * Drives the login bonus mascot: it picks the mascot's picture, shows a speech balloon and plays
 * two lines in sequence. SetupData plays the first message and, when its voice ends, invokes the
 * caller's callback and then plays the second. Each line waits one second before the balloon
 * appears. The root controller's next-item signal cancels any pending line and voice.
 */
using UniRx;
using biscuit.Utils;
using Y3.UI;
using System;
using UnityEngine;
using Y3.Sound;
using Y3.Scene;
using Y3.Utils;
using Y3.Constants;
using Y3.Data;
using UnityEngine.UI;

public class LoginBonusCharacter : MonoBehaviour
{
	#region serialize
	[SerializeField]
	private Image characterImage = null;

	[SerializeField]
	private Sprite[] characterPrefabList = null;

	[SerializeField]
	private Text characterDialog = null;

	[SerializeField]
	private GameObject ballon = null;
	#endregion

	#region privatevariable
	private LoginBonusData data = null;
	private IDisposable timerStream;
	private int voiceIndex;
	#endregion

	void Awake()
	{
		characterDialog.text = string.Empty;

		// Subscribing here means that moving to the next bonus cancels this character's timer and
		// voice before the next entry is shown.
		SceneTransfer
			.GetSceneRootController<LoginBonusRootController>(gameObject.scene)
			.AsNextItemObservable()
			.Subscribe(_ =>
			   {
				   Stop();
			   });
	}

	public void SetupData(LoginBonusData data, int index, Action callBack)
	{
		this.data = data;
		if (characterImage != null)
		{
			LoginBonusRootController loginBonusSceneController = SceneTransfer.GetSceneRootController<LoginBonusRootController>(this.gameObject.scene);

			// Maps character_id to a sprite, subtracting one, clamping at zero and wrapping by
			// list length; with 3 sprites, id 5 gives (5-1)%3 = 1 and id 0 gives 0.
			int croId = Mathf.Max(data.character_id - 1, 0) % characterPrefabList.Length;
			var prefab = characterPrefabList[croId];

			characterImage.sprite = prefab;
			characterImage.SetNativeSize();
		}
		else
		{
			NavigatorBehaiviour navigatorBehaviour = GetComponentInChildren<NavigatorBehaiviour>();
			if (navigatorBehaviour != null)
			{
				navigatorBehaviour.SetChara(new NavigatorTextureContainer.NAVI_ID[] { (NavigatorTextureContainer.NAVI_ID)data.character_id });
			}
		}

		ballon.SetActive(false);
		// The callback runs only after the first voice finishes, so an empty first message or an
		// empty first voice id means it never runs.
		PlayVoice(data.first_message, data.first_message_voice_id, () =>
		{
			callBack.Invoke();
			PlayVoice(data.second_message, data.second_message_voice_id);
		});
	}

	public void PlayVoice(string msg, string voice_id, Action callBack = null)
	{
		if (string.IsNullOrEmpty(msg))
		{
			ballon.SetActive(false);
			return;
		}

		// Cancels any earlier pending line and voice so two lines never overlap.
		Stop();
		timerStream = Observable.Timer(TimeSpan.FromMilliseconds(1000))
			 .Subscribe(_ =>
			 {
				 ballon.SetActive(true);
				 MotionUtil.DeleteAndInputText(characterDialog, msg, 0f, 0.4f);
				 if (!ConvertUtil.IsNullEmptyOrWhiteSpace(voice_id))
				 {
					 voiceIndex = Conductor.PlayVOICE(voice_id, (string x) =>
					 {
						 if (callBack != null)
						 {
							 callBack();
						 }
					 });
				 }
			 }).AddTo(this);
	}

	private void Stop()
	{
		if (timerStream != null)
		{
			timerStream.Dispose();
		}
		StopVoice();
	}

	private void StopVoice()
	{
		Conductor.StopVOICE(voiceIndex);
	}
}
