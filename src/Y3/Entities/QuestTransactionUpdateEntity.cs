/*
 * Response for updating a quest transaction. It holds the battle setup (battle info, brave
 * systems, deck, boss, enemies, wave timelines and tree hp) together with chapter, episode and
 * stage. The request path takes the quest id, then the transaction id.
 */
using System;
using UnityEngine;
using Y3.Data;
using Y3.Utils;

namespace Y3.Entities
{
	[Serializable]
	public class QuestTransactionUpdateEntity : BaseEntity<QuestTransactionUpdateEntity>,ITransactionUpdate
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
				return string.Format(configs[typeof(QuestTransactionUpdateEntity)].apiPath, quest_id, transaction_id);
			}

			public long quest_id;

			public long transaction_id;
		}

		public ChapterData chapter { get; set; }

		public EpisodeData episode { get; set; }

		public StageData stage { get; set; }

		public BattleInfo battle_info{ get; set; }

		public BraveSystemInfo[] brave_systems{ get; set; }

		public BattleDeck deck{ get; set; }

		public EnemyBossData boss { get; set; }

		public EnemyData[] enemies { get; set; }

		public WaveTimelinesData[] wave_timelines { get; set; }

		public int tree_hp{ get; set; }

		public override string ToString ()
		{
			return ConvertUtil.DumpObject (this);
		}
	}
}
