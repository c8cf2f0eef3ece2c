/*
 * Holds an enemy's battle parameters as three layers: a private base set that the stat setters
 * write, an additive layer (addStatus) and a multiplier layer (mulStatus). Each stat getter
 * combines them as base × mul + add. The constructor gives the multiplier collection one entry
 * from initForMul, keyed by float.MaxValue. Writing a stat and then reading it back can therefore
 * return a different number. The remaining properties are per-enemy configuration (movement, lane
 * changes, skills, drops) and runtime counters and timestamps that battle code reads and writes
 * directly.
 */
using UnityEngine;
using System.Collections.Generic;
using biscuit;

namespace Battle.BattleMain
{	
	public abstract class EnemyStatus : BattleObject
	{
		/// <summary>
		/// Only the stat setters below write to baseStatus. No getter returns it directly, so
		/// outside code sees base values only after mulStatus and addStatus are applied.
		/// </summary>
		private BattleObjectStatus baseStatus = new BattleObjectStatus();

        public EnemyStatus()
		{
			baseStatus = new BattleObjectStatus();
			baseStatus.init();
			
			addStatus = new BattleObjectStatuses();
			
			mulStatus = new BattleObjectStatuses();
			BattleObjectStatus b = new BattleObjectStatus();
			b.initForMul();
			// After construction mulStatus always holds this one entry, keyed by float.MaxValue,
			// so the getters never read an empty multiplier collection.
			mulStatus.Add(float.MaxValue, b);
			
			// Ailments start as an empty collection. The other reference-typed properties, such as
			// enemyName, PassiveSkills, activeSkill and activeSkills, are not set here and stay
			// null until assigned.
			ailments = new StatusAilments();
		}
		
        public virtual int battleLevel
        {
            get;
            set;
        }
        
        public BattleObjectStatuses addStatus{
            get;
            set;
        }
        
        public BattleObjectStatuses mulStatus{
            get;
            set;
        }
        
        public StatusAilments ailments{
            get;
            set;
        }
        
        public virtual int currentHp
        {
            get;
            set;
        }

		/// <summary>
		/// The setter writes only the base value. With a multiplier of 1.5 and an addition of 7,
		/// setting 100 reads back as (int)(100 × 1.5 + 7) = 157.
		/// </summary>
		public int maxHp
		{
			// The cast to int truncates toward zero: base 33 × mul 0.5 + add 0 = 16.5, which reads
			// as 16. The same truncation applies to attack and defense.
			get { return (int)(baseStatus.maxHp * mulStatus.maxHp + addStatus.maxHp); }
			set { 
				baseStatus.maxHp = value;				
			}
		}
        
        public int attack
        {
            get { return (int)(baseStatus.attack * mulStatus.attack + addStatus.attack); }
            set { 
				baseStatus.attack = value;
			}
        }
        
        public float attackPace
        {
            // Float stats such as this one are neither truncated nor clamped, so a negative
            // addition can make them negative.
            get { return baseStatus.attackPace * mulStatus.attackPace + addStatus.attackPace; }
            set { 
				baseStatus.attackPace = value;
			}
        }
        
        public float attackRadius
        {
            get { return baseStatus.attackRadius * mulStatus.attackRadius + addStatus.attackRadius; }
            set { 
				baseStatus.attackRadius = value;
			}
        }
        
        public int defense
        {
            get { return (int)(baseStatus.defense * mulStatus.defense + addStatus.defense); }
            set { 
				baseStatus.defense = value;
			}
        }
        
        public float moveSpeed
        {
            get {
                // moveSpeed is the only stat clamped at 0: base 2 × mul 1 + add −3 = −1, which
                // reads as 0, so a large slow never reverses movement.
                return Mathf.Max(baseStatus.moveSpeed * mulStatus.moveSpeed + addStatus.moveSpeed, 0);
            }
            set { 
				baseStatus.moveSpeed = value;
			}
        }

        public float avoidRate
        {
			get { return baseStatus.avoidRate * mulStatus.avoidRate + addStatus.avoidRate; }
			set { 
				baseStatus.avoidRate = value;
			}
        }
        
        public float hitRate
        {
			get { return baseStatus.hitRate * mulStatus.hitRate + addStatus.hitRate; }
			set { 
				baseStatus.hitRate = value;
			}
        }
        
        public float criticalRate
        {
			get { return baseStatus.criticalRate * mulStatus.criticalRate + addStatus.criticalRate; }
			set { 
				baseStatus.criticalRate = value;
			}
        }
        
        public float footing
        {
			get { return baseStatus.footing * mulStatus.footing + addStatus.footing; }
			set { 
				baseStatus.footing = value;
			}
        }
        
        public float kikiDamageStopRate
        {
			get { return baseStatus.kikiDamageStopRate * mulStatus.kikiDamageStopRate + addStatus.kikiDamageStopRate; }
			set { 
				baseStatus.kikiDamageStopRate = value;
			}
        }

        public float radius
        {
            get { return baseStatus.radius * mulStatus.radius + addStatus.radius; }
            set { 
				baseStatus.radius = value;
			}
        }

		public virtual AttributeType attributeType{
			get;
			set;
		}

		/// <summary>
		/// 撃破時経験値
		/// </summary>
		public int exp {
			get;
			set;
		}

		/// <summary>
		/// 被攻撃時経験値
		/// </summary>
		public int expPerAttack {
			get;
			set;
		}

		/// <summary>
		/// ボスだけの表示がある
		/// </summary>
		public bool isBoss {
			get;
			set;
		}

		/// <summary>
		/// 画像などのスケール
		/// </summary>
		public EnemySizeType sizeType {
			get;
			set;
		}

		/// <summary>
		/// 画像、アニメーションの種類
		/// </summary>
		public int enemyType {
			get;
			set;
		}

		/// <summary>
		/// 宝箱種類
		/// </summary>
		public long dropBoxType {
			get;
			set;
		}
		
		/// <summary>
		/// 装備ドロップ率
		/// </summary>
		public float battleItemDropRate {
			get;
			set;
		}

		/// <summary>
		/// 装備ドロップID
		/// </summary>
		public int battleItemId {
			get;
			set;
		}
		
		/// <summary>
		/// エネミー発見通知
		/// </summary>
		public bool notice {
			get;
			set;
		}

		public string enemyName {
			get;
			set;
		}

		/// <summary>
		/// 敵に合致して斜めにする場合true
		/// </summary>
		public bool vertex {
			get;
			set;
		}

		/// <summary>
		/// 攻撃エフェクトサイズ
		/// </summary>
		public int attackEffectSize {
			get;
			set;
		}

		/// <summary>
		/// パッシブスキル情報（取得経験値UPなど）
		/// </summary>
		public List<PassiveSkill> PassiveSkills {
			get;
			set;
		}
		
		/// <summary>
		/// POSがEnemyと同じ場合のエフェクトの高さ
		/// 合致フォーメーションの場合はMainCharaの2倍を指定
		/// </summary>
		public float hitEffectHeigh {
			get;
			set;
		}

		/// <summary>
		/// From here on, the movement and lane-change fields configure behaviour, and the counters
		/// and last-time fields further down are runtime state. Their defaults are 0 (or the enum's
		/// zero value) until battle code sets them.
		/// </summary>
		public EnemyMoveType moveType {
			get;
			set;
		}
		public float moveToX {
			get;
			set;
		}
		public float waitTime {
			get;
			set;
		}
		public float moveTime {
			get;
			set;
		}

		public EnemyLineChangeMoveType lineChangeMoveType {
			get;
			set;
		}
		public EnemyLineChangeTriggerType lineChangeTriggerType {
			get;
			set;
		}
		public int lineChangeMaxCount {
			get;
			set;
		}
		public float lineChangeInterval {
			get;
			set;
		}

		/// <summary>
		/// 通常時スキル
		/// </summary>
		public ActiveSkill activeSkill {
			get;
			set;
		}

		/// <summary>
		/// 中間発動
		/// (index:0~)の値が残HP*100の値になった場合、その値以下の添え字を使ったスキルが発動される
		/// </summary>
		public List<ActiveSkill> activeSkills {
			get;
			set;
		}
		/// <summary>
		/// アクティブスキル開始時間
		/// </summary>
		public float firstActiveSkillInterval {
			get;
			set;
		}
		public float activeSkillInterval {
			get;
			set;
		}
		public float attackInterval {
			get;
			set;
		}
		public EnemyHpGaugeType hpGaugeType {
			get;
			set;
		}

		public float moveStartTime {
			get;
			set;
		}
		
		/// <summary>
		/// Read together with lineChangeMaxCount: this is how many lane changes the enemy has made
		/// so far.
		/// </summary>
		public int lineChangeCount {
			get;
			set;
		}
		
		public int lineChangeTriggerCount {
			get;
			set;
		}
		
		/// <summary>
		/// 最後にレーンチェンジした時間
		/// </summary>
		public float lastLineChangeTime {
			get;
			set;
		}
		/// <summary>
		/// 最後にスキルを発動させた時間
		/// </summary>
		public float lastActiveSkillTime {
			get;
			set;
		}
		/// <summary>
		/// 最後に攻撃した時間
		/// </summary>
		public float lastAttackTime {
			get;
			set;
		}
		/// <summary>
		/// アクティブスキル開始時間
		/// </summary>
		public float firstActiveSkillTime {
			get;
			set;
		}
	}
}
