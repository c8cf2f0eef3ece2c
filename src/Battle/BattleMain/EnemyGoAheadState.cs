/*
 * Moves an enemy one grid step toward targetGameX/targetGameY, which EnemyThinkState sets. Each
 * frame it waits out stun and knockback, tries the active skill and an attack, and stops moving
 * for ACTIVE_MOVE_STOP enemies while the skill fires. A column change comes before a row change.
 * Reaching or passing the target cell records the stop time, counts the step and returns to
 * EnemyThinkState. Reaching column 12 or beyond costs one KikiHp and kills the enemy.
 */
using UnityEngine;
using Battle;

namespace Battle.BattleMain {
    /// <summary>
    /// Battleuに書いてある内容を実装.
    /// </summary>
    public class EnemyGoAheadState : BattleObjectState<Enemy> {

        private float endTime; //この時間になったらThinkState

        //========================================
        //
        //  コンストラクタ.


        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="Battle.BattleMain.EnemyGoAheadState"/> class.
        /// </summary>
        public EnemyGoAheadState() {

        }

    //========================================
    //
    //  BattleObjectState<Enemy>から継承したメソッド.

        /// <summary>
        /// On enter.
        /// </summary>
        public override void Enter(Enemy entity) {
            entity.view.Run();
        }

        /// <summary>
		/// Execute this instance.
		/// </summary>
		public override void Execute(Enemy entity) {
            if (entity.StatusMgr.IsAilStatusExist(AilmentType.STAN)) {
                entity.ActiveSkillCancell();
                return;
            }
            if (entity.Knockbacking) {
                return;
            }
            // The skill result is used only by the ACTIVE_MOVE_STOP check below; the attack runs
            // whether or not the skill fired.
            bool isSkillActivate = entity.ActiveSkill();


            //  発動中は移動停止.
            entity.Attack(null);
            if (entity.moveType == EnemyMoveType.ACTIVE_MOVE_STOP) {
                if (isSkillActivate) {
                    return;
                }
            }

            Vector2 pos = entity.Position;
            float mx = 0;
            float my = 0;
            // oldGameX and oldGameY are recorded when EnemyThinkState is entered. Horizontal
            // movement only ever goes toward larger x (mx is 1), and the row is changed only once
            // the column already matches.
            if (entity.oldGameX != entity.targetGameX) {
                mx = 1;
            } else if (entity.oldGameY != entity.targetGameY) {
                if (entity.oldGameY < entity.targetGameY) {
                    my = 1;
                } else {
                    my = -1;
                }
            } else {
                //移動無し
                entity.Fsm.ChangeState(new EnemyThinkState());
                return;
            }

            Vector2 now = entity.Position;
            Vector2 target = BattleGridManager.Instance.GetPosition(entity.targetGameX, entity.targetGameY);
            if (mx > 0) {
                now.y = target.y;
                // Being within 0.1 world units of the target counts as arrival.
                if (Vector2.Distance(entity.Position, target) <= 0.1f) {
                    entity.lastStopTime = GameTime.BattleTime;
                    entity.moveStep += 1;
                    entity.moveStepTotal  += 1;
                    entity.Fsm.ChangeState(new EnemyThinkState());
                    return;
                }

                // Passing the target's x also counts as arrival, so a large step per frame cannot
                // skip past the cell.
                if (now.x >= target.x) {
  					entity.lastStopTime = GameTime.BattleTime;
					entity.moveStep += 1;
                    entity.moveStepTotal  += 1;
					entity.Fsm.ChangeState(new EnemyThinkState());
                    return;
                }
                // pos is one world unit ahead on x, with y snapped to the current row's world Y;
                // it is handed to GoAheadPerFrame.
                pos.x = pos.x + mx;
                pos.y = BattleGridManager.Instance.GetWorldY(entity.currentGameY,
                                                             entity.isBoss);
            } else if (my != 0) {
                now.x = target.x;
                if (Vector2.Distance(entity.Position, target) <= 0.1f) {
                    entity.lastStopTime = GameTime.BattleTime;
                    entity.moveStep += 1;
                    entity.moveStepTotal += 1;
                    entity.Fsm.ChangeState(new EnemyThinkState());
                    return;
                }

                // The overshoot test depends on direction: moving down (my > 0) ends at or past
                // target.y from below, and moving up ends at or past it from above.
                if (my > 0 && now.y >= target.y) {
                    entity.lastStopTime = GameTime.BattleTime;
                    entity.moveStep += 1;
                    entity.moveStepTotal += 1;
                    entity.Fsm.ChangeState(new EnemyThinkState());
                    return;
                }
                if (my < 0 && now.y <= target.y) {
                    entity.lastStopTime = GameTime.BattleTime;
                    entity.moveStep += 1;
                    entity.moveStepTotal += 1;
                    entity.Fsm.ChangeState(new EnemyThinkState());
                    return;
                }
                // During a row change, x is held at the target column's world X while y moves one
                // unit.
                pos.x =  BattleGridManager.Instance.GetWorldX(entity.targetGameX,
                                                              entity.targetGameY,
                                                              entity.isBoss);
                pos.y = pos.y + my;
            } else {
                Debug.LogWarning("NoChange :" + Vector2.Distance(entity.Position, target), entity.gameObject);
                entity.Fsm.ChangeState(new EnemyThinkState());
                return;
            }

            //画面の端に着いた.
            if (entity.currentGameX >= 12) { 
                // Reaching column 12 or beyond costs one KikiHp, and the enemy is then removed
                // through EnemyDeadState.
                BattleMainSceneController.GameController.GlobalState.KikiHp -= 1;
				//クリア処理
                 entity.Fsm.ChangeState(new EnemyDeadState());
                return;
            }

            //移動
            if (entity.chainParent == null || entity.chainParent == entity) {
                // An enemy with no chain parent, or that is its own chain parent, moves itself;
                // any other enemy follows its chain position instead.
                entity.GoAheadPerFrame(pos);
            } else {
                entity.GoToChainPosition();
            }
        }
    }
}
