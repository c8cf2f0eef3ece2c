/*
 * Runs alongside whatever state a player character is in. Each frame it ends timed multiplier,
 * additive and ailment effects that have run out. It also handles battle messages that apply in
 * any state: counters, skill hits, knockback, level-up, healing, stuns, a lost game and the attack
 * animation. A return of true marks a message as consumed, and unknown types return false.
 */
using UnityEngine;
using Y3.Data;

namespace Battle.BattleMain
{
	public class PlayerCharaGlobalState : BattleObjectState<PlayerChara>
	{
		private const float headFrequency = 10.0f;

		/// <summary>
		/// Static, so one value is shared by all player characters rather than held per character.
		/// </summary>
		public static float LastAttackedTime { get; set; }	//最後に攻撃が発動した時刻


		public override void Execute (PlayerChara entity)
		{
			//持続時間切れの状態異常の解除
			entity.mulStatus.EndCheck();
            entity.addStatus.EndCheck();
            entity.ailments.EndCheck();
		}


		#region メッセージ処理関数
		public override bool OnMessage(PlayerChara entity, BattleObjectTelegram telegram)
		{
			var msgType = telegram.msgType;
			switch (msgType)
			{
				//カウンター攻撃を受けた
				case TelegramType.PlayerCharaWasCountered:
					{
						entity.WasCountered(telegram.extraMsg.enemy);
					}
					return true;

				//アクティブスキルの攻撃を受けた
				case TelegramType.PlayerCharaWasAttackedActiveSkill:
					{
						var enemy = telegram.sender as Enemy;
						entity.WasAttackedActiveSkill(enemy, telegram.extraMsg.FixedDamage, telegram.extraMsg.FixedCompatibitity);
					}
					return true;

				//ノックバックを受けた
				case TelegramType.PlayerCharaKnockbacked:
					{

						// AddValue arrives as a float and is truncated toward zero to give the new
						// row, so 2.7 becomes 2.
						int newGameY = (int)telegram.extraMsg.AddValue;
                        entity.Pair.ActiveKnockback(newGameY);
					}
					return true;

				//敵からの攻撃を受けた
				case TelegramType.PlayerCharaHit:
					// Consumed here without any action.
					return true;

				//レベルアップした
				case TelegramType.PlayerCharaLevelUp:
					{
						entity.LevelUp();
					}
					return true;


				//回復する
				//状態異常StatusAilments利用した回復スキルでの回復時に使用
				case TelegramType.PlayerCharaHeal:
					{
						var addValue = telegram.extraMsg.HealAmount;

						entity.Heal(addValue);
					}
					return true;
				//スタンさせる
				case TelegramType.PlayerCharaStan:
					{
						// A stun is added only when none already exists, so existing stuns
						// are not stacked by this message.
						if(!entity.Pair.StatusMgr.IsAilStatusExist(AilmentType.STAN))
						{
							// AddValue is reused here as the argument for building the stun part.
							SkillPartInfo info = SkillPartInfo.CreateStanSkillPartInfo(telegram.extraMsg.AddValue);
							entity.Pair.StatusMgr.AddBuffPart(info);
						}
					}
					return true;

                case TelegramType.GameControllerLose:
                    // After a lost game the state machine moves to PlayerNoActionState, which
                    // hides the pinch balloon and leaves every message unhandled.
                    entity.Fsm.ChangeState(new PlayerNoActionState());
                    return true;

                case TelegramType.PlayerAttackAnime:
                    entity.AttackAnime(telegram.extraMsg.enemy);

                    return true;

            }

			return false;
		}
		#endregion
	}
}
