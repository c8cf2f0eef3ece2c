/*
 * Root controller for the menu scene. It loads the start scene additively when its scene name
 * differs from the menu path, and it opens the base windows only once the header exists. It closes
 * the top window on cancel and loads the start scene alone when returning to title.
 */
using UnityEngine;
using Y3;
using biscuit.Utils;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Y3.Scene;

public class MenuSceneController : GlobalNavSceneRootController {
	// Use this for initialization
	void Start () {
		//Navから帰ってきたときに、スタートシーンに遷移
		if (gameObject.scene.name != "App/Scenes/Menu/MenuScene") {
			SceneTransfer.LoadSceneAdditive ("App/Scenes/StartScene");
		}
	}

	internal override void OnLoaded (object data)
	{
		//ホーム画面ではNavを同時リロードかけてしまうので、Navのロードが完全に終わるまではウィンドウを開かない
		if (HeaderManager.Instance != null) {
			// When HeaderManager.Instance is null, nothing runs, so no window is opened by this
			// call.
			base.OnLoaded (data);
		}
	}
	/// <summary>
	/// メニュー画面を閉じる
	/// </summary>
	public override void OnCancel ()
	{
		var controller = SceneTransfer.GetSceneRootController (this.gameObject.scene);
		controller.PopWindow ();
	}

	public void ReturnToTitle(){
		SceneTransfer.LoadSceneSingle ("App/Scenes/StartScene");
	}
}
