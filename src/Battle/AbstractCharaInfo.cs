/*
 * Holds one battle character's combat stats as plain settable properties, with neutral starting
 * values set by the constructor.
 */
using UnityEngine;
namespace Battle
{
	namespace BattleMain
	{
		public class AbstractCharaInfo
		{
			public AttributeType attribute_type{ get; set; }

			//コリジョン半径
			public float radius{ get; set; }

			//攻撃力
			public int attack{ get; set; }

			//おじゃま攻撃力
			public int object_attack{ get; set; }

			//HP
			public int hp{ get; set; }

			//攻撃射程
			public float attack_radius{ get; set; }

			//攻撃間隔
			public float attack_pace{ get; set; }

			//移動スピード
			public float move_speed{ get; set; }

			//防御力
			public int defense{ get; set; }

			//回避率
			public float avoid_rate{ get; set; }

			//命中率
			public float hit_rate{ get; set; }

			//会心率
			public float critical_rate{ get; set; }

			//会心倍率
			public float critical_plus_rate{ get; set; }

			//足場
			public float footing{ get; set; }

			/// <summary>
			/// Not assigned in the constructor, so it starts as false, the bool default.
			/// </summary>
			public bool different_line_attack{ get; set; }

			public int knockback_capacity{ get; set; }

			public AbstractCharaInfo ()
			{
				// Starts with no attribute until a caller assigns one.
				attribute_type = AttributeType.NONE;
				radius = 0f;
				attack = 0;
				object_attack = 0;
				hp = 0;
				attack_radius = 0f;
				attack_pace = 0f;
				move_speed = 0f;
				defense = 0;
				avoid_rate = 0f;
				// The one stat that starts nonzero: hit rate begins at 1, while every other number
				// starts at 0.
				hit_rate = 1f;
				critical_rate = 0f;
				critical_plus_rate = 0f;

				footing = 0f;
				knockback_capacity = 0;
			}

		}
	}
}
