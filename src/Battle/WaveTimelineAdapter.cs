/*
 * Caches the current quest's wave timelines, boss data, tree HP and loop time in static fields;
 * each getter reloads from the quest first when asked, otherwise it returns the cached values,
 * which are null or zero before any load.
 */
using UnityEngine;
using Y3.Data;
using System.Collections.Generic;
using System.Linq;

namespace Battle
{
	namespace BattleMain
	{
		public class WaveTimelineAdapter
		{
			static List<List<WaveTimelinesData>> list;
			static List<EnemyBossData> bossList;
			static float LoopTime;
			static int KikiMaxHp;

			public static List<List<WaveTimelinesData>> GetWaveTimeline(bool reload)
			{
				if (reload)
				{
					GetData();
				}
				return list;
			}

			public static void GetData()
			{
				var quest = BattlePrepareController.quest;
				// The quest's timelines become a single wave, so the outer list holds exactly one
				// entry.
				list = new List<List<WaveTimelinesData>>();
				list.Add(quest.wave_timelines.ToList());

				bossList = new List<EnemyBossData>();
				bossList.Add(quest.boss);

				KikiMaxHp = quest.tree_hp;
				LoopTime = 100f;
			}

			public static List<EnemyBossData> GetBossDatas(bool reload)
			{
				if (reload)
				{
					GetData();
				}
				return bossList;
			}

			public static float GetLoopTime(bool reload)
			{
				if (reload)
				{
					GetData();
				}
				return LoopTime;
			}

			public static int GetKikiHp(bool reload)
			{
				if (reload)
				{
					GetData();
				}
				return KikiMaxHp;
			}
		}
	}
}
