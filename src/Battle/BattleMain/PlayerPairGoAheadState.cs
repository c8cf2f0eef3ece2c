/*
 * Moves a pair automatically toward a world position; other states use it to chase an enemy,
 * return home or reach a grid cell. Entry aims both characters at the recorded target enemy if it
 * still exists, otherwise at TargetPos. Each frame it looks for an enemy to attack: the target
 * enemy coming into range, an enemy in the front area after passing the target column, or an enemy
 * on the target cell. Otherwise it steps toward TargetPos. On arrival it registers the reached
 * cell, makes that cell's position the new HomePosition, and switches to stay, without checking
 * whether another pair holds the cell.
 */
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;

namespace Battle.BattleMain
{
    /// <summary>
    /// ペア自動前進状態.
    /// </summary>
    public class PlayerPairGoAheadState : BattleObjectState<PlayerPair>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Battle.BattleMain.PlayerPairGoAheadState"/> class.
        /// </summary>
        /// <param name="targetPos">Target position.</param>
        /// <param name="ignorePlayer">If set to <c>true</c> ignore player.</param>
        public PlayerPairGoAheadState(Vector2 targetPos, bool ignorePlayer = false)
        {
            this.TargetPos = targetPos;
            // ignorePlayer is passed to GoAheadPerFrame as the second argument each frame, and
            // defaults to false when the caller omits it.
            this.ignorePlayer = ignorePlayer;
        }

        /// <summary>
        /// Gets or sets the target position.
        /// </summary>
        /// <value>The target position.</value>
        private Vector2 TargetPos { get; set; }

        /// <summary>
        /// The ignore player.
        /// </summary>
        private bool ignorePlayer { get; set; }

        /// <summary>
        /// [オーバーライド]ステートに入った際の初期化をする。
        /// </summary>
        /// <param name="entity">Entity.</param>
        public override void Enter(PlayerPair entity)
        {
            //目標を代入する.
            ExtraMessage extra = new ExtraMessage();
            // A recorded target enemy that still exists decides where the characters are sent;
            // TargetPos is used only as the fallback.
            if (entity.isTargetEnemy)
            {
                if (EnemyManager.Instance.Enemys.ContainsKey(entity.targetEnemyId))
                {
                    extra.TargetPos = EnemyManager.Instance.Enemys[entity.targetEnemyId].Position;
                }
                else
                {
                    extra.TargetPos = TargetPos;
                }
            }
            else
            {
                extra.TargetPos = TargetPos;
            }
            MessageDispatcher.SendMessage(entity, entity.CharaFront, TelegramType.PlayerCharaGoAhead, extra); 
            MessageDispatcher.SendMessage(entity, entity.CharaBack, TelegramType.PlayerCharaGoAhead, extra); 
        }

        /// <summary>
        /// [オーバーライド]毎フレームの実行動作を記述する。
        /// </summary>
        /// <param name="entity">Entity.</param>
        public override void Execute(PlayerPair entity)
        {
            //ターゲットと隣接してた場合.
            if (entity.isTargetEnemy)
            {
                //ターゲットに対しての挙動です。
                if (EnemyManager.Instance.Enemys.ContainsKey(entity.targetEnemyId))
                {
                    Enemy targetEnemy = EnemyManager.Instance.Enemys[entity.targetEnemyId];
                    // The front-area check applies only when the target enemy is to the left of
                    // the pair.
                    if (targetEnemy.Position.x < entity.Position.x)
                    {
                        //エネミーが自分より手前にいた場合は、対象がいないか確認する.
                        if (targetEnemy.currentGameY == entity.targetGameY)
                        {
                            //同じ段にいて、ちゃんと近づいている場合のみ.
                            if (entity.oldGameY == entity.targetGameY)
                            {
                                Debug.LogWarning("MoveSearcheAreaFront", entity.gameObject);
                                // There is no targetGameX below 10 condition here, unlike the
                                // command move. The nearest front-area enemy is taken for any
                                // target column, and it may not be the recorded enemy.
                                Enemy enemy = entity.MoveSearcheAreaFront.GetTargetEnemy();
                                if (enemy != null)
                                {
                                    //エネミーが見える.
                                    entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairAttackState(enemy));
                                    return;
                                }

                            }
                        }
                    }
                    //目の前にターゲットがいる場合は止まってアクションしてみる.
                    if (entity.MoveSearcheArea.IsHitEnemy(targetEnemy))
                    {
                        // The recorded enemy being inside MoveSearcheArea is enough to stop and
                        // attack it.
                        entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairAttackState(targetEnemy));
                        return;
                    }
                    // While the enemy is out of range, TargetPos follows its position each frame.
                    TargetPos = targetEnemy.Position;
                }
                else
                {
                    //反応がなくなった場合は、ターゲットを解除する.
                    entity.isTargetEnemy = false;
                    //探しなおさせる.
                    BattleGridManager.Instance.ReSerche(entity.PairId, entity.currentGameX, entity.currentGameY);
                    // Always re-searches from the current cell and skips movement this frame,
                    // whatever the target cell is.
                    return;
                }
            }
            else
            {
                //敵がいた場合は移動しない処理を追加.
                if ((entity.targetGameX != -1) && (entity.targetGameY != -1))
                {
                    //オーバーシュート(目的地を通り過ぎて戻ってきた場合).
                    if ((entity.targetGameX < entity.currentGameX) && (entity.targetGameY == entity.oldGameY))
                    {
                        // Overshoot: the pair is right of its target column on the target row. The
                        // nearest front-area enemy is attacked with no column limit, whereas the
                        // command move requires column 10 or less.
                        Enemy enemy = entity.MoveSearcheAreaFront.GetTargetEnemy();
                        if (enemy != null)
                        {
                            //エネミーが見える.
                            entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairAttackState(enemy));
                            return;
                        }
                    }
                    else
                    {
                        // Otherwise only an enemy that the grid manager places on exactly the
                        // target cell counts.
                        Enemy enemy = entity.MoveSearcheArea.GetTargetEnemy(entity.targetGameX, entity.targetGameY);
                        if (enemy != null)
                        {
                            entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairAttackState(enemy));
                            return;
                        }
                    }
                }

            }

            //目的地に向かって進む.
            MoveResultType result = entity.GoAheadPerFrame(TargetPos, ignorePlayer, false, false, 0f);
            // Only SUCCESS and STOP_ONLY end the move; MOVING and any other result fall out of the
            // switch, and the pair keeps moving next frame.
            switch (result)
            {
                // A sidestep around an enemy aims somewhere other than the destination, so arrival
                // is not handled.
                case MoveResultType.STOP_AND_MOVE_LEFT:
                case MoveResultType.STOP_AND_MOVE_RIGHT:
                //エネミーとの移動を避けるときは、目的地が違うので抜ける.
                break;
                case MoveResultType.SUCCESS:
                case MoveResultType.STOP_ONLY:
                //移動終了したらステイに遷移.
                //グリッド上に変換して、到着地点をホームポジションにしてあげる.
                BattleGridManager.GridPos point = BattleGridManager.Instance.GetPoint(entity.Position);
                // The return value is ignored, so the pair stays even when registration fails.
                BattleGridManager.Instance.SetPositionSetPairExist(entity.PairId, point.X, point.Y);
                // HomePosition becomes the grid position of the reached cell rather than the
                // pair's exact position, so a later return home aims at that grid point.
                entity.HomePosition = BattleGridManager.Instance.GetPosition(point.X, point.Y);
                entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairStayState());
                return;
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
