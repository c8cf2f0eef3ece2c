/*
 * Drives a pair toward one chosen enemy. On entry it sends both characters toward a stored target
 * position. Each frame it checks three things in a fixed order: whether knockback is active,
 * whether the front character already has an attack target, and whether the chosen enemy still
 * lives. Once that enemy is dead it falls back through a chain: return home if stopped away from
 * home, re-aim at a move target found by the front character, chase the pair's recorded target
 * enemy, head for a recorded grid cell, or stay. Command-move and stay telegrams override all of
 * this.
 */
using UnityEngine.UI;
using DG.Tweening;
using SkillEditor;
using UnityEngine;

namespace Battle.BattleMain
{
    /// <summary>
    /// プレイヤー攻撃移動状態.
    /// </summary>
    public class PlayerPairAttackMoveState : BattleObjectState<PlayerPair>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Battle.BattleMain.PlayerPairAttackMoveState"/> class.
        /// </summary>
        /// <param name="targetPos">Target position.</param>
        public PlayerPairAttackMoveState(Vector2 targetPos, int TargetId)
        {
            this.TargetPos = targetPos;
            // The enemy is looked up once here, and this constructor does not check that TargetId
            // is a key of Enemys. The reference is kept, so a later death is seen through IsDead
            // rather than by looking the id up again.
            this.TargetEnemy = EnemyManager.Instance.Enemys[TargetId];
        }

        /// <summary>
        /// 目標座標.
        /// </summary>
        /// <value>The target position.</value>
        private Vector2 TargetPos { get; set; }

        /// <summary>
        /// 目標敵.
        /// </summary>
        /// <value>The target enemy.</value>
        private Enemy TargetEnemy { get; set; }

        /// <summary>
        /// [オーバーライド]ステートに入った際の初期化をする。
        /// </summary>
        /// <param name="entity">Entity.</param>
        public override void Enter(PlayerPair entity)
        {
            //目標を代入する.
            ExtraMessage extra = new ExtraMessage();
            extra.TargetPos = TargetPos;
            // Front and back receive the same message object and the same target position, so both
            // characters head for one point.
            MessageDispatcher.SendMessage(entity, entity.CharaFront, TelegramType.PlayerCharaGoAhead, extra); 
            MessageDispatcher.SendMessage(entity, entity.CharaBack, TelegramType.PlayerCharaGoAhead, extra); 
        }

        /// <summary>
        /// [オーバーライド]毎フレームの実行動作を記述する。
        /// </summary>
        /// <param name="entity">Entity.</param>
        public override void Execute(PlayerPair entity)
        {
            // While KnockbackEndTime is still ahead of battle time, the attack move is abandoned
            // for the stay state rather than paused.
            if (entity.KnockbackEndTime > GameTime.BattleTime)
            {
                Debug.Log("<color=blue>Knockback</color> AttackMove To StayState", entity.gameObject);
                entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairStayState());
                return;
            }

            // This runs before the chase branch, so an enemy already in the front character's
            // attack range wins even while the chosen enemy is alive.
            Enemy targetEnemy = entity.CharaFront.SearchAttackTargetEnemy();
            if (targetEnemy != null)
            {
                entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairAttackState(targetEnemy));
                return;
            }
            //移動中の攻撃コマンドはここで対処.
            if ((TargetEnemy != null) && (!TargetEnemy.IsDead))
            {
                //一定速度で敵に近づく.
                entity.GoAheadPerFrame(TargetPos, false, false, false, 1f);
                // While the chosen enemy lives, the move result is ignored and TargetPos keeps its
                // constructor value. The state can then be left only by knockback, the front
                // character's attack search, or a telegram.
                return;
            }
            else
            {
                //移動状態じゃなくて、ホームないんだったら、ホーム地点に戻る.
                if (!entity.IsMove())
                {
                    // The home check runs only when the pair is not moving, and only if the grid
                    // manager has a position set for this pair id.
                    BattleGridManager.PositionSet positionSet = BattleGridManager.Instance.GetPairPositionSet(entity.PairId);
                    if (positionSet != null)
                    {
                        float distance = Vector2.Distance(entity.transform.position, positionSet.PosObj.transform.position);
                        // 0.5 world units is the tolerance. For example, a pair 0.3 units from its
                        // grid anchor counts as home and falls through to the searches below,
                        // while one 0.6 units away is sent home.
                        if (distance >= 0.5f)
                        {
                            Debug.Log("GoHome!!!", entity.gameObject);
                            // The second argument, true, becomes the go-ahead state's ignorePlayer
                            // flag.
                            entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairGoAheadState(entity.HomePosition, true));
                            return;
                        }
                    }
                }

                Enemy moveTargetEnemy = entity.CharaFront.SearchMoveTargetEnemy();
                if(moveTargetEnemy!=null){
                    // Updating TargetPos does not change state, so the whole chain runs again next
                    // frame.
                    TargetPos = moveTargetEnemy.Position;
                }
                else
                {
                    if (entity.isTargetEnemy)
                    {
                        // A stale recorded id is cleared and the frame ends. The next frame then
                        // takes the grid-cell branch or stays.
                        if (!(EnemyManager.Instance.Enemys.ContainsKey(entity.targetEnemyId)))
                        {
                            entity.isTargetEnemy = false;
                            return;
                        }

                        Enemy targetEnemy2 = EnemyManager.Instance.Enemys[entity.targetEnemyId];
                        entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairGoAheadState(targetEnemy2.Position, false));
                    }
                    else
                    {
                        // The test uses OR, so a cell with only one coordinate at -1, such as (3,
                        // -1), is still passed to GetPosition. Only (-1, -1) leads to the stay
                        // state.
                        if ((entity.targetGameX != -1) || (entity.targetGameY != -1))
                        {
                            Vector2 targetPos = BattleGridManager.Instance.GetPosition(entity.targetGameX, entity.targetGameY);
                            entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairGoAheadState(targetPos, false));
                        }
                        else
                        {
                            entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairStayState());
                        }
                    }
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
            // Only the two telegrams acted on return true; every other type returns false so the
            // caller can see it was not handled here.
            switch (telegram.msgType)
            {
                case Battle.BattleMain.TelegramType.PlayerPairCommandMove:
                    // The new state takes its grid coordinates from the telegram's extraMsg.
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
