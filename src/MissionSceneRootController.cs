/*
 * Root controller of the mission screen. OnLoaded shows the mission view, requests the mission
 * list and wires the close and ad buttons. The list response updates the user cache and then fills
 * the view. LoadMissionResult sends one mission update and passes the result to the caller, and
 * RefleshData reloads both the header and the list.
 */
using UnityEngine;
using Y3;
using Y3.Entities;
using Y3.Scene;
using Y3.Data;
using Y3.Utils;
using biscuit.Network;
using biscuit.Utils;
using System.Linq;

public class MissionSceneRootController : GlobalNavSceneRootController
{
	[SerializeField]
	private MissionBoxView missionView;

	[SerializeField]
	private UILoading loading;

	private MissionListEntity data;

	// Use this for initialization
	private void Start ()
	{
		//ミッション画面単体で起動された場合はスタートシーンに遷移
		if (gameObject.scene.name != "App/Scenes/Mission/Mission") {
			SceneTransfer.LoadSceneSingle ("App/Scenes/StartScene");
		}
	}

	internal override void OnLoaded (object data)
	{
		// The incoming data is not passed on; the base controller receives null.
		base.OnLoaded (null);
		missionView.gameObject.SetActive (true);

		LoadMission ();

		//ボタン
		missionView.btnCloseMission.onClick.AddListener (delegate() {
			CloseMission ();
		});

		//広告評価のテストボタン
		missionView.btnAdv.onClick.AddListener (delegate() {
			// ここで個UpdateADVDataを呼び出す
			UpdateADVData (() => {
				Debug.Log("adv watched");
			});
		});
	}

	private void Hide ()
	{
		if (null != missionView) {
			Destroy (missionView.gameObject);
		}
	}

	private void LoadMission ()
	{
		// The overlay stays up until OnMissionLoaded hides it. The error and timeout callbacks are
		// the base controller's.
		loading.SetLoading ();

		Y3.Entities.BaseEntity<MissionListEntity>.Get (
			OnMissionLoaded,
			ApiErrorCallback,
			ApiTimeoutCallback);
	}

	public void RefleshData(){
		HeaderManager.Instance.LoadData ();
		LoadMission ();
	}

	private void OnMissionLoaded (MissionListEntity result)
	{
		loading.SetLoading (false);

		//先の実績受け取りで使用するため学外キャッシュを更新
		SingletonMonoBehaviour<UserManager>.Instance.Cache.mission_beginner_complete
            = result.beginner_complete;
		// The flag is saved before the empty check below, so the cache is updated even when no
		// missions come back.
		SingletonMonoBehaviour<UserManager>.Instance.SaveCache ();
		data = result;

		// With no missions, the view keeps its previous content and the achievement panel is not
		// updated either.
		if (result.missions.Count == 0) {
			return;
		}

		missionView.IsBeginnerComplete (result.beginner_complete);
		missionView.CreateMissions (result.missions.Values.ToList ());
		missionView.UpdateArchivement (result.achievement_count_reward);
	}

	public void LoadMissionResult (long missonId, System.Action<MissionUpdateEntity> onSuccess)
	{
		loading.SetLoading ();
		var req = new MissionUpdateEntity.Request (missonId);
		Y3.Entities.BaseEntity<MissionUpdateEntity>.Put (req,
			(x) => {				
				//お知らせ更新用のフックイベント
				loading.SetLoading (false);
				// Only this success path hides the overlay here; failures go to the base error and
				// timeout callbacks.
				onSuccess(x);
			},
			ApiErrorCallback,
			ApiTimeoutCallback);
	}

	private void UpdateADVData(System.Action onSuccess){
	}

	/// <summary>ミッションの受取や画面遷移</summary>
	private void OnDoMission (ScenePathList.APISceneInfo sceneInfo)
	{
		// The scene opens additively on top of this one, and the scene parameter from the API info
		// is passed as its data.
		SceneTransfer.LoadSceneAdditive (sceneInfo.scenePath, callback: null, data: sceneInfo.sceneParam);
	}

	// サマリー画面に移動
	private void CloseMission ()
	{
		SceneTransfer.Back ();
	}
}
