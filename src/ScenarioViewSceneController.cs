/*
 * Runs a scenario scene from start to exit. It reads a DownloadSetting from the scene data, checks
 * the scenario's resource version, downloads missing bundles when needed, plays the script, then
 * moves to the next, previous or battle scene. Control passes through callbacks in this order:
 * version check, resource list check, optional download, bundle load, playback, end. Before the
 * list check the shared APIClient has its endpoint, basic auth and encryption switched off, and
 * each exit path switches them back using the crypt type saved on load. The back key stays blocked
 * from Awake until CloseScenarioViewScene runs just before a scene load.
 */
using System;
using Y3;
using UnityEngine;
using System.Collections;
using Y3.Download;
using Y3.Scenario;
using DG.Tweening;
using System.Collections.Generic;
using biscuit.Scenario;
using biscuit.ABControl;
using Y3.Sound;
using UniRx;
using biscuit.Network;
using Y3.Data;
using DRAVILOR;

public class ScenarioViewSceneController : Y3.Scene.SceneRootController
{
	/// <summary>
	/// Reset to zero together with downloadEndNum before each retried version check.
	/// </summary>
	int	downloadTargetNum;
	int	downloadEndNum;

	/// <summary>
	/// Per-scenario resource manager singleton, fetched in Awake and initialized with the scenario
	/// ID in OnLoaded and again on a disconnect retry.
	/// </summary>
	ScenarioPrivateResourceManager	privateDownloader	= null;
	/// <summary>
	/// APIClient crypt type captured in OnLoaded, before VersionCheckEnd can set it to NONE; each
	/// restore path writes this value back, so it has to be captured before the first version check
	/// callback runs.
	/// </summary>
	biscuit.Data.Crypt.CRYPT_TYPE	crypt_buffer;
	/// <summary>
	/// Holds the scenario ID and the next and previous scenes for this run; it is set in OnLoaded
	/// and read by the later steps, so they rely on OnLoaded having run first.
	/// </summary>
	DownloadSetting	downloadSetting	= null;
	[SerializeField]
	GameObject loading;

	/// <summary>
	/// Sets scene-wide display defaults on the shared ScenarioConfig and blocks the back key; both
	/// back-key flags stay set until CloseScenarioViewScene clears them.
	/// </summary>
	public	void	Awake()
	{
		privateDownloader	= biscuit.Utils.SingletonMonoBehaviour<ScenarioPrivateResourceManager>.Instance;
		biscuit.Utils.SingletonMonoBehaviour<biscuit.Scenario.ScenarioConfig>.Instance.detaultNameFont		= "FOT-HummingStd-M";
		biscuit.Utils.SingletonMonoBehaviour<biscuit.Scenario.ScenarioConfig>.Instance.detaultMessageFont	= "FOT-SeuratPro-M";
		biscuit.Utils.SingletonMonoBehaviour<biscuit.Scenario.ScenarioConfig>.Instance.messageLineSpacing	= 0.8f;
		biscuit.Utils.SingletonMonoBehaviour<biscuit.Scenario.ScenarioConfig>.Instance.lipsync				= true;
		biscuit.Utils.SingletonMonoBehaviour<Y3.Utils.BackKeyManager>.Instance.BlockBackKey = true;
		biscuit.Utils.SingletonMonoBehaviour<ModalController>.Instance.IsCompleteBlockBackKeyNoChange = true;
	}

	internal	override	void	OnLoaded( object data)
	{
		biscuit.Utils.SingletonMonoBehaviour<biscuit.Scenario.ScenarioConfig>.Instance.auto = false;
		// In the tutorial the payload is a TutorialSendData wrapping the DownloadSetting,
		// otherwise it is the DownloadSetting itself; a payload of any other type makes the cast
		// throw.
		if ( Y3.Tutorial.TutorialRootController.Tutee)
		{
			var	SendData	= (Y3.Tutorial.TutorialSendData)data;
			downloadSetting	= (DownloadSetting)SendData.data;
		}
		else
		{
			downloadSetting	= (DownloadSetting)data;
		}
		// Saved before any callback can change the client's crypt type.
		crypt_buffer = biscuit.Utils.SingletonMonoBehaviour<APIClient>.Instance.CryptType;
		privateDownloader.Initialize( downloadSetting.ScenarioID);
		// Starts the chain: the version of "scenario/<id>" is checked and VersionCheckEnd receives
		// the local and server entries.
		GameResourceVersion.ProgressDownload( "scenario/" + downloadSetting.ScenarioID, VersionCheckEnd , ApiErrorCallback);
	}

	void  VersionCheckEnd( GameResourceVersionEntity local , GameResourceVersionEntity server)
	{
		// Matching versions skip the list check and the download entirely. A null entry on either
		// side, such as no local record yet, counts as a mismatch and falls through to the list
		// check.
		if ( local != null && server != null && local.Equals( server))
		{
			DownloadComplete();
			return;
		}
		// The resource list is fetched with the endpoint, basic auth and encryption turned off;
		// each exit path below restores them.
		biscuit.Utils.SingletonMonoBehaviour<APIClient>.Instance.UseEndPoint( false);
		biscuit.Utils.SingletonMonoBehaviour<APIClient>.Instance.EnableBasicAuth = false;
		biscuit.Utils.SingletonMonoBehaviour<APIClient>.Instance.CryptType = biscuit.Data.Crypt.CRYPT_TYPE.NONE;

		privateDownloader.ResourceListCheck(
			local,
			server,
			ListCheckEnd,
			obj => {
				// On a list-check error the user either retries, which restores the client
				// settings and reruns the version check from the start, or goes back to the
				// previous scene.
				ModalObject.Popup(
					"Layouts/Prefabs/Modal/GenericMsgBoxOkCancel",
					"通信エラーが発生しました。",
					"正常にシナリオデータがダウンロードできませんでした。\n再試行しますか？",
					"はい",
					"いいえ",
					() => {
						biscuit.Utils.SingletonMonoBehaviour<APIClient>.Instance.UseEndPoint( true);
						biscuit.Utils.SingletonMonoBehaviour<APIClient>.Instance.EnableBasicAuth	= true;
						biscuit.Utils.SingletonMonoBehaviour<APIClient>.Instance.CryptType = crypt_buffer;
						downloadTargetNum	= 0;
						downloadEndNum		= 0;
						GameResourceVersion.ProgressDownload( "scenario/" + downloadSetting.ScenarioID, VersionCheckEnd , ApiErrorCallback);
			},
					() => {
						ReturnPrevScene();
			});
	    });
	}

	void	VersionCheckFailed( APIClient.ErrorInfo error)
	{
		ApiErrorCallback(error);
	}

	/// <summary>
	/// dlNum is the number of files the list check found to download. Zero goes straight to
	/// DownloadComplete; a positive count starts the download at once in the tutorial, otherwise
	/// after a confirm dialog whose Skip returns to the previous scene.
	/// </summary>
	public	void	ListCheckEnd( int dlNum)
	{
		if ( dlNum > 0)
		{
			if ( Y3.Tutorial.TutorialRootController.Tutee)
			{
				ExecuteDownload();
			}
			else
			{
				ModalObject.Popup(
					"Layouts/Prefabs/Modal/GenericMsgBoxOkCancel",
					"シナリオデータダウンロード",
					"データのダウンロードを開始します\nWi-Fi環境でのダウンロードを推奨いたします",
					"OK",
					"Skip",
					() => {
						ExecuteDownload();
					},() => {
						ReturnPrevScene();
					});
			}
		}
		else
		{
			DownloadComplete();
		}
	}

	/// <summary>
	/// Completion goes to DownloadComplete and a dropped connection to DisconnectHandler; the two
	/// progress callbacks passed here have empty bodies.
	/// </summary>
	void	ExecuteDownload()
	{
		privateDownloader.ExecuteDownload(
			DownloadCallback,
			AssetBundleDownloadCallback,
			null,
			DownloadComplete,
			DisconnectHandler
		);
	}

	void	DownloadCallback( DownloadManager.ResourceInfo info)
	{
	}

	void	AssetBundleDownloadCallback( AssetBundleInfo info)
	{
	}

	void	ShowScenario()
	{
		// Registers three cue sheets (background music, sound effects, and one named after the
		// scenario ID), which ScenarioEndCallback removes by the same names. It then hands the
		// scenario text, both callbacks, the audio manager and a Y3DataLoader to the scenario
		// player.
		UnloadResource();
		Y3.Sound.Conductor.AddCueSheet( Y3.Utils.PathUtil.ToPersistentDataPathDirectoryPath( "snd/adv_bgm.acb") , Y3.Utils.PathUtil.ToPersistentDataPathDirectoryPath( "snd/adv_bgm.awb") , "adv_bgm");
		Y3.Sound.Conductor.AddCueSheet( Y3.Utils.PathUtil.ToPersistentDataPathDirectoryPath( "snd/adv_se.acb") , null , "adv_se");
		Y3.Sound.Conductor.AddCueSheet( Y3.Utils.PathUtil.ToPersistentDataPathDirectoryPath( "snd/" + downloadSetting.ScenarioID + ".acb")  , null , downloadSetting.ScenarioID);
		ScenarioLoader.ShowScenario(
			biscuit.Utils.SingletonMonoBehaviour<ScenarioPrivateResourceManager>.Instance.GetScenarioText( downloadSetting.ScenarioID),
			null,
			ScenarioInitCallback,
			ScenarioEndCallback,
			biscuit.Utils.SingletonMonoBehaviour<Y3.Scenario.AudioManager>.Instance,
			new Y3DataLoader()
		);
	}

	void	OnDestroy()
	{
		UnloadResource();
	}

	void	ScenarioInitCallback()
	{
		// ローディングオブジェクトの非表示
		if ( loading != null)
		{
			loading.SetActive( false);
		}
	}

	void	ScenarioEndCallback( string result)
	{
		// Unloads both resource managers' bundles and the three cue sheets added in ShowScenario
		// before leaving.
		biscuit.Utils.SingletonMonoBehaviour<ScenarioCommonResourceManager>.Instance.UnloadAllAssetBundles();
		biscuit.Utils.SingletonMonoBehaviour<ScenarioPrivateResourceManager>.Instance.UnloadAllAssetBundles();
		Y3.Sound.Conductor.RemoveCueSheet( "adv_bgm");
		Y3.Sound.Conductor.RemoveCueSheet( "adv_se");
		Y3.Sound.Conductor.RemoveCueSheet( downloadSetting.ScenarioID);
		// チュートリアルが終わったら専用の遷移先を設定する
		if ( Y3.Tutorial.TutorialRootController.Tutee)
		{
			// In the tutorial the state is advanced to Battle, and each of the three outcomes,
			// including the retry callback, goes to the battle scene.
			biscuit.Utils.SingletonMonoBehaviour<Y3.Tutorial.TutorialRootController>.Instance.ProcessUpdateState(
				Y3.Tutorial.TutorialState.Battle,
				arg => {
			ChangeToBattle();
		},arg => {
			ChangeToBattle();
		},retry => {
			ChangeToBattle();
		});
		}
		else
		{
			// Outside the tutorial the next scene is chosen after a one-second delay, and AddTo
			// disposes the timer if this object is destroyed first. A NextScene equal to the
			// battle preparation path takes the battle transition instead of a plain scene load.
			Observable.Timer( TimeSpan.FromSeconds( 1.0f)).Subscribe( _ => {
				if ( downloadSetting.NextScene == "App/Scenes/Battle/BattlePrepareScene")
				{
					ChangeToBattle();
				}
				else
				{
					GotoNextScene();
				}
			}).AddTo( gameObject);
		}
	}

	/// <summary>
	/// Clears the result stack, keeps the back key blocked and hides the header, if one exists,
	/// before running the transition coroutine.
	/// </summary>
	public	void	ChangeToBattle()
	{
		Y3.Data.DataStore.ResetResultStack();
		biscuit.Utils.SingletonMonoBehaviour<Y3.Utils.BackKeyManager>.Instance.BlockBackKey = true;
		// ヘッダー非表示
		if ( HeaderManager.Instance != null)
		{
			HeaderManager.Instance.ChangeToBattle( true);
		}
		StartCoroutine( BattleTransition());
	}

	IEnumerator	BattleTransition()
	{
		// Client settings are restored here because every battle route passes through this
		// coroutine.
		biscuit.Utils.SingletonMonoBehaviour<APIClient>.Instance.UseEndPoint( true);
		biscuit.Utils.SingletonMonoBehaviour<APIClient>.Instance.EnableBasicAuth = true;
		biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.CryptType = crypt_buffer;

		GameObject	transition = Y3.EffectCreator.Create( "Effects/Prefabs/Edit_Screen_Transition_001");
		Animator	animator = transition.GetComponent<Animator>();
		if ( animator == null)	// アニメーションがない
		{
			CloseScenarioViewScene();
			Y3.Scene.SceneTransfer.LoadSceneSingle( "App/Scenes/Battle/BattlePrepareScene");
			yield	break;
		}

		// Polls once per frame until the current state on layer 0 has played through once
		// (normalizedTime reaches 1.0), so the scene loads only after the transition effect
		// finishes.
		while ( animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
		{
			yield	return	null;
		}
		CloseScenarioViewScene();
		Y3.Scene.SceneTransfer.LoadSceneSingle( "App/Scenes/Battle/BattlePrepareScene");
	}

	void	GotoNextScene()
	{
		// A null or empty NextScene falls back to the home scene.
		string	next	= downloadSetting.NextScene;
		if (string.IsNullOrEmpty( next))
		{
			next = "App/Scenes/HomeScene";
		}
		biscuit.Utils.SingletonMonoBehaviour<APIClient>.Instance.UseEndPoint( true);
		biscuit.Utils.SingletonMonoBehaviour<APIClient>.Instance.EnableBasicAuth = true;
		biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.CryptType = crypt_buffer;
		// Back-key flags are released right before the load, as on every other exit route.
		CloseScenarioViewScene();
		Y3.Scene.SceneTransfer.LoadSceneSingle( next);
	}

	void	ReturnPrevScene()
	{
		// A null or empty PrevScene falls back to the home scene.
		string	prev	= downloadSetting.PrevScene;
		if (string.IsNullOrEmpty( prev))
		{
			prev = "App/Scenes/HomeScene";
		}
		biscuit.Utils.SingletonMonoBehaviour<APIClient>.Instance.UseEndPoint( true);
		biscuit.Utils.SingletonMonoBehaviour<APIClient>.Instance.EnableBasicAuth = true;
		biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.CryptType = crypt_buffer;
		CloseScenarioViewScene();
		Y3.Scene.SceneTransfer.LoadSceneSingle( prev);
	}

	void	DownloadComplete()
	{
		// Reached from matching versions, from an empty download list and after a finished
		// download, so the version info and manifest are saved on each route into playback.
		privateDownloader.SaveVersionInfo( true);
		privateDownloader.SaveAssetBundleManifest();
		biscuit.Utils.SingletonMonoBehaviour<APIClient>.Instance.UseEndPoint( true);
		biscuit.Utils.SingletonMonoBehaviour<APIClient>.Instance.EnableBasicAuth = true;
		biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.CryptType = crypt_buffer;
		// Playback starts only once the scenario bundle has finished loading, and the list of the
		// shared scenario bundles (read in the background) is there for the script's includes.
		privateDownloader.LoadAssetBundleAsync(
			"scenario/" + downloadSetting.ScenarioID,
			( string obj) => {
			Observable.EveryUpdate().Where( _ => biscuit.Utils.SingletonMonoBehaviour<ScenarioCommonResourceManager>.Instance.IsLoadLocalManifest()).Take( 1).Subscribe( _ => ShowScenario()).AddTo( gameObject);
			});
	}

	/// <summary>
	/// Retry restores the client, reinitializes the private downloader and reruns the whole version
	/// check; skipping goes to the next scene, not the previous one.
	/// </summary>
	void	DisconnectHandler()
	{
		// モーダル表示
		ModalObject.Popup(
			"Layouts/Prefabs/Modal/GenericMsgBoxOkCancel",
			"通信が切断されました",
			"データダウンロードの途中で、通信回線が切断されました。\n電波状況をご確認の上、再試行してください。",
			"再試行",
			"シナリオスキップ",
			() => {
			biscuit.Utils.SingletonMonoBehaviour<APIClient>.Instance.UseEndPoint( true);
			biscuit.Utils.SingletonMonoBehaviour<APIClient>.Instance.EnableBasicAuth = true;
			biscuit.Utils.SingletonMonoBehaviour<biscuit.Network.APIClient>.Instance.CryptType = crypt_buffer;
			privateDownloader.Initialize( downloadSetting.ScenarioID);
			downloadTargetNum	= 0;
			downloadEndNum		= 0;
			GameResourceVersion.ProgressDownload( "scenario/" + downloadSetting.ScenarioID, VersionCheckEnd , ApiErrorCallback);
		},
			() => {
			GotoNextScene();
		});
	}

	/// <summary>
	/// Undoes the back-key blocking set in Awake; it is called just before every scene load in this
	/// class.
	/// </summary>
	void	CloseScenarioViewScene()
	{
		biscuit.Utils.SingletonMonoBehaviour<Y3.Utils.BackKeyManager>.Instance.BlockBackKey = false;
		biscuit.Utils.SingletonMonoBehaviour<ModalController>.Instance.IsCompleteBlockBackKeyNoChange = false;
	}
}
