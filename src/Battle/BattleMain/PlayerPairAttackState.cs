/*
 * Holds a pair in place while it fights one enemy. On entry both characters are told to stay. Each
 * frame the state is kept only while that enemy is still registered with the enemy manager and
 * inside the pair's move search area, and knockback suspends the check entirely. When the enemy is
 * lost, BackState picks the next state from the pair's recorded target enemy or target grid cell,
 * or asks the grid manager to re-search. Command-move and stay telegrams override it.
 */
using UnityEngine.UI;
using DG.Tweening;
using SkillEditor;
using UnityEngine;

namespace Battle.BattleMain
{
    /// <summary>
    /// プレイヤー攻撃状態.
    /// </summary>
    public class PlayerPairAttackState : BattleObjectState<PlayerPair>
    {
        /// <summary>
        /// Supplied by whichever state detected the enemy. Presence is checked through its
        /// GetInstanceID against the manager's keys, not by comparing references.
        /// </summary>
        Enemy targetEnemy;
        /// <summary>
        /// Initializes a new instance of the <see cref="Battle.BattleMain.PlayerPairAttackState"/> class.
        /// </summary>
        /// <param name="target">Target enemy.</param>
        public PlayerPairAttackState(Enemy target)
        {
            // Not checked for null; Execute calls GetInstanceID on it every frame after knockback
            // ends.
            targetEnemy = target;
        }

        /// <summary>
        /// [オーバーライド]ステートに入った際の初期化をする。
        /// </summary>
        /// <param name="entity">Entity.</param>
        public override void Enter(PlayerPair entity)
        {
            //ずらすのをやめた場合はそれぞれができるだけ接近する必要がある.
            MessageDispatcher.SendMessage(entity, entity.CharaFront, TelegramType.PlayerCharaStay);
            MessageDispatcher.SendMessage(entity, entity.CharaBack, TelegramType.PlayerCharaStay);
        }

        /// <summary>
        /// [オーバーライド]毎フレームの実行動作を記述する。
        /// </summary>
        /// <param name="entity">Entity.</param>
        public override void Execute(PlayerPair entity)
        {
            // During knockback the method returns before the target check, so this state survives
            // knockback even if the enemy leaves the area. The attack move state switches to stay
            // in the same case.
            if (entity.KnockbackEndTime > GameTime.BattleTime)
            {
                return;
            }

            //前方に同じ敵がいるのか確認する.(いなかったら遷移).
            if (EnemyManager.Instance.Enemys.ContainsKey(targetEnemy.GetInstanceID()))
            {
                // Both tests are needed. The key check catches an enemy removed from the manager;
                // IsHitEnemy catches one still alive but outside the trigger area.
                if (entity.MoveSearcheArea.IsHitEnemy(targetEnemy))
                {
                    return;
                }
            }

            //条件を満たせなくなった事を知らせる.
            BackState(entity);
        }

        /// <summary>
        /// ターゲットが条件を満たさなくなった場合のステート.
        /// </summary>
        void BackState(PlayerPair entity)
        {
            // A recorded target enemy takes priority over a recorded grid cell.
            if (entity.isTargetEnemy)
            {
                if (!(EnemyManager.Instance.Enemys.ContainsKey(entity.targetEnemyId)))
                {
                    entity.isTargetEnemy = false;
                    if ((entity.targetGameX != -1) || (entity.targetGameY != -1))
                    {
                        //左に行き過ぎると上手く動かないので、押し戻す.
                        int targetGameX = entity.targetGameX;
                        // Columns 10 and above are clamped to 9. For example, target cell (12, 3)
                        // becomes a command move to (9, 3), while (7, 3) is used unchanged.
                        if (targetGameX >= 10)
                        {
                            //右側なのでおしり（左）に出す.
                            targetGameX = 9;
                        }
                        // Only X is clamped. CommandMoveState.Enter then writes the clamped X back
                        // into the pair's targetGameX.
                        entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairCommandMoveState(targetGameX, entity.targetGameY));
                    }
                    else
                    {
                        //探しなおさせる.
                        BattleGridManager.Instance.ReSerche(entity.PairId, entity.currentGameX, entity.currentGameY);
                    }
                    // The return skips the lookup below, which would need the now-missing key.
                    return;
                }
                // The key was confirmed above, so the indexer lookup has a matching entry.
                Enemy targetEnemy = EnemyManager.Instance.Enemys[entity.targetEnemyId];
                //敵が上限を超えた場合は追うのやめる.
                if (targetEnemy.currentGameX >= 10)
                {
                    // For an enemy at column 10 or beyond, the pair stops chasing and re-searches
                    // from its current cell. This method does not change state in that case.
                    BattleGridManager.Instance.ReSerche(entity.PairId, entity.currentGameX, entity.currentGameY);
                }
                else
                {
                    entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairGoAheadState(targetEnemy.Position, false));
                }
            }
            else
            {
                // As elsewhere, the test uses OR: only (-1, -1) counts as "no cell" and leads to
                // stay.
                if ((entity.targetGameX != -1) || (entity.targetGameY != -1))
                {
                    // Unlike the target-enemy branch above, X is not clamped here.
                    entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairCommandMoveState(entity.targetGameX, entity.targetGameY));
                }
                else
                {
                    entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairStayState());
                }
            }
        }

        /// <summary>
        /// [オーバーライド]誰かから通知を受け取った際の動作を記述する。
        /// </summary>
        /// <returns><c>true</c>, if message was ised, <c>false</c> otherwise.</returns>
        /// <param name="entity">Entity.</param>
        /// <param name="telegram">Telegram.</param>
        public override bool OnMessage(PlayerPair entity, BattleObjectTelegram telegram)
        {
            // Only the two telegrams acted on return true; others return false.
            switch (telegram.msgType)
            {
                case Battle.BattleMain.TelegramType.PlayerPairCommandMove:
                    entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairCommandMoveState(telegram.extraMsg.targetGameX, telegram.extraMsg.targetGameY));
                    return true;
                case Battle.BattleMain.TelegramType.PlayerPairStay:
                    entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairStayState());
                    return true;
                default:
                    return false;
            }
        }
    }
}
