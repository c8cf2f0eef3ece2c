/*
 * Drives the first data-download scene: once the user confirms, it checks the version of the first
 * resource type (taken from the DownloadSetting), then the scenario resource version, fetches the
 * resource lists whose versions differ, downloads the listed items, and finally saves version info
 * and moves on. Control passes through callbacks in a fixed chain: OnLoaded,
 * GameResourceVersionCheckEnd, GameResourceListCheckEnd, ScenarioResourceVersionCheckEnd,
 * ScenarioResourceListCheckEnd, the ExecuteDownload calls and DownloadComplete. The shared
 * APIClient singleton is switched between a normal mode (endpoint on, basic auth on, the crypt
 * type saved in OnLoaded) and a raw mode (endpoint off, no basic auth, no crypt) around list
 * checks and downloads. It is put back to normal before each scene load. Two counter objects, one
 * for game data and one for scenario data, feed a combined item-count bar, while a second bar
 * shows the progress of the current item.
 */
using UnityEngine;
using Y3.Scene;
using Y3.Data;
using biscuit.Network;
using biscuit.Data;
using biscuit.ABControl;
using biscuit.Utils;
using Y3.Download;

public class FirstDownloadSceneController : SceneRootController {
	/// <summary>
	/// Per-kind counters: downloadTargetNum holds the count reported by a list check, and
	/// downloadEndNum goes up by one for each finished resource or asset bundle. Retries replace
	/// the instances instead of zeroing their fields.
	/// </summary>
	private class DonlowadState
	{
		public int downloadTargetNum;
		public int downloadEndNum;
	}
	/// <summary>
	/// Full width of the count bar as laid out in the scene; both bars are scaled against it.
	/// </summary>
	private float baseWidth;

	[SerializeField]
	private UnityEngine.UI.Image dataCountBar;

	[SerializeField]
	private UnityEngine.UI.Text dataCountText;

	[SerializeField]
	private UnityEngine.UI.Image progressBar;

	[SerializeField]
	private UnityEngine.UI.Text progressText;

	private Y3.GameResourceManager gameResource;
	private DRAVILOR.ScenarioCommonResourceManager scenarioResource;

	/// <summary>
	/// APIClient crypt type captured in OnLoaded before any switch to raw mode; every return to
	/// normal mode writes it back, so it must be set before the first version check starts.
	/// </summary>
	private biscuit.Data.Crypt.CRYPT_TYPE crypt_buffer;

	private DonlowadState gameDLstate = new DonlowadState();
	private DonlowadState scenarioDLstate = new DonlowadState();

	/// <summary>
	/// Set from the OnLoaded argument; later callbacks read ResourceType, NextScene and PrevScene
	/// from it.
	/// </summary>
	private DownloadSetting downloadSetting = null;

	public void Awake()
	{
		// Keeps the device awake for the whole download; every path out of this scene turns sleep
		// back on before loading another scene.
		SleepSetting.Off ();

		//管理クラスのインスタンス化は早めに
		gameResource = biscuit.Utils.SingletonMonoBehaviour<Y3.GameResourceManager>.Instance;
		scenarioResource = biscuit.Utils.SingletonMonoBehaviour<DRAVILOR.ScenarioCommonResourceManager>.Instance;
		Debug.Log (Application.temporaryCachePath);

		// Must be read before InitializeProgress sets the width to zero, or baseWidth would be 0
		// and neither bar could grow.
		baseWidth = dataCountBar.rectTransform.sizeDelta.x;
		InitializeProgress ();
	}

	// シーンに遷移すると呼ばれます
	internal override void OnLoaded( object data ) 
	{
		downloadSetting	= (DownloadSetting)data;

		// Saved while the client is still in its caller's mode, so later restores bring back that
		// setting rather than NONE.
		crypt_buffer = biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.CryptType;

// Nothing is fetched until the first button is pressed; the second button restores normal mode and
// returns to the splash scene.
ModalObject.Popup( "Layouts/Prefabs/Modal/GenericMsgBoxOk", "データダウンロード", "データのダウンロードを開始します\nWi-Fi環境でのダウンロードを推奨いたします" ,"OK" ,"Cancel" ,
			() => {
//サーバー接続スタート
				GameResourceVersion.ProgressDownload( downloadSetting.ResourceType, GameResourceVersionCheckEnd, ApiErrorCallback );
			},
			() => {
				biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.UseEndPoint(true);
				biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.EnableBasicAuth = true;
				biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.CryptType = crypt_buffer;;

				SleepSetting.On ();
				Y3.Scene.SceneTransfer.LoadSceneSingle ("App/Scenes/SplashScene");
			}
			,true
		);
	}

	/// <summary>
	/// Result of the first version check. Equal, non-null versions skip the list fetch and go
	/// straight to the scenario version check, leaving the game target at whatever it holds (0 on a
	/// fresh run). Anything else, including a null local version, switches to raw mode and asks
	/// gameResource which items to fetch.
	/// </summary>
	private void GameResourceVersionCheckEnd( GameResourceVersionEntity local, GameResourceVersionEntity server)
	{
		//ローカルとサーバーで等しければfasethる
		if( local != null && server != null && local.Equals( server ) )
		{
			//通常状態版に戻してリソースバージョンを確認
			biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.UseEndPoint(true);
			biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.EnableBasicAuth = true;
			biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.CryptType = crypt_buffer;

			GameResourceVersion.ProgressDownload( DRAVILOR.ScenarioCommonResourceManager.RESOURCE_TYPE, ScenarioResourceVersionCheckEnd, ApiErrorCallback );
		}
		else
		{
			// Raw mode for the list request; GameResourceListCheckEnd switches back to normal.
			biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.UseEndPoint(false);
			biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.EnableBasicAuth = false;
			biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.CryptType = biscuit.Data.Crypt.CRYPT_TYPE.NONE;

			gameResource.ResourceListCheck( local , 
				server , 
				GameResourceListCheckEnd, (error)=>
				{
					// Retry resets both counters and restarts from the game version check. The
					// other button goes to PrevScene, or to the splash scene when PrevScene is
					// null or empty.
					ModalObject.Popup( "Layouts/Prefabs/Modal/GenericMsgBoxOkCancel", "通信エラーが発生しました。", "正常にゲームデータがダウンロードできませんでした。\n再試行しますか？","はい" ,"いいえ" ,
						() => {

							biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.UseEndPoint(true);
							biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.EnableBasicAuth = true;
							biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.CryptType = crypt_buffer;
							gameDLstate = new DonlowadState(); 
							scenarioDLstate = new DonlowadState(); 
							GameResourceVersion.ProgressDownload( Y3.GameResourceManager.RESOURCE_TYPE, GameResourceVersionCheckEnd, ApiErrorCallback );

						},
						() => {

							string nextScene = "App/Scenes/SplashScene";
							if(!string.IsNullOrEmpty(downloadSetting.PrevScene)) nextScene = downloadSetting.PrevScene;

							biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.UseEndPoint(true);
							biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.EnableBasicAuth = true;
							biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.CryptType = crypt_buffer;

							SleepSetting.On ();
							Y3.Scene.SceneTransfer.LoadSceneSingle (nextScene, null , null, false);
						}
						, true
					);
				}
			);
		}
	}
		
	/// <summary>
	/// Result of the scenario version check. When versions match, no scenario list is fetched: with
	/// no game items pending the download finishes at once, otherwise
	/// ScenarioResourceListCheckEnd(0) downloads the game items only. Otherwise raw mode is set and
	/// scenarioResource fetches its list.
	/// </summary>
	private void ScenarioResourceVersionCheckEnd( GameResourceVersionEntity local, GameResourceVersionEntity server)
	{
		//ローカルとサーバーで等しければfasethる
		if( local != null && server != null && local.Equals( server ) )
		{
			if (gameDLstate.downloadTargetNum == 0) {
				DownloadComplete ();
			}
			else {
				ScenarioResourceListCheckEnd (0);
			}
		}
		else
		{
			//サーバーからリソースバージョンを確認しにいくのでオンライン版
			biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.UseEndPoint(false);
			biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.EnableBasicAuth = false;
			biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.CryptType = biscuit.Data.Crypt.CRYPT_TYPE.NONE;

			scenarioResource.ResourceListCheck( local , 
				server , 
				ScenarioResourceListCheckEnd
				, (error)=>
				{
					ModalObject.Popup( "Layouts/Prefabs/Modal/GenericMsgBoxOkCancel", "通信エラーが発生しました。", "正常にゲームデータがダウンロードできませんでした。\n再試行しますか？","はい" ,"いいえ" ,
						() => {
							biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.UseEndPoint(true);
							biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.EnableBasicAuth = true;
							biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.CryptType = crypt_buffer;
							// Only story counters reset here: the retry checks the story version
							// again, and the game target found before is kept.
							scenarioDLstate = new DonlowadState();
							GameResourceVersion.ProgressDownload( DRAVILOR.ScenarioCommonResourceManager.RESOURCE_TYPE, ScenarioResourceVersionCheckEnd, ApiErrorCallback );
						},
						() => {

							// Cancel leaves through PrevScene or the splash scene, as in the game
							// list error.
							string nextScene = "App/Scenes/SplashScene";
							if(!string.IsNullOrEmpty(downloadSetting.PrevScene)) nextScene = downloadSetting.PrevScene;

							biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.UseEndPoint(true);
							biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.EnableBasicAuth = true;
							biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.CryptType = crypt_buffer;

							SleepSetting.On ();
							Y3.Scene.SceneTransfer.LoadSceneSingle (nextScene, null , null, false);
						}
						, true
					);
				}
			);
		}
	}

	private void VersionCheckFailed( biscuit.Network.APIClient.ErrorInfo error)
	{
		ApiErrorCallback ( error );
	}


	//----------GAMEリソースリスト取得---------
	public void GameResourceListCheckEnd( int dlNum )
	{
		// Called by gameResource.ResourceListCheck with the number of game items to fetch. The
		// count has to be stored here, because ScenarioResourceVersionCheckEnd and
		// ScenarioResourceListCheckEnd use it to decide whether a game download is needed. Normal
		// mode is restored before the scenario version check.
		gameDLstate.downloadTargetNum = dlNum;

		//通常状態版に戻してリソースバージョンを確認
		biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.UseEndPoint(true);
		biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.EnableBasicAuth = true;
		biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.CryptType = crypt_buffer;

		//シナリオリソースのバージョンチェック
		GameResourceVersion.ProgressDownload( DRAVILOR.ScenarioCommonResourceManager.RESOURCE_TYPE, ScenarioResourceVersionCheckEnd, ApiErrorCallback );
	}

	//----------シナリオリソースリスト取得---------
	public void ScenarioResourceListCheckEnd ( int dlNum )
	{
		// dlNum is the scenario item count, and it is 0 when the scenario version matched. There
		// are four cases: both counts positive, scenario only, game only, or neither, which
		// finishes at once. Example: a game count of 12 with a scenario count of 0 takes the
		// game-only branch, with DownloadComplete as its completion.
		if (dlNum > 0) {
			scenarioDLstate.downloadTargetNum = dlNum;

			biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.UseEndPoint (false);
			biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.EnableBasicAuth = false;
			biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.CryptType = biscuit.Data.Crypt.CRYPT_TYPE.NONE;

			if (gameDLstate.downloadTargetNum > 0) {
				// The scenario download is started only from the game download's completion
				// callback, so the two downloads run one after the other.
				gameResource.ExecuteDownload (GameResourceDownloadCallback, GameAssetBundleDownloadCallback, GameResourceProgressCallback, 
					() => {
						scenarioResource.ExecuteDownload (ScenarioResourceDownloadCallback, ScenarioAssetBundleDownloadCallback, ScenarioResourceProgressCallback, DownloadComplete, DisconnectHandler);
					},
					DisconnectHandler
				);

			} else {
				scenarioResource.ExecuteDownload (ScenarioResourceDownloadCallback, ScenarioAssetBundleDownloadCallback, ScenarioResourceProgressCallback, DownloadComplete, DisconnectHandler);
			}
		} else if (gameDLstate.downloadTargetNum > 0) {
			gameResource.ExecuteDownload (GameResourceDownloadCallback, GameAssetBundleDownloadCallback, GameResourceProgressCallback, DownloadComplete, DisconnectHandler);
		} else {
			DownloadComplete ();
		}
	}

	private void GameResourceDownloadCallback(DownloadManager.ResourceInfo info)
	{
		// Game resources and game asset bundles share one counter, which is measured against the
		// single target from the list check.
		gameDLstate.downloadEndNum++;
		UpdateProgress ();
	}

	private void GameAssetBundleDownloadCallback( AssetBundleInfo info)
	{
		gameDLstate.downloadEndNum++;
		UpdateProgress ();
	}

	private void GameResourceProgressCallback ( string name, float progress )
	{
		// Current-item bar: the progress value is treated as a fraction. For example, 0.456 gives
		// a width of baseWidth*0.456 and the text "45.6%". The height is copied from the count
		// bar.
		progressBar.rectTransform.sizeDelta = new Vector2(baseWidth*progress, dataCountBar.rectTransform.sizeDelta.y);
		progressText.text	= string.Format ("{0:f1}%", progress * 100);
	}

	private void ScenarioResourceDownloadCallback(DownloadManager.ResourceInfo info)
	{
		// Same as the game callbacks, but advances scenarioDLstate.
		scenarioDLstate.downloadEndNum++;
		UpdateProgress ();
	}

	private void ScenarioAssetBundleDownloadCallback( AssetBundleInfo info)
	{
		scenarioDLstate.downloadEndNum++;
		UpdateProgress ();
	}

	private void ScenarioResourceProgressCallback ( string name, float progress )
	{
		progressBar.rectTransform.sizeDelta	= new Vector2(baseWidth*progress, dataCountBar.rectTransform.sizeDelta.y);
		progressText.text = string.Format ("{0:f1}%", progress * 100);
	}


	private void InitializeProgress()
	{
		if (dataCountBar != null)
		{
			// The count bar starts empty and shows a waiting message until the first item
			// finishes.
			dataCountBar.rectTransform.sizeDelta 	= new UnityEngine.Vector2 (0.0f, dataCountBar.rectTransform.sizeDelta.y);

			dataCountText.text						= "ゲームデータ確認中 <color=#c9171e>※数十秒〜数分かかることがあります</color>";
		}
	}

	private void UpdateProgress()
	{
		if (dataCountBar != null)
		{
			// Combined over both kinds: game 3 of 10 plus scenario 2 of 5 gives end 5 and target
			// 15, so a ratio of 0.333, a bar width of baseWidth*0.333 and the text "5/15".
			int end = gameDLstate.downloadEndNum + scenarioDLstate.downloadEndNum;
			int target = gameDLstate.downloadTargetNum + scenarioDLstate.downloadTargetNum;

			float progress1			= (float)end / (float)target;

			// A ratio above 100 is capped at 100, and the totals and the per-kind counts are
			// logged as warnings.
			if (progress1 > 100) {
				progress1 = 100;
				Debug.LogWarningFormat ("end[{0}] : target[{1}]", end, target);
				Debug.LogWarningFormat ("===game end[{0}] : target[{1}]", gameDLstate.downloadEndNum , gameDLstate.downloadTargetNum);
				Debug.LogWarningFormat ("===scen end[{0}] : target[{1}]", scenarioDLstate.downloadEndNum, scenarioDLstate.downloadTargetNum);

			}
			dataCountBar.rectTransform.sizeDelta 	= new UnityEngine.Vector2 (baseWidth*progress1, dataCountBar.rectTransform.sizeDelta.y);

			dataCountText.text						= string.Format ("{0}/{1}", end, target);
		}

	}

	/// <summary>
	/// Goes to the home scene once login bonus data is loaded; if its status is not Loaded, it
	/// first calls LoginBonusEntity.Progress and changes scene from that call's callback.
	/// </summary>
	private void ProgressLoginBonusEntity()
	{
		// ログインボーナスの取得状態で分岐
		if( LoginBonusEntity.status == LoginBonusEntity.Status.Loaded )
		{
			SleepSetting.On ();
			Y3.Scene.SceneTransfer.LoadSceneSingle( "App/Scenes/HomeScene" );
		}
		else
		{
			LoginBonusEntity.Progress( () => 
				{
					SleepSetting.On ();
					Y3.Scene.SceneTransfer.LoadSceneSingle( "App/Scenes/HomeScene" );
				}
			);

		}
	}

	//----------リソースDL完了---------
	private void DownloadComplete()
	{
		//ここで(Ex&WWW)を合わせた最終バージョンスキームを保存します
		gameResource.SaveVersionInfo( true );
		// In this class, version info and manifests for both managers are saved only here, after
		// all requested downloads have finished.
		gameResource.SaveAssetBundleManifest();

		scenarioResource.SaveVersionInfo( true );
		scenarioResource.SaveAssetBundleManifest();

		//通常状態版に戻す
		biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.UseEndPoint( true );
		biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.EnableBasicAuth = true;
		biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.CryptType = crypt_buffer;

		// Runs after the saves and after the client is back in normal mode.
		Y3.Data.MasterDataStore.Init ( true );

		SleepSetting.On ();


		// When the next scene is home, the game goes through the login bonus, or hands over to the
		// tutorial controller for a tutee. Any other NextScene is loaded directly.
		if (downloadSetting.NextScene == "App/Scenes/HomeScene") {
			if (!Y3.Tutorial.TutorialRootController.Tutee) {
				ProgressLoginBonusEntity ();
			}
			else {
				biscuit.Utils.SingletonMonoBehaviour<Y3.Tutorial.TutorialRootController>.Instance.MoveTo ();
			}
		} else {
			SleepSetting.On ();
			Y3.Scene.SceneTransfer.LoadSceneSingle (downloadSetting.NextScene);
		}
	}

	private void DisconnectHandler()
	{
		// Passed to every ExecuteDownload as the disconnect callback. Retry resets both counters
		// and restarts from the game version check; the other button returns to the splash scene.
		ModalObject.Popup( "Layouts/Prefabs/Modal/GenericMsgBoxOkCancel", "通信が切断されました", "データダウンロードの途中で、通信回線が切断されました。\n電波状況をご確認の上、再試行してください。","再試行" ,"タイトルへ戻る" ,
			() => 
			{
				biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.UseEndPoint(true);
				biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.EnableBasicAuth = true;
				biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.CryptType = crypt_buffer;
				gameDLstate = new DonlowadState(); 
				scenarioDLstate = new DonlowadState(); 
				GameResourceVersion.ProgressDownload( Y3.GameResourceManager.RESOURCE_TYPE, GameResourceVersionCheckEnd, ApiErrorCallback );
			},
			() => 
			{
				biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.UseEndPoint(true);
				biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.EnableBasicAuth = true;
				biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.CryptType = crypt_buffer;
				SleepSetting.On ();
				Y3.Scene.SceneTransfer.LoadSceneSingle( "App/Scenes/SplashScene", null, null, false );
			},true
		);
	}

}
