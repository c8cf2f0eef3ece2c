/*
 * Chooses an enemy's next grid step. Enter stores the current cell as the old cell, which
 * EnemyGoAheadState compares against. Execute pauses for stun or knockback and picks a step
 * (plusX, plusY) from the line-change trigger. The step is forced straight at column 10 or beyond,
 * or once the line-change quota is used up. CheckLineX handles columns 11 and 12+, WAIT_AND_MOVE
 * may pause, and Move then attacks a pair in the next cell or reserves the cell and switches to
 * EnemyGoAheadState.
 */
using UnityEngine;
using Battle;
using UniRx;
using System.Linq;

namespace Battle.BattleMain {
	/// <summary>
	/// Battleuに書いてある内容を実装.
	/// </summary>
	public class EnemyThinkState : BattleObjectState<Enemy>{
        /// <summary>
        /// The battle time when the enemy first wanted to enter column 11; 0 means not started.
        /// </summary>
        private float startTime;
        /// <summary>
        /// Kept per instance, so view.Stay is called once per think state rather than every frame.
        /// </summary>
        private bool isStayAnimeOn; //スタンド用アニメーションが表示されてるかどうか

        private float checkTime = 3f;
        /// <summary>
        /// The move speed given to the enemy when it leaves column 11 for the final move.
        /// </summary>
        private float endMoveSpeed = 3f;

//========================================
//
//  コンストラクタ.

		/// <summary>
		/// Initializes a new instance of the <see cref="Battle.BattleMain.EnemyThinkState"/> class.
		/// </summary>
		public EnemyThinkState() {
		}

//========================================
//
//  BattleObjectState<Enemy>から継承したメソッド.

		/// <summary>
		/// On enter.
		/// </summary>
		public override void Enter(Enemy entity) {
            // The warning is shown only at exactly column 10.
            if (entity.currentGameX == 10) {
                entity.view.Warn();
            }
            //移動前の情報を記録
            entity.oldGameX = entity.currentGameX;
            entity.oldGameY = entity.currentGameY;
        }

		/// <summary>
		/// Execute this instance.
		/// </summary>
		public override void Execute(Enemy entity) {
            if (entity.StatusMgr.IsAilStatusExist(AilmentType.STAN)) {
                entity.ActiveSkillCancell();
                if (!isStayAnimeOn) {
                    entity.view.Stay();
                    isStayAnimeOn = true;
                }
                return;
            }
            if (entity.Knockbacking) {
                if (!isStayAnimeOn) {
                    entity.view.Stay();
                    isStayAnimeOn = true;
                }
                return;
            }

            //画面の端.
            int checkX = entity.currentGameX;
            int checkY = entity.currentGameY;

            int plusX = 0;
            int plusY = 0;
            // A trigger type not listed below leaves both plusX and plusY at 0.
            switch (entity.lineChangeTriggerType) {
                case EnemyLineChangeTriggerType.NONE:
                    plusX = 1;
                    break;
                case EnemyLineChangeTriggerType.TIME:
                    // The comparison is strict: with an interval of 2, the line change happens
                    // when moveStep reaches 3. moveStep is reset even if LineChange returns a
                    // straight step.
                    if (entity.moveStep > entity.lineChangeInterval) {//時間経過で移動
                        var pos = LineChange(entity, checkX, checkY);
                        plusX = (int)pos.x;
                        plusY =(int)pos.y;
                        entity.moveStep = 0;
                    } else {
                        plusX = 1;
                    }
                    break;
                case EnemyLineChangeTriggerType.ATTACK:
                    // Uses the same strict rule with attackedCount; with an interval of 0, one hit
                    // is enough.
                    if (entity.attackedCount > entity.lineChangeInterval) {//1回攻撃されたら移動
                        var pos = LineChange(entity, checkX, checkY);
                        plusX = (int)pos.x;
                        plusY =(int)pos.y;
                        entity.attackedCount = 0;
                    } else {
                        plusX = 1;
                    }
                    break;
            }

            //壁際は進むだけ
            if (entity.currentGameX >= 10) {
                plusX = 1;
                plusY = 0;
            }

            //ライン変更可能回数があり、その回数を超えている場合は進むだけ
            if (plusY != 0 && entity.lineChangeMaxCount > 0 && entity.lineChangeCount >= entity.lineChangeMaxCount) {
                plusX = 1;
                plusY = 0;
            }

            //画面外に出たら終了
            if (!CheckLineX(entity, checkX + plusX, checkY + plusY)) {
                if (!isStayAnimeOn) {
                    entity.view.Stay();
                    isStayAnimeOn = true;
                }
                return;
            }

            //待機モードの場合
            if (entity.moveType == EnemyMoveType.WAIT_AND_MOVE) {
                bool canWait = false;
                if (entity.moveTime> 0) {
                    // With a moveTime of 3, the enemy may wait when moveStepTotal is 0, 3, 6 and
                    // so on. A moveTime of 0 or below allows waiting after every step. The wait
                    // lasts until lastStopTime plus waitTime.
                    if (entity.moveStepTotal == 0  || entity.moveStepTotal % entity.moveTime == 0) {
                        canWait = true;
                    }
                } else {
                    canWait = true;
                }
                if (canWait) {
                    if (entity.lastStopTime + entity.waitTime > GameTime.BattleTime) {
                        //停止中
                        if (!isStayAnimeOn) {
                            entity.view.Stay();
                            isStayAnimeOn = true;
                        }
                        return;
                    }
                }
            }

            Move(entity, plusX, plusY);
            return;
        }

        //移動しなといけないかどうか判定.
        private Vector2 LineChange(Enemy entity, int checkX, int checkY) {
            // Returns a step vector: x = 1 means go straight, and y = ±1 means move one row. A
            // type that no case handles returns (0,0).
            Vector2 pos = new Vector2(0, 0);

            switch (entity.lineChangeMoveType) {
                case EnemyLineChangeMoveType.NONE: //移動なし、原則来ない
                    pos.x = 1f;
                    break;
                case EnemyLineChangeMoveType.BLANK: //空きラインに移動
                    // A result of -1 falls back to a random row; the int Range excludes its upper
                    // bound, so rows 0, 1 or 2 can be chosen.
                    int line = BattleGridManager.Instance.GetEnptyPairLine();
                    if (line == -1) {//空きレーンがない場合はランダム
                        line = UnityEngine.Random.Range(0, 3);
                    }

                    if (checkY == line) { //現在地が空きレーン
                        pos.x = 1.0f;
                    } else if (checkY < line) { //下に移動する
                        pos.y = 1;
                    } else { //上に移動する
                        pos.y = -1;
                    }
                    Debug.LogWarning("BLANK: checkY=" + checkY + " line1:" + line + " plusY=" + pos.y);
                    break;
                case EnemyLineChangeMoveType.LOW_HP: //空きラインに移動
                    // This case uses the same fallback and the same stepping as BLANK, but its row
                    // comes from GetLowHpPairLine.
                    int line2 = BattleGridManager.Instance.GetLowHpPairLine();
                    if (line2 == -1) {//空きレーンがない場合はランダム
                        line2 = UnityEngine.Random.Range(0, 3);
                    }

                    if (checkY == line2) { //現在地が空きレーン
                        pos.x = 1.0f;
                    } else if (checkY < line2) { //下に移動する
                        pos.y = 1;
                    } else { //上に移動する
                        pos.y = -1;
                    }
                    Debug.LogWarning("LOW_HP: checkY=" + checkY + " line2:" + line2 + " plusY=" + pos.y);
                    break;
                case EnemyLineChangeMoveType.RANDOM://ランダムに移動
                    //一番下にいるキャラは必ず上に動き、一番上のキャラは必ず下に動く
                    if (checkY == 0) {
                        pos.y = 1;
                    } else if (checkY == 2) {
                        pos.y = -1;
                    } else if (checkY == 1) {
                        if (Random.Range(0.0f, 1.0f) < 0.5f) {
                            pos.y = 1;
                        } else {
                            pos.y = -1;
                        }
                    } else {
                        Debug.LogError("Error checkY:" + checkY);
                        pos.x = 1.0f;
                        pos.y = 0;
                    }
                    break;
            }

            return pos;
        }

        //X方向のチェック
        private bool CheckLineX(Enemy entity, int checkX, int checkY) {
            // Leaving the column 11 approach (next column 10 or lower) clears the timer so that it
            // restarts on the next approach.
            if (checkX <= 10 && startTime > 0) {
                startTime = 0;
            }
            if (checkX == 11) {
                if (startTime == 0) {
                    startTime = GameTime.BattleTime;
                }
				if (Y3.Tutorial.TutorialRootController.Tutee) {
					return false;
				}
                // After kikiDamageStopRate seconds at the edge, the enemy is sent on toward column
                // 11 at endMoveSpeed. In the tutorial it is held at the edge.
                if (GameTime.BattleTime - startTime >= entity.kikiDamageStopRate) {
                    //時間が経過したら移動する
                    entity.targetGameX = checkX;
                    entity.targetGameY = checkY;
                    entity.moveSpeed = endMoveSpeed;
                    entity.Fsm.ChangeState(new EnemyGoAheadState());
                    return true;
                } else {
                    return false;
                }
            } else if (checkX >= 12) {
                //誰もいなくなったら終了
                BGSoundWaveToggle bgSoundWaveToggle = FieldManager.Instance.BGAnimator.GetComponent<BGSoundWaveToggle>();
                var obj = Y3.EffectCreator.Create("Effects/Prefabs/Battle_Common_Common_012");
                obj.transform.SetParent(entity.transform.parent);
                GodTreeDamageController gController = obj.GetComponent<GodTreeDamageController>();
                // attackEffectSize selects the damage effect variant; any value other than 2 or 3
                // uses the same branch as 1.
                switch (entity.attackEffectSize) {
                    case 3:
                        gController.OnDamageL();
                        bgSoundWaveToggle.OnDamageS();
                        break;
                    case 2:
                        gController.OnDamageM();
                        bgSoundWaveToggle.OnDamageM();
                        break;
                    case 1:
                    default:
                        gController.OnDamageS();
                        bgSoundWaveToggle.OnDamageL();
                        break;
                }

                if (entity.isBoss) {
                    Debug.Log("Boss Dead Line!!:" + BattleMainSceneController.GameController.GlobalState.KikiHp);
                    // A boss sets KikiHp to 0 only when it is 0 or above, and it stays in this
                    // state instead of dying.
                    if (BattleMainSceneController.GameController.GlobalState.KikiHp >= 0) {
						BattleMainSceneController.GameController.GlobalState.KikiHp = 0;
                    }
                } else {
                    BattleMainSceneController.GameController.GlobalState.KikiHp -= 1;
                    entity.Fsm.ChangeState(new EnemyDeadState());
                }
                return false;
            }
            return true;
        }

        //移動
        private void Move(Enemy entity, int x, int y) {
            if (entity.Knockbacking) {
                return;
            }
            //現在地は計算しているので、移動先の位置でセットの値を取得する
            int checkX = entity.currentGameX + x;
            int checkY = entity.currentGameY + y;
            BattleGridManager.PositionSet pSet = BattleGridManager.Instance.GetPositionSet(checkX, checkY);
            if (pSet == null) {
                Debug.LogWarning("Think Move Error checkX:" + checkX + " checkY:" + checkY, entity.gameObject);
                if (!isStayAnimeOn) {
                    entity.view.Stay();
                    isStayAnimeOn = true;
                }
                return;
            }

            if (pSet.ExistPairId >= 0) {
                var pair = PlayerManager.Instance.Pairs[pSet.ExistPairId];
                // Attack returns a length. The enemy stays and does not move while that length is
                // above -30, and moves on only when it is -30 or below.
                float moveLength = entity.Attack(pair.CharaFront);
                if (moveLength > -30f) {
                    if (!isStayAnimeOn) {
                        entity.view.Stay();
                        isStayAnimeOn = true;
                    }
                    return;
                }
            }

            //移動先に敵がいるかどうか
            if (pSet.ExistEnemyId.Count < 3 || entity.isBoss) { //ボスは
                // 移動可能な場合は移動前の位置を保存.
                entity.targetGameX = checkX;
                entity.targetGameY = checkY;
               
                int ret = BattleGridManager.Instance.SetPositionSetEnemyExist(entity.GetInstanceID(), checkX, checkY);
                // Only a return of -1 starts the move; any other value leaves the enemy in this
                // state with its target fields already set.
                if (ret == -1) {
                    if (y != 0) {
                        entity.lineChangeCount += 1;
                    }
                    entity.Fsm.ChangeState(new EnemyGoAheadState());
                }
            } else {
                //移動できなかった.
                if (!isStayAnimeOn) {
                    entity.view.Stay();
                    isStayAnimeOn = true;
                }
                return;
            }
        }
    }
}
