/*
 * Result of updating one mission: the reward message and items for that mission, plus the
 * achievement-count rewards and the character and voice IDs for the animation that follows. The
 * request formats the mission id into the configured API path.
 */
using System.Collections.Generic;
using UnityEngine;
using Y3.Entities;
using Y3.Data;

[System.Serializable]
public class MissionUpdateEntity : BaseEntity<MissionUpdateEntity>
{
	public long mission_id;
	public string reward_message;
	public List<MissionReward> mission_rewards;

	//mission画面の最後に呼び出す
	public List<MissionReward> achievement_count_rewards;
	public Animation achievement_count_animation;

	public struct MissionReward
	{
		public ItemCategory item_category;
		public long item_master_id;
		public int quantity;		
	}

	public struct Animation{
		//キャラクター
		public long target_character_master_id;
		//モブキャラの絵
		public long making_character_master_id;
		//ボイス
		public string target_voice_id;
	}

	public class Request : EntityRequest
	{
		private long mission_id;

		public Request(long id){
			this.mission_id = id;
		}

		public override string ApiFullURL ()
		{
			// Same pattern as the list request: the {0} slot in the configured path receives
			// mission_id.
			return string.Format(configs[typeof(MissionUpdateEntity)].apiPath, mission_id);
		}
	}
}
