/*
 * Sends a battle result for a quest transaction, filling the path with the quest id and then the
 * transaction id. It gets back the updated chapter, episode, stage and battle summary.
 */
using System;
using UnityEngine;
using Y3.Data;

namespace Y3.Entities
{
	[Serializable]
	public class QuestTransactionResultEntity : BaseEntity<QuestTransactionResultEntity>
	{

		[Serializable]
		public class Request : EntityRequest
		{
			public override string ToString()
			{
				return string.Format("id:{0}", quest_id);
			}

			public override string ApiFullURL()
			{
				return string.Format(configs[typeof(QuestTransactionResultEntity)].apiPath, quest_id, transaction_id);
			}
			
			public long quest_id;

			public long transaction_id;

			public BattleResultData battle_result;
		}

		public ChapterData chapter;
		public EpisodeData episode;
		public StageData stage;
		public QuestTransactionBattleInfo battle_result;

		/// <summary>
		/// Stub response with fixed master ids. Episode and stage are finished, and the stage is
		/// unlocked with score_finished_count 3. battle_result is left as it is in baseItem.
		/// </summary>
		public QuestTransactionResultEntity AquireStubResult(QuestTransactionResultEntity baseItem, EntityRequest req)
		{
			baseItem.chapter = new ChapterData(){ master_id = 1 };
			baseItem.episode = new EpisodeData(){ master_id = 1, finish = true };
			baseItem.stage = new StageData(){ master_id = 8, finish = true, locked = false, score_finished_count = 3 };

			return baseItem;
		}
	}
}
