/*
 * Profile window that fills the profile widget with the player's own profile each time it opens.
 * When the widget reports close, it plays the cancel sound and pops the window.
 */
using UnityEngine;
using biscuit.Utils;
using UniRx;
using Y3.Sound;
using Y3.View;
using Y3.Scene;
using DRAVILOR.Sound;


public class ProfilePage : BaseView, IPageViewOnAppear {
	[SerializeField]
	private FriendProfile profile;

	public void Start(){
		profile.CloseAsObservable ().Subscribe(_ => {
			Conductor.PlaySE (SEList.system_se_cancel_button);
			var controller = SceneTransfer.GetSceneRootController (this.gameObject.scene);
			controller.PopWindow ();
		});
	}

	/// <summary>ウィンドウがオープン時</summary>
	public void OnAppearWindow (object data)
	{
		Conductor.PlaySE(SEList.system_se_common_open);
		profile.SetupOwnProfile ();
	}
}
