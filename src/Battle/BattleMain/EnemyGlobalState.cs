/*
 * Holds per-frame and message handling for an enemy. Execute runs the expiry checks for multiplier
 * status, additive status and ailments. OnMessage turns each known telegram type into an Enemy
 * call and returns true; it returns false for any other type. A lose telegram freezes the enemy by
 * switching it to EnemyNoActionState.
 */
using UnityEngine;
using Battle;

namespace Battle.BattleMain {
	/// <summary>
	/// Battleuに書いてある内容を実装.
	/// </summary>
	public class EnemyGlobalState : BattleObjectState<Enemy>{

	//========================================
	//
	//  コンストラクタ.

		/// <summary>
		/// Initializes a new instance of the <see cref="Battle.BattleMain.EnemyGlobalState"/> class.
		/// </summary>
		public EnemyGlobalState() {
		}

	//========================================
	//
	//  BattleObjectState<Enemy>から継承したメソッド.

		/// <summary>
		/// Execute this instance.
		/// </summary>
		public override void Execute(Enemy entity) {
            entity.mulStatus.EndCheck();
            entity.addStatus.EndCheck();
            entity.ailments.EndCheck();
		}

		/// <summary>
		/// On message.
		/// </summary>
		public override bool OnMessage(Enemy entity, BattleObjectTelegram telegram) {
			switch (telegram.msgType) {
                case TelegramType.EnemyWasAttacked:
                    entity.WasAttacked(telegram.extraMsg.playerChara);
                    return true;
                case TelegramType.EnemyWasAttackedActiveSkill:
                    // The sender is cast with as, so a sender that is not a PlayerChara arrives as
                    // null.
                    entity.WasAttackedActiveSkill(telegram.sender as PlayerChara, telegram.extraMsg.FixedDamage,  telegram.extraMsg.FixedCompatibitity);
                    return true;

                case TelegramType.EnemyKnockbacked:
                    // The float AddValue is truncated toward zero; for example, 2.7 gives a
                    // knockback of 2.
                    int knockbackNum = (int)telegram.extraMsg.AddValue;
                    entity.ActiveKnockback(knockbackNum);
                    return true;

                case TelegramType.EnemyStan:
                    // A stun telegram that arrives while the enemy is already stunned is ignored;
                    // it neither stacks nor resets the duration.
                    if (!entity.StatusMgr.IsAilStatusExist(AilmentType.STAN)) {
                        var info = SkillPartInfo.CreateStanSkillPartInfo(telegram.extraMsg.AddValue);//telegram.extraMsg.AddValueはスタン秒数
                        entity.StatusMgr.AddBuffPart(info);
                    }
                    return true;

				case TelegramType.GameControllerLose:
					//敗北フラグが立つとENEMYを止める
                    entity.Fsm.ChangeState(new EnemyNoActionState());
					return true;

				default:
					return false;
			}
		}
	}
}
