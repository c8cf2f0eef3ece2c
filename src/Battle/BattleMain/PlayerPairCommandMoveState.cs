/*
 * Moves a pair to a grid cell chosen by command, converting the cell to a world position once at
 * construction. On entry it writes the cell into the pair's target coordinates and HomePosition,
 * then sends both characters toward the recorded target enemy or that position. Each frame it
 * first looks for a reason to attack: the recorded target enemy coming into view, an enemy in the
 * front area after passing the target column, or an enemy on the target cell. Otherwise it
 * advances toward TargetPos, and on arrival it registers the reached cell, dropping to stay if
 * registration fails. A new command move restarts the state, while stay telegrams are absorbed.
 */
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;

namespace Battle.BattleMain
{
    /// <summary>
    /// ペア指定ポイント移動状態.
    /// </summary>
    public class PlayerPairCommandMoveState : BattleObjectState<PlayerPair>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Battle.BattleMain.PlayerPairCommandMoveState"/> class.
        /// </summary>
        /// <param name="gameX">Game x.</param>
        /// <param name="gameY">Game y.</param>
        public PlayerPairCommandMoveState(int gameX, int gameY)
        {
            // The cell is converted once. TargetPos changes later only when a recorded target
            // enemy overrides it in Execute.
            this.TargetPos = BattleGridManager.Instance.GetPosition(gameX, gameY);
            TargetGameX = gameX;
            TargetGameY = gameY;
            // Stays false for the state's lifetime, since nothing in this class sets it again. It
            // is passed to GoAheadPerFrame as the third argument.
            ignoreEnemy = false;
        }

        /// <summary>
        /// Gets or sets the target position.
        /// </summary>
        /// <value>The target position.</value>
        private Vector2 TargetPos { get; set; }

        /// <summary>
        /// Gets or sets the target game x.
        /// </summary>
        /// <value>The target game x.</value>
        private int TargetGameX { get; set; }

        /// <summary>
        /// Gets or sets the target game y.
        /// </summary>
        /// <value>The target game y.</value>
        private int TargetGameY { get; set; }

        /// <summary>
        /// The ignore enemy.
        /// </summary>
        private bool ignoreEnemy { get; set; }
        /// <summary>
        /// [オーバーライド]ステートに入った際の初期化をする。
        /// </summary>
        /// <param name="entity">Entity.</param>
        public override void Enter(PlayerPair entity)
        {
            //目的の地点をコピー
            if (entity.targetGameY != TargetGameY)
            {
                //エネミーが動いた結果座標が変わってる場合は書き換え。
                entity.targetGameY = TargetGameY;
            }
            // Both target coordinates and HomePosition are replaced, so after a command the pair's
            // home is the commanded cell's position. The attack move, ready and respawn states use
            // that home position.
            entity.targetGameX = TargetGameX;
            entity.HomePosition = TargetPos;

            //敵がいるか確認
            ExtraMessage extra = new ExtraMessage();
            // A recorded target enemy decides where the characters are sent, but TargetPos itself
            // stays the cell position until Execute updates it.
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
            //ターゲットに対しての挙動です。
            if (entity.isTargetEnemy)
            {
                //Idをもっていればいい
                if (EnemyManager.Instance.Enemys.ContainsKey(entity.targetEnemyId))
                {
                    Enemy targetEnemy = EnemyManager.Instance.Enemys[entity.targetEnemyId];
                    // The front-area check applies only when the target enemy is to the left of
                    // the pair (smaller x).
                    if (targetEnemy.Position.x < entity.Position.x)
                    {
                        if (targetEnemy.currentGameY == entity.targetGameY)
                        {
                            // Three more conditions must hold: the enemy is on the target row,
                            // oldGameY matches that row, and targetGameX is below 10. Then the
                            // nearest enemy in the front area becomes the attack target, which may
                            // not be the recorded enemy.
                            if ((entity.targetGameY == entity.oldGameY) && (entity.targetGameX < 10))
                            {
                                Enemy enemy1 = entity.MoveSearcheAreaFront.GetTargetEnemy();
                                if (enemy1 != null)
                                {
                                    //エネミーが見える.
                                    entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairAttackState(enemy1));
                                    return;
                                }

                            }
                        }
                    }
                    //見える敵がいた場合は、攻撃にする.
                    if (entity.MoveSearcheArea.IsHitEnemy(targetEnemy))
                    {
                        // Otherwise the pair attacks only if the recorded enemy itself is inside
                        // MoveSearcheArea.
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
                    // Here both coordinates must differ from -1 (AND), unlike the OR tests in the
                    // attack states. For example, (4, -1) re-searches from the current cell rather
                    // than the target cell.
                    if ((entity.targetGameX != -1) && (entity.targetGameY != -1))
                    {
                        //移動途中だった場合はターゲットだけ消去.
                        BattleGridManager.Instance.ReSerche(entity.PairId, entity.targetGameX, entity.targetGameY);
                    }
                    else
                    {
                        //探しなおさせる.
                        BattleGridManager.Instance.ReSerche(entity.PairId, entity.currentGameX, entity.currentGameY);
                    }
                    // The pair does not move on this frame.
                    return;
                }
            }
            else
            {
                //敵がいた場合は移動しない処理を追加.
                //敵がいるか確認
                if ((entity.targetGameX != -1) && (entity.targetGameY != -1))
                {
                    // The pair is right of its target column (targetGameX below currentGameX) and
                    // on the target row per oldGameY, so it attacks the nearest enemy in the front
                    // area instead of continuing.
                    if ((entity.targetGameX < entity.currentGameX) && (entity.targetGameY == entity.oldGameY))
                    {
                        Enemy enemy = entity.MoveSearcheAreaFront.GetTargetEnemy();
                        if (enemy != null)
                        {
                            // Column 10 still qualifies here: an enemy at 10 is attacked, one at
                            // 11 is not.
                            if (enemy.currentGameX <= 10)
                            {
                                //エネミーが見える.
                                entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairAttackState(enemy));
                                return;
                            }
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
                else
                {
                    //移動開始場所まで移動済みの場合は、死んでたら,近寄らない処理を挟む.
                    BattleGridManager.PositionSet positionSet = BattleGridManager.Instance.GetPositionSet(TargetGameX, TargetGameY);
                    // Reached when either pair target coordinate is -1, and the lookup uses this
                    // state's own TargetGameX/TargetGameY. ExistPairId of 0 or more means some
                    // pair is registered there; this pair's own id is not excluded.
                    if (positionSet.ExistPairId >= 0)
                    {
                        //他にチームがいたらやめる.
                        entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairStayState());
                        return;
                    }

                    //敵が入っていたら攻撃に.
                    if (positionSet.IsEnemy)
                    {
                        // The cell is flagged as holding an enemy, but an attack starts only if
                        // that enemy is also inside the search area.
                        Enemy enemy = entity.MoveSearcheArea.GetTargetEnemy(TargetGameX, TargetGameY);
                        if (enemy != null)
                        {
                            // Restores the pair's target coordinates to the commanded cell before
                            // attacking, so the attack state's BackState can return here through a
                            // command move.
                            entity.targetGameX = TargetGameX;
                            entity.targetGameY = TargetGameY;
                            entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairAttackState(enemy));
                            return;
                        }
                    }
                }
            }

            //目的地に向かって進む.
            MoveResultType result = entity.GoAheadPerFrame(TargetPos, true, ignoreEnemy, false, 0f);
            // Only SUCCESS and STOP_ONLY register a cell; MOVING and any other result fall out of
            // the switch and the pair keeps moving next frame.
            switch (result)
            {
                // A sidestep around an enemy aims somewhere other than the destination, so nothing
                // is registered.
                case MoveResultType.STOP_AND_MOVE_LEFT:
                case MoveResultType.STOP_AND_MOVE_RIGHT:
                //エネミーとの移動を避けるときは、目的地が違うので抜ける.
                break;
                case MoveResultType.SUCCESS:
                case MoveResultType.STOP_ONLY:
                {
                    //ゲーム位置に到着したのでここを登録する.
                    BattleGridManager.GridPos point = BattleGridManager.Instance.GetPoint(entity.Position);
                    // The cell comes from the pair's actual position, which may differ from the
                    // commanded cell if it stopped early. A return of -1 drops to stay; any other
                    // value leaves this state running, so the checks repeat next frame.
                    int detail = BattleGridManager.Instance.SetPositionSetPairExist(entity.PairId, point.X, point.Y);
                    if (detail == -1)
                    {
                        //他のペアがいたら何もしない処理へ.
                        entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairStayState());
                    }
                }
                // After SUCCESS or STOP_ONLY the method returns whether or not the state changed.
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
            // PlayerPairStay returns true without changing state. A command move therefore cannot
            // be interrupted by a stay telegram, only replaced by another command move.
            switch (telegram.msgType)
            {
                case Battle.BattleMain.TelegramType.PlayerPairCommandMove:
                    entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairCommandMoveState(telegram.extraMsg.targetGameX, telegram.extraMsg.targetGameY));
                    return true;
                case Battle.BattleMain.TelegramType.PlayerPairStay:
                    return true;
                default:
                    return false;
            }
        }
    }
}
