/*
 * Holds a player character's stats in three layers: a base value, a multiplier set and an additive
 * set. Each layered stat getter returns base times multiplier plus addend. Each setter writes only
 * the base, so buffs stay separate from the loaded value. Integer stats truncate the result, and
 * move speed is clamped at zero.
 */
using System;
using System.Collections.Generic;
using Battle.BattleMain;
using Y3.Data;

namespace Battle.BattleMain
{
	public abstract class PlayerCharaStatus : BattleObject
	{
		public PlayerCharaStatus ()
		{
			// baseStatus is replaced here, so the field initializer's instance is not the one
			// kept.
			baseStatus = new BattleObjectStatus();
			baseStatus.init();
			addStatus = new BattleObjectStatuses();
			mulStatus = new BattleObjectStatuses();
			BattleObjectStatus status = new BattleObjectStatus ();
			// mulStatus starts with one entry from initForMul keyed by Single.MaxValue, while
			// addStatus starts empty.
			status.initForMul();
			mulStatus.Add(Single.MaxValue, status);
			ailments = new StatusAilments();
			PassiveSkills = new List<PassiveSkill>();
		}


		BattleObjectStatus		baseStatus = new BattleObjectStatus ();
		public BattleObjectStatuses addStatus { get; set; }
		public BattleObjectStatuses mulStatus { get; set; }
		public StatusAilments   ailments { get; set; }
		public bool				isLeader { get; set; }
		public long				cardId { get; set; }
		public int				deckOrder { get; set; }
		public int				maxHp
		{
			// Example: base 1000, multiplier 1.2 and addend 50 give (int)(1200 + 50) = 1250; the
			// cast truncates, so 1250.9 would become 1250.
			get { return (int)(baseStatus.maxHp * mulStatus.maxHp + addStatus.maxHp); }
			set { baseStatus.maxHp = value; }
		}
		public int				attack
		{
			get { return (int)(baseStatus.attack * mulStatus.attack + addStatus.attack); }
			set { baseStatus.attack = value; }
		}
		public float			attackPace
		{
			get { return (baseStatus.attackPace * mulStatus.attackPace + addStatus.attackPace); }
			set { baseStatus.attackPace = value; }
		}
		public float			attackRadius
		{
			get { return (baseStatus.attackRadius * mulStatus.attackRadius + addStatus.attackRadius); }
			set { baseStatus.attackRadius = value; }
		}
		/// <summary>
		/// Unlike the stats around it, this is a plain flag with no base, multiplier or addend
		/// layers.
		/// </summary>
		public bool				differentLineAttack
		{ set; get; }
		public int				defense
		{
			get { return (int)(baseStatus.defense * mulStatus.defense + addStatus.defense); }
			set { baseStatus.defense = value; }
		}
		public float			moveSpeed
		{
			// The clamp keeps negative addends from giving a negative speed; base 2, multiplier 1
			// and addend -3 give max(-1, 0) = 0.
			get { return Math.Max((baseStatus.moveSpeed * mulStatus.moveSpeed + addStatus.moveSpeed), 0.0f); }
			set { baseStatus.moveSpeed = value; }
		}
		public float			avoidRate
		{
			get { return (baseStatus.avoidRate * mulStatus.avoidRate + addStatus.avoidRate); }
			set { baseStatus.avoidRate = value; }
		}
		public float			hitRate
		{
			get { return (baseStatus.hitRate * mulStatus.hitRate + addStatus.hitRate); }
			set { baseStatus.hitRate = value; }
		}
		public float			criticalRate
		{
			get { return (baseStatus.criticalRate * mulStatus.criticalRate + addStatus.criticalRate); }
			set { baseStatus.criticalRate = value; }
		}
		public float			criticalPlusRate
		{
			get { return (baseStatus.criticalPlusRate * mulStatus.criticalPlusRate + addStatus.criticalPlusRate); }
			set { baseStatus.criticalPlusRate = value; }
		}
		public float			footing
		{
			get { return (baseStatus.footing * mulStatus.footing + addStatus.footing); }
			set { baseStatus.footing = value; }
		}
		public float			radius
		{
			get { return (baseStatus.radius * mulStatus.radius + addStatus.radius); }
			set { baseStatus.radius = value; }
		}
		public PlayerCharaType  charaType { set; get; }
		public AttackType		attackType  { set;get; }
		public ActiveSkill		activeSkill { get; set; }
		public List<PassiveSkill> PassiveSkills { get; set; }
	}
}
