/*
 * Data transfer window that shows the player's user code on open. On request, it asks the server
 * to issue a transfer password and shows it in the input field. The loading overlay goes up before
 * the POST and comes down in the success handler, while failures go to the scene root controller's
 * error and timeout callbacks.
 */
using UnityEngine;
using Y3.View;
using Y3.Sound;
using Y3.Scene;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Y3.Entities;
using UnityEngine.Events;
using biscuit.Utils;
using biscuit.Network;
using Y3.LocalData;
using DRAVILOR.Sound;

public class TransferPage : BaseView,IPageViewOnAppear {
	[SerializeField]
	private InputField passField;

	[SerializeField]
	private Text userId;

	public void OnClose()
	{
		Conductor.PlaySE (SEList.system_se_cancel_button);
		SceneRootController rootController = SceneTransfer.GetSceneRootController (this.gameObject.scene);
		rootController.PopWindow ();
	}

	/// <summary>引継ぎパスワードの発行</summary>
	public void OnPublish ()
	{
		Conductor.PlaySE (SEList.system_se_common_button);
		SceneRootController rootController = SceneTransfer.GetSceneRootController (this.gameObject.scene);
		SingletonMonoBehaviour<LoadingManager>.Instance.Show ();
		BaseEntity<MenuUserTransferEntity>.Post (new EntityRequest (),
			SuccessPassword,
			rootController.ApiErrorCallback, 
			rootController.ApiTimeoutCallback);
	}

	void SuccessPassword(MenuUserTransferEntity result){
		// Only this success path hides the overlay shown in OnPublish.
		passField.text = result.inherited_password;
		SceneRootController rootController = SceneTransfer.GetSceneRootController (this.gameObject.scene);
		SingletonMonoBehaviour<LoadingManager>.Instance.Hide ();
	}

	/// <summary>ウィンドウがオープン時</summary>
	public void OnAppearWindow (object data)
	{
		Conductor.PlaySE(SEList.system_se_common_open);
		userId.text = Singleton<UserGameData>.Instance.UserCode;
	}
}
