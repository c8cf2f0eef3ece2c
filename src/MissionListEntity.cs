/*
 * Response shape for the mission list: a beginner-complete flag, achievement-count reward
 * progress, and missions keyed by string. Each mission carries its progress, its rewards and the
 * screen it links to. The request has no fields.
 */
using System.Collections.Generic;
using Y3.Data;
using Y3.Entities;
using Y3.Scene;
using UnityEngine;

public class MissionListEntity : BaseEntity<MissionListEntity>
{
	public bool beginner_complete;
	public ArchivementData achievement_count_reward;
	public Dictionary<string, MissionData> missions;

	/// ミッションの情報
	public struct MissionData
	{
		public long id;
		public string title;
		public string reward; //rewardのmessage
		public int rank;
		public string transition_screen_kind;

		//進捗
		public int progress;
		//最大進捗値
		public int max_progress;
		//通知レポート済みフラグ
		public bool reported;	

		//報酬配列
		public RewardData[] rewards;

		public bool Completed(){
			// This checks equality only. Progress 5 of 5 counts as complete, while 6 of 5 or 4 of
			// 5 does not.
			return progress == max_progress;
		}

		/// <summary>
		/// 遷移する画面のScenePathList.SceneInfoを返す
		/// </summary>
		/// <returns>The scene info.</returns>
		public ScenePathList.APISceneInfo GetSceneInfo(){
			// The lookup key is transition_screen_kind, so an unknown kind gets whatever
			// ScenePathList returns for it.
			return ScenePathList.GetSceneInfo (transition_screen_kind);
		}
	}
	public class Request : EntityRequest
	{
		public Request(){
		}
	}

	public struct AdvData{
		public long id;
		public string adv_id;
		public bool watched;
	}

	public struct ArchivementData{
		public int achievement_count;
		public int min_progress;
		public int max_progress;
		public int[] target_achievement_counts;
	}

	public struct RewardData
	{
		public ItemCategory item_category;
		public long item_master_id;
		public int quantity;
	}
}
