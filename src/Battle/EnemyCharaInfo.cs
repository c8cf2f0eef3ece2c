/*
 * Extends the enemy data type with a flag marking the enemy as a boss.
 */
using UnityEngine;
using Y3.Data;
namespace Battle
{
	namespace BattleMain
	{
		public class EnemyCharaInfo : EnemyData
		{
			public bool is_boss{ get; set; }
		}
	}
}
