/*
 * Fills one mission row from mission data and replaces the placeholder button with a report or
 * challenge button cloned from a prefab. MissionBoxView reads ReceiveBtn and MissionData after
 * SetData to attach its click handler, so SetData must run first.
 */
using P31RestKit;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Y3;
using Y3.Utils;
using Y3.Scene;
using Y3.Data;
using Y3.Config;
using DG.Tweening;

public class MissionNodeView : MonoBehaviour
{
	[SerializeField]
	private Button btPerform;
	[SerializeField]
	private Text lblReward;
	[SerializeField]
	private Text lblDesc;
	[SerializeField]
	private Text lblCount;
	[SerializeField]
	private BarGauge barGauge;
	[SerializeField]
	private Button rewardButtonPrefab;
	[SerializeField]
	private Button tryButtonPrefab;
	[SerializeField]
	private RectTransform icon;
	private Button button;
	private MissionListEntity.MissionData missionData;
	public Button ReceiveBtn
	{
		get
		{
			return button;
		}
	}

	public MissionListEntity.MissionData MissionData
	{
		get
		{
			return missionData;
		}
	}

	public long ID
	{
		get;
		set;
	}

	public void SetData(MissionListEntity.MissionData data)
	{
		missionData = data;
		ID = missionData.id;
		lblDesc.text = missionData.title;
		lblCount.text = missionData.rank.ToString();
		barGauge.MaxValue = missionData.max_progress;
		barGauge.Value = missionData.progress;
		Button button;
		// Completed missions get a report button, which is disabled and relabelled once reported.
		// Other missions get a challenge button, which is hidden when transition_screen_kind is
		// empty.
		if (missionData.Completed())
		{
			button = (Button)UnityEngine.Object.Instantiate(rewardButtonPrefab, base.transform, false);
			button.GetComponentInChildren<Text>().text = ConvertUtil.ConvertToString(TextData.IDs.Mission_Report);
			if (missionData.reported)
			{
				button.interactable = false;
				button.GetComponentInChildren<Text>().text = ConvertUtil.ConvertToString(TextData.IDs.Mission_Reported);
			}
		}
		else
		{
			button = (Button)UnityEngine.Object.Instantiate(tryButtonPrefab, base.transform, false);
			button.GetComponentInChildren<Text>().text = ConvertUtil.ConvertToString(TextData.IDs.Mission_Challenge);
			button.gameObject.SetActive(!string.IsNullOrEmpty(missionData.transition_screen_kind));
		}
		// The new button takes the placeholder's position and size, and the placeholder is then
		// hidden.
		button.GetComponent<RectTransform>().localPosition = btPerform.GetComponent<RectTransform>().localPosition;
		button.GetComponent<RectTransform>().sizeDelta = btPerform.GetComponent<RectTransform>().sizeDelta;
		this.button = button;
		btPerform.gameObject.SetActive(false);
		// Clears the icon holder so that only one thumbnail remains.
		foreach (Transform item in icon)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		// Only the first reward is shown, so the mission needs at least one reward.
		MissionListEntity.RewardData presentData = missionData.rewards[0];
		Tuple<BaseMasterData, string, string> tuple = ResourceUtil.CreateThumbnail(presentData.item_category, presentData.item_master_id, icon);
		lblReward.text = tuple.Item2 + "x" + presentData.quantity;
		// Card and accessory thumbnails are moved down 10 units.
		if (presentData.item_category == ItemCategory.Card || presentData.item_category == ItemCategory.Accessory)
		{
			Vector3 localPosition = icon.transform.localPosition;
			localPosition.y -= 10f;
			icon.transform.localPosition = localPosition;
		}
	}
}
