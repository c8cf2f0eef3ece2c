/*
 * Idle combat state. The character stands still and attacks each frame once its attack interval
 * has passed. A locked target enemy is tried first. Otherwise a middle-attack character hits every
 * enemy its search returns, and any other character hits the single enemy its search returns. Each
 * attack stamps LastAttackedTime, which gates the next attack.
 */
using UnityEngine;
using System.Linq;
using System;

namespace Battle.BattleMain
{
	public class PlayerCharaStayState : BattleObjectState<PlayerChara>
	{
		public override void Enter (PlayerChara entity)
		{
			base.Enter(entity);
			entity.view.Flip(false);
			entity.view.Walk(false);
		}


		public override void Execute (PlayerChara entity)
		{
			//最終攻撃より、攻撃間隔が狭い場合は攻撃しない
			if (GameTime.BattleTime < entity.LastAttackedTime + entity.CalAttackPace)
			{
				return;
			}

			//敵をターゲット中だった場合(CRのみ)
			if (entity.Pair.isTargetEnemy)
			{
				Enemy targetEnemy = null;
				// A target id missing from the enemy table leaves targetEnemy null, so control
				// falls through to the area search below.
				if(!EnemyManager.Instance.Enemys.ContainsKey(entity.Pair.targetEnemyId))
				{
					//ターゲットのEnemyが消えてる時はそのままスルー
				}
				else
				{
					targetEnemy = EnemyManager.Instance.Enemys[entity.Pair.targetEnemyId];

					//ターゲット中の敵が攻撃範囲外に出ていたらめ
					if(targetEnemy != null && targetEnemy.currentGameX > 10)
					{
						targetEnemy = null;
					}
				}

				// 攻撃する
				if (targetEnemy != null)
				{
					entity.Attack(targetEnemy);

					//最終攻撃タイムをセット
					entity.LastAttackedTime = GameTime.BattleTime;
					return;
				}

				// A failed lock does not return, so the normal area search still runs in this
				// frame.
				entity.view.Flip(false);
				entity.view.Walk(false);
			}

			//全回避キャラは範囲タイプは全キャラが攻撃対象
			if(entity.isMiddleAttack)
			{
				//攻撃対象の敵を攻撃範囲から検索
				var targetEnemies = entity.SearchAttackTargetEnemies();
				//攻撃対象なしだった場合は処理抜ける
				if (targetEnemies.Count <= 0)
				{
					entity.view.Flip(false);
					entity.view.Walk(false);
					return;
				}

				//対象の敵全員に攻撃
				foreach(Enemy e in targetEnemies)
				{
					entity.Attack(e);
				}

				//最終攻撃タイムをセット
				entity.LastAttackedTime = GameTime.BattleTime;

			}
			//CR通常タイプは近い敵1体に攻撃
			else
			{
				//攻撃対象の敵を攻撃範囲から検索
				Enemy targetEnemy = entity.SearchAttackTargetEnemy();

				// 攻撃する
				if (targetEnemy != null)
				{
					entity.Attack(targetEnemy);

					//最終攻撃タイムをセット
					entity.LastAttackedTime = GameTime.BattleTime;

				}
				//攻撃可能な敵が見つからなかった場合処理を抜ける
				else
				{
					entity.view.Flip(false);
					entity.view.Walk(false);
				}
			}

		}


		public override bool OnMessage (PlayerChara entity, BattleObjectTelegram telegram)
		{
			var msgType = telegram.msgType;
			switch (msgType)
			{
				//目的地へ歩いて移動するメッセージを受け取った
				case TelegramType.PlayerCharaGoAhead:
					//行動状態はそのままで穴から出るので直接遷移できないらしい
					entity.Fsm.ChangeState(new PlayerCharaGoAheadState(telegram.extraMsg.TargetPos));
					return true;
				case TelegramType.PlayerCharaStay:
					return true;

				//アクティブスキルを発動する
				case TelegramType.PlayerCharaUseActiveSkill:
					entity.Fsm.ChangeState(new PlayerCharaUseActiveSkillState());
					return true;
			}

			return false;
		}
	}
}
