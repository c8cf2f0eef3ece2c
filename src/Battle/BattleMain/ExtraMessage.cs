/*
 * Plain data holder with no behaviour: a target given as a scene vector and integer game
 * coordinates, the enemy and player character involved, and values such as hit count, fixed damage
 * and compatibility, heal amount, skill point change, an added value, the enemy's alive status,
 * attribute and exp figures.
 */
using UnityEngine;

namespace Battle.BattleMain
{
	public class ExtraMessage
	{
		public ExtraMessage ()
		{
		}
		
		public Vector2 TargetPos {
			get;
			set;
		}
		
		public int targetGameX {
			get;
			set;
		}
		
		public int targetGameY {
			get;
			set;
		}
		
		public Enemy enemy {
			get;
			set;
		}
		
		public PlayerChara playerChara {
			get;
			set;
		}
		
		public float skillPointDiff {
			get;
			set;
		}
		
		public int HitCount {
			get;
			set;
		}
		
		public int FixedDamage {
			get;
			set;
		}
		
		public AttackCompatibitityType FixedCompatibitity {
			get;
			set;
		}
		
		public int HealAmount {
			get;
			set;
		}
		
		public float AddValue {
			get;
			set;
		}
		
		public EnemySendAliveStatus enemyAlive {
			get;
			set;
		}
		
		public AttributeType enemyAttributeType {
			get;
			set;
		}
		
		
		public int enemyExp {
			get;
			set;
		}
		
		public int enemyExpPerAttack {
			get;
			set;
		}
	}
}
