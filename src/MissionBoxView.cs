/*
 * Renders the mission list, the achievement progress bar with its milestone markers, and the
 * reward dialogs that follow a mission report. CreateMissions builds one node per mission and
 * wires each node's button to OnSelectMission. For a completed mission, OnSelectMission asks the
 * scene controller to report it; otherwise it offers a jump to the scene where the mission can be
 * done. A report result goes to OnLoadedResult, which shows a reward popup. If there are
 * achievement-count rewards, ShowEffect and EndEffect play an effect and show a second popup, and
 * then the controller's data is refreshed.
 */
using P31RestKit;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using Y3.Scene;
using Y3;
using UniRx;
using Y3.UI;
using Y3.Data;
using Y3.Utils;
using Y3.Sound;
using Y3.Config;
using biscuit;
using DRAVILOR.Sound;

public class MissionBoxView : MonoBehaviour
{
	[SerializeField]
	private MissionNodeView missionNode;
	[SerializeField]
	private Transform container;
	[SerializeField]
	private Y3.View.FillProgressBar progressBar;
	[SerializeField]
	private Text numArchivement;
	[SerializeField]
	public Button btnCloseMission;
	[SerializeField]
	public Button btnAdv;
	[SerializeField]
	private Image titleImage;
	[SerializeField]
	private Sprite beginnerImage;
	[SerializeField]
	private Sprite advanceImage;
	[SerializeField]
	private RectTransform archivementPointPrefab;
	[SerializeField]
	private RectTransform archivementPoints;
	[SerializeField]
	private MissionRewardReport rewardItemPrefab;
	[SerializeField]
	private GridLayoutGroup rewardContaierPrefab;
	private IDisposable fullscreenTap;
	private MissionSceneRootController _controller;
	private List<MissionNodeView> nodes;
	private BotamochiGetController effect;
	private MissionListEntity.ArchivementData previous;
	/// <summary>
	/// Each read looks up the root controller of the scene this object belongs to, so the value
	/// follows whatever controller that scene has at the time.
	/// </summary>
	private MissionSceneRootController Controller
	{
		get
		{
			_controller = SceneTransfer.GetSceneRootController<MissionSceneRootController>(base.gameObject.scene);
			return _controller;
		}
	}

	/// <summary>
	/// Callback for LoadMissionResult. It shows the mission rewards first, and only after that
	/// popup succeeds does it choose between the achievement effect and a plain refresh.
	/// </summary>
	private void OnLoadedResult(MissionUpdateEntity data)
	{
		ShowRewards(data.mission_rewards, ConvertUtil.ConvertToString(TextData.IDs.Mission_Reward_title), data.reward_message, delegate
		{
			if (data.achievement_count_rewards.Count > 0)
			{
				ShowEffect(data);
			}
			else
			{
				Controller.RefleshData();
			}
		});
	}

	private void ShowEffect(MissionUpdateEntity data)
	{
		// Disposes any earlier tap subscription so that only one fullscreen tap handler is live.
		if (fullscreenTap != null)
		{
			fullscreenTap.Dispose();
		}
		// A fully transparent overlay catches a tap anywhere without darkening the screen.
		FullScreenTap.ON(new Color(0f, 0f, 0f, 0f));
		// AddTo ties the subscription to this object's lifetime, so it is disposed if the view is
		// destroyed before a tap arrives.
		fullscreenTap = FullScreenTap.OnTapObservable().Subscribe(delegate
		{
			FullScreenTap.OFF();
			fullscreenTap.Dispose();
			fullscreenTap = null;
			EndEffect(data);
		}).AddTo(base.gameObject);
		// The effect gets the two character IDs and the voice from the response, and its next-page
		// callback leads to the same EndEffect as a screen tap.
		effect = EffectCreator.Create<BotamochiGetController>("Effects/Prefabs/Edit_Home_BotamochiGet_001");
		effect.bgp = new BotamochiGetParameter();
		effect.bgp.SDcharacter1ID = (int)data.achievement_count_animation.making_character_master_id;
		effect.bgp.SDcharacter2ID = (int)data.achievement_count_animation.target_character_master_id;
		effect.bgp.VoiceID = data.achievement_count_animation.target_voice_id;
		effect.bgp.NextPageCallback = delegate
		{
			EndEffect(data);
		};
	}

	/// <summary>
	/// Destroys the effect, then shows the achievement-count rewards after a 0.5 second delay and
	/// refreshes the controller's data once that popup succeeds.
	/// </summary>
	private void EndEffect(MissionUpdateEntity data)
	{
		UnityEngine.Object.Destroy(effect.gameObject);
		ShowRewards(data.achievement_count_rewards, ConvertUtil.ConvertToString(TextData.IDs.Mission_AchiementReward_title), data.reward_message, Controller.RefleshData, 0.5f);
	}

	/// <summary>
	/// Builds the reward dialog. The grid goes under the dialog's "base" component with one report
	/// row per reward, the title and description are filled in, and onSuccess runs after the
	/// dialog's success action when it is given.
	/// </summary>
	private void ShowRewards(List<MissionUpdateEntity.MissionReward> data, string title, string message, Action onSuccess = null, float delay = 0f)
	{
		new ModalObject("Layouts/Prefabs/Modal/EmptyRewardDialog").OnInit(delegate(Dictionary<string, ModalComponent> component, UnityEngine.Events.UnityAction OnSuccess, UnityEngine.Events.UnityAction OnFailure)
		{
			RectTransform rectTransform = component["base"].FetchComponent<RectTransform>();
			GridLayoutGroup gridLayoutGroup = (GridLayoutGroup)UnityEngine.Object.Instantiate(rewardContaierPrefab, rectTransform.transform, false);
			data.ForEach(delegate(MissionUpdateEntity.MissionReward i)
			{
				MissionRewardReport missionRewardReport = (MissionRewardReport)UnityEngine.Object.Instantiate(rewardItemPrefab, gridLayoutGroup.transform, false);
				missionRewardReport.Show(i);
			});
			component["title"].GetComponent<Text>().text = title;
			component["desc"].GetComponent<Text>().text = message;
		}).OnSuccess(delegate
		{
			if (onSuccess != null)
			{
				onSuccess();
			}
		})
			.ShowPopup(delay);
	}

	public void IsBeginnerComplete(bool complete)
	{
		titleImage.sprite = ((!complete) ? beginnerImage : advanceImage);
	}

	public void CreateMissions(List<MissionListEntity.MissionData> missions)
	{
		// Removes any previous nodes first so that repeated calls do not stack rows.
		if (nodes != null)
		{
			nodes.ForEach(delegate(MissionNodeView n)
			{
				UnityEngine.Object.Destroy(n.gameObject);
			});
		}
		// OrderBy after OrderByDescending re-sorts by reported with a stable sort, so the earlier
		// ordering becomes the tie-breaker. Unreported missions come first, and within each group
		// the completed ones lead, e.g. unreported-complete, unreported-incomplete,
		// reported-complete.
		List<MissionListEntity.MissionData> list = (from arg in missions.OrderByDescending((MissionListEntity.MissionData arg) => arg.Completed()).OrderBy((MissionListEntity.MissionData arg) => arg.reported)
			select arg).ToList();
		nodes = new List<MissionNodeView>();
		list.ForEach(delegate(MissionListEntity.MissionData e)
		{
			MissionNodeView node = (MissionNodeView)UnityEngine.Object.Instantiate(missionNode, container, false);
			node.SetData(e);
			nodes.Add(node);
			node.ReceiveBtn.onClick.AddListener(delegate
			{
				Conductor.PlaySE(SEList.system_se_common_button);
				OnSelectMission(node);
			});
		});
	}

	private void OnSelectMission(MissionNodeView node)
	{
		MissionListEntity.MissionData missionData = node.MissionData;
		// Completed missions are reported at once. The others lead to a confirmation popup.
		if (missionData.Completed())
		{
			Controller.LoadMissionResult(node.MissionData.id, OnLoadedResult);
			return;
		}
		ScenePathList.APISceneInfo sceneInfo = missionData.GetSceneInfo();
		// With no scene path, only an OK notice naming the mission appears. Otherwise the scene
		// changes only if the user confirms.
		if (string.IsNullOrEmpty(sceneInfo.scenePath))
		{
			ModalObject.Popup("Layouts/Prefabs/Modal/GenericMsgBoxOk", ConvertUtil.ConvertToString(TextData.IDs.Confirm), TextData.Format(TextData.IDs.Mission_Confirm_Try, missionData.title), ConvertUtil.ConvertToString(TextData.IDs.Ok), null, null, null);
		}
		else
		{
			ModalObject.Popup("Layouts/Prefabs/Modal/BlackAutoTextBox", ConvertUtil.ConvertToString(TextData.IDs.Confirm), TextData.Format(TextData.IDs.Mission_Confirm_Move, sceneInfo.sceneName), ConvertUtil.ConvertToString(TextData.IDs.Ok), ConvertUtil.ConvertToString(TextData.IDs.Cancel), delegate
			{
				MoveScene(sceneInfo);
			});
		}
	}

	private void MoveScene(ScenePathList.APISceneInfo sceneInfo)
	{
		SceneTransfer.LoadSceneAdditive(sceneInfo.scenePath, null, sceneInfo.sceneParam, true, false, true);
	}

	public void UpdateArchivement(MissionListEntity.ArchivementData archivement)
	{
		numArchivement.text = archivement.achievement_count.ToString();
		progressBar.Progress(archivement.min_progress, archivement.max_progress, archivement.achievement_count);
		// When the range bounds match the stored data, the existing markers still fit and only the
		// bar is updated.
		if (previous.max_progress == archivement.max_progress && previous.min_progress == archivement.min_progress)
		{
			progressBar.Progress(archivement.min_progress, archivement.max_progress, archivement.achievement_count);
			return;
		}
		// For a new range the bar restarts from zero, and the old milestone markers are removed
		// before the new ones are laid out.
		progressBar.Value = 0f;
		progressBar.Progress(archivement.min_progress, archivement.max_progress, archivement.achievement_count);
		foreach (Transform item in archivementPoints)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		// The range is spread over 1000 units. Example: min 10 and max 30 give 50 units per count,
		// so a target of 20 sits at x = 500.
		float xInterval = 1000f / (float)(archivement.max_progress - archivement.min_progress);
		// All is used as a loop. The delegate always returns true, so every target count gets a
		// marker.
		archivement.target_achievement_counts.All(delegate(int i)
		{
			RectTransform rectTransform = (RectTransform)UnityEngine.Object.Instantiate(archivementPointPrefab, archivementPoints, false);
			rectTransform.GetComponentInChildren<Text>().text = i.ToString();
			rectTransform.localPosition = new Vector3(xInterval * (float)(i - archivement.min_progress), 0f);
			return true;
		});
	}
}
