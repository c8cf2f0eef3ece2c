/*
 * Settings window for BGM, SE and voice volume and for push notifications. Opening it reloads the
 * saved UserSetting, or builds defaults, and pushes the values into the rows. Row and checkbox
 * changes flow back into that in-memory setting through the subscriptions made in Start. Nothing
 * is applied or stored until OnSave, which sets the sound volumes, saves the preference, copies
 * the values into the user cache, closes the window, and then registers or deletes the push token.
 */
using UnityEngine;
using Y3.View;
using biscuit.Utils;
using UniRx;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Y3.UI;
using Y3.Sound;
using Y3.Scene;
using Y3.Entities;
using Y3.Preferences;
using DRAVILOR.Sound;

public class SystemPage : BaseView, IPageViewOnAppear {
	[Header("--- System Items")]

	[SerializeField]
	private SoundSettingItem bgmSlider;

	[SerializeField]
	private SoundSettingItem seSlidder;

	[SerializeField]
	private SoundSettingItem voiceSlider;

	[SerializeField]
	private Toggle notificationCheckbox;

	/// ユーザーごとに保存したサウンドの設定
	private UserSetting setting;

	public void OnAppearWindow(object data){
		Conductor.PlaySE(SEList.system_se_common_open);
		// 保存済みの設定を読み込み、未初期化ならデフォルト設定を作る
		BasePref<UserSetting>.LoadPref(out setting);
		if (!setting.Inited) {
			setting.MakeDefault();
		}

		//値をセットに行く
		UpdateSliders ();
	}

	// Use this for initialization
	void Start () {
		// ValueをObserveしているので値が変わると自動でSliderが変わる
		bgmSlider.ReactiveProperty ().Subscribe (val => setting.BgmVolume = val);
		seSlidder.ReactiveProperty ().Subscribe (val => setting.SeVolume = val);
		voiceSlider.ReactiveProperty ().Subscribe (val => setting.VoiceVolume = val);
		notificationCheckbox.OnValueChangedAsObservable ().Subscribe (obj => setting.NotificationChkbox = obj);
	}

	/// <summary>
	/// スライダーの表示更新
	/// </summary>
	public void UpdateSliders(){
		// 現在の設定をUIに反映する
		bgmSlider.ReactiveProperty ().Value = (float)setting.BgmVolume;
		seSlidder.ReactiveProperty ().Value = (float)setting.SeVolume;
		voiceSlider.ReactiveProperty ().Value = (float)setting.VoiceVolume;
		notificationCheckbox.isOn = setting.NotificationChkbox;
	}
		
	public void OnDefault() {
		Conductor.PlaySE(SEList.system_se_common_button);
		// Only the in-memory setting changes here. Sound output and storage follow only after
		// OnSave.
		setting.SoundDefault ();
		UpdateSliders ();
	}

	/// <summary> 「閉じる/キャンセル」ボタン動作</summary>
	public void OnCancel (){
		Conductor.PlaySE(SEList.system_se_cancel_button);
		var controller = SceneTransfer.GetSceneRootController (this.gameObject.scene);
		controller.PopWindow ();
	}

	/// <summary> 「保存」ボタン動作</summary>
	public void OnSave () {
		Conductor.PlaySE (SEList.system_se_ok_button);
		Conductor.SetBgmVolume (setting.BgmVolume);
		Conductor.SetSeVolume (setting.SeVolume);
		Conductor.SetVoiceVolume (setting.VoiceVolume);

		setting.SavePref ();
		// UserManager's cache is saved again by later screens, so it takes the new values too.
		var cache = UserManager.Instance.Cache;
		cache.BgmVolume = setting.BgmVolume;
		cache.SeVolume = setting.SeVolume;
		cache.VoiceVolume = setting.VoiceVolume;
		cache.NotificationChkbox = setting.NotificationChkbox;
		
		var controller = SceneTransfer.GetSceneRootController (this.gameObject.scene);
		controller.PopWindow ();
		//通知設定のチェックボックスがONの時 → サーバにトークンを送信する
		//通知設定のチェックボックスがOFFの時 → サーバのトークンを削除する
		if (setting.NotificationChkbox) {
			PushTokenEnity.SendToken ();
		} else {
			BaseEntity<DeletePushTokenEnity>.Delete(new DeletePushTokenEnity.Request(), _ => { }, null, null);
		}
	}
}
