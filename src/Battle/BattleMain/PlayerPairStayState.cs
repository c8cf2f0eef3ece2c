/*
 * Drives a player pair while it waits at its grid slot. On entry it tells both characters to stay.
 * Each frame it decides whether to keep waiting, step sideways, return home, chase an enemy, or
 * ask BattleGridManager to search for a new slot. Execute does nothing while knockback is still
 * running, and it first checks that the grid manager still holds a stay slot for the pair. Under a
 * SUCCESS move result the checks run in a fixed priority: drift from the slot, attack target,
 * approaching enemy, anger, forced target, and finally distance from HomePosition. Move commands
 * that arrive by message switch the pair to a command-move state.
 */
using UnityEngine;

namespace Battle.BattleMain
{
    /// <summary>
    /// ペア待機状態
    /// </summary>
    public class PlayerPairStayState : BattleObjectState<PlayerPair>
    {
        /// <summary>
        /// HomePositionからの距離がこの値以下であれば何もしない
        /// </summary>
        private const float MAX_HOME_DISTANCE = 0.2f;

        /// <summary>
        /// 生成
        /// </summary>
        public PlayerPairStayState() { }

        /// <summary>
        /// 開始直後
        /// </summary>
        /// <param name="entity"></param>
        public override void Enter(PlayerPair entity)
        {
            base.Enter(entity);
            // Each character of the pair gets a PlayerCharaStay telegram from the pair with a
            // delay of 0f.
            MessageDispatcher.SendMessage(entity, entity.CharaFront, TelegramType.PlayerCharaStay, null, 0f);
            MessageDispatcher.SendMessage(entity, entity.CharaBack, TelegramType.PlayerCharaStay, null, 0f);
        }

        /// <summary>
        /// 毎フレーム
        /// </summary>
        /// <param name="entity"></param>
        public override void Execute(PlayerPair entity)
        {
            // While KnockbackEndTime is still ahead of the battle clock, every check below is
            // skipped. For example, with KnockbackEndTime 12.5 and BattleTime 12.0 the method
            // returns at once.
            if (entity.KnockbackEndTime > GameTime.BattleTime)
            {
                return;
            }
            BattleGridManager.PositionSet pos;
            // If the grid manager no longer confirms a stay slot for this pair, the forced target
            // is dropped. A new search then starts from the grid cell the pair stands on, and the
            // state itself is left unchanged this frame.
            if (!BattleGridManager.Instance.CheckPairStay(entity.PairId))
            {
                // ターゲットを初期化しておく
                entity.isTargetEnemy = false;

                // 再抽選
                BattleGridManager.GridPos p = BattleGridManager.Instance.GetPoint(entity.Position);
                BattleGridManager.Instance.ReSerche(entity.PairId, p.X, p.Y);
                return;
            }

            // Vector2.left and Vector2.right move the go-ahead target exactly one world unit along
            // x. STOP_ONLY leaves the pair waiting in place.
            MoveResultType moveResult = entity.CalcPlayerMoveResult();
            switch (moveResult)
            {
                case MoveResultType.STOP_AND_MOVE_LEFT:
                    entity.Fsm.ChangeState(new PlayerPairGoAheadState(entity.Position + Vector2.left, false));
                    break;

                case MoveResultType.STOP_AND_MOVE_RIGHT:
                    entity.Fsm.ChangeState(new PlayerPairGoAheadState(entity.Position + Vector2.right, false));
                    break;

                case MoveResultType.STOP_ONLY:
                    break;

                // Only SUCCESS runs the targeting logic. Each branch below that changes state or
                // requests a search returns, so a later check cannot override it in the same
                // frame.
                case MoveResultType.SUCCESS:
                    // 移動中はスキャンしない
                    if (!entity.IsMove())
                    {
                        // 行き違いで邪魔な場合があるので、少しのズレは無視する
                        pos = BattleGridManager.Instance.GetPairPositionSet(entity.PairId);
                        // GetPairPositionSet may return null, and then the drift check is skipped.
                        if (pos != null)
                        {
                            float distance = Vector2.Distance(entity.transform.position, pos.PosObj.transform.position);
                            // A gap of 0.5 or more between the pair and its slot object sends the
                            // pair back. A smaller gap, such as 0.3 caused by passing another
                            // pair, is ignored. The move target is HomePosition, not the slot
                            // object's position.
                            if (distance >= 0.5f)
                            {
                                Debug.Log("GoHome!!!", entity.gameObject);
                                // 本来のポジションまで移動する
                                entity.Fsm.ChangeState(new PlayerPairGoAheadState(entity.HomePosition, true));
                                return;
                            }
                        }
                    }

                    // プレイヤーに向かってくるやつはいないか（最も近いやつ選択）
                    Enemy frontEnemy = entity.CharaFront.SearchMoveTargetEnemy();
                    // The back character may be absent, so its search runs only when CharaBack
                    // exists and the front character found nothing.
                    if (frontEnemy == null && entity.CharaBack != null)
                    {
                        // FrontがNULLの場合は、Backを見る
                        frontEnemy = entity.CharaBack.SearchMoveTargetEnemy();
                    }
                    // 属性による特攻敵がいればそっちを優先する
                    Enemy attackEnemy = entity.CharaFront.SearchAttackTargetEnemy();
                    if (attackEnemy == null && entity.CharaBack != null)
                    {
                        // FrontがNULLの場合は、Backを見る
                        attackEnemy = entity.CharaBack.SearchAttackTargetEnemy();
                    }

                    // Knockback damage is reset only when no attack target exists. When an attack
                    // target exists, this state returns without changing state, so it takes
                    // priority over the approaching-enemy check.
                    if (attackEnemy == null)
                    {
                        entity.CurrentKnockbackDamage = 0;
                    }
                    // 攻撃目標が存在する場合は、優先する
                    if (attackEnemy != null)
                    {
                        return;
                    }

                    if (frontEnemy != null)
                    {
                        // The chase state receives the enemy's current position and its instance
                        // ID.
                        entity.Fsm.ChangeState(new PlayerPairAttackMoveState(frontEnemy.Position, frontEnemy.GetInstanceID()));
                        return;
                    }

                    // 怒り状態なら、後ろに下がる
                    if (entity.StatusMgr.IsAilStatusExist(AilmentType.ANGER))
                    {
                        // An angry pair asks for a slot one column to the left, but only if that
                        // column is 3 or more. From column 5 it searches at column 4. From column
                        // 3 the candidate would be 2, so nothing is requested. The method returns
                        // either way, so the taunt and home checks are skipped while the pair is
                        // angry.
                        BattleGridManager.GridPos tmpGridPos = BattleGridManager.Instance.GetPoint(entity.Position);
                        int nextPosX = tmpGridPos.X - 1;
                        if (nextPosX >= 3)
                        {
                            BattleGridManager.Instance.ReSerche(entity.PairId, nextPosX, tmpGridPos.Y);
                        }

                        return;
                    }

                    // 強制挑発で追加された攻撃目標が消えていたら切る
                    if (entity.isTargetEnemy)
                    {
                        // The forced target is looked up by targetEnemyId. While that enemy is
                        // registered and alive, the pair heads to its current position. A missing
                        // or dead enemy triggers a release instead.
                        bool isRelease = false;
                        if (EnemyManager.Instance.Enemys.ContainsKey(entity.targetEnemyId))
                        {
                            Enemy enemy = EnemyManager.Instance.Enemys[entity.targetEnemyId];
                            if (!enemy.IsDead)
                            {
                                entity.Fsm.ChangeState(new PlayerPairGoAheadState(enemy.Position, false));
                                return;
                            }
                            else
                            {
                                isRelease = true;
                            }
                        }
                        else
                        {
                            isRelease = true;
                        }

                        if (isRelease)
                        {
                            // 対象がいなくなっていたらターゲットを開放し、再抽選にする
                            entity.isTargetEnemy = false;
                            // After the release, a new slot search starts from the pair's current
                            // grid cell.
                            BattleGridManager.GridPos tmpGridPos = BattleGridManager.Instance.GetPoint(entity.Position);
                            BattleGridManager.Instance.ReSerche(entity.PairId, tmpGridPos.X, tmpGridPos.Y);
                            return;
                        }
                    }

                    // どちらかと言えば、ホームに行きたい状態ならホームに戻る
                    // （逃げ回るだけなど、生成から外れていた場合の対処）
                    if (Vector2.Distance(entity.Position, entity.HomePosition) > MAX_HOME_DISTANCE)
                    {
                        entity.Fsm.ChangeState(new PlayerPairGoAheadState(entity.HomePosition, true));
                    }

                    break;
            }
        }
        

        /// <summary>
        /// 状態更新中に通知を受け取る
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="telegram"></param>
        /// <returns></returns>
        public override bool OnMessage(PlayerPair entity, BattleObjectTelegram telegram)
        {
            // Only the command-move telegram is handled here. It switches state using the target
            // grid coordinates carried in extraMsg, and every other type returns false as
            // unhandled.
            switch (telegram.msgType)
            {
                // 移動指示
                case TelegramType.PlayerPairCommandMove:
                    entity.Fsm.ChangeState(new PlayerPairCommandMoveState(telegram.extraMsg.targetGameX, telegram.extraMsg.targetGameY));
                    return true;

                default:
                    return false;
            }
        }
    }
}
