/*
 * Handles an enemy's death. Every frame it cancels the active skill and does nothing more while
 * game time is stopped. On the first unpaused frame it runs one-time work: it clears zones, plays
 * the death view, records the timeline ID, may drop an item and hides the skill notice. It then
 * either runs the boss ending (sound, slow motion, forcing other enemies to die, wave clear) or
 * gives skill points to the last attacker's pair. Once Elapsed passes 0.5 the enemy is destroyed,
 * and every telegram is swallowed meanwhile.
 */
using UnityEngine;
using Y3.Sound;
using UniRx;
using Y3.Data;
using DRAVILOR.Sound;

namespace Battle.BattleMain {
	/// <summary>
	/// Battleuに書いてある内容を実装.
	/// </summary>
	public class EnemyDeadState : BattleObjectState<Enemy>{

		/// <summary>
		/// Set per instance, so each enemy pushed into a fresh EnemyDeadState by a boss death runs
		/// its own one-time block.
		/// </summary>
		private bool isInit;

//========================================
//
//  コンストラクタ.

        /// <summary>
		/// Initializes a new instance of the <see cref="Battle.BattleMain.EnemyDeadState"/> class.
		/// </summary>
		public EnemyDeadState() {

		}

//========================================
//
//  BattleObjectState<Enemy>から継承したメソッド.

		/// <summary>
		/// On enter.
		/// </summary>
		public override void Enter (Enemy entity) {
			base.Enter (entity);
        }


		/// <summary>
		/// Execute this instance.
		/// </summary>
		public override void Execute(Enemy entity) {
            entity.ActiveSkillCancell();
            // Returning here also skips the Elapsed check, so destruction cannot happen while time
            // is stopped.
            if (GameTime.IsStopped) {
                return;
            }
			if (!isInit) {
                isInit = true;
                entity.zoonCtr.RemoveAll();
                entity.view.Death(entity.isBoss, entity.sizeType);
					BattleMainSceneController.GameController.GlobalState.DestroyedEnemyIds.Add(entity.timelineDataId);
                //アイテムドロップ
                if (entity.battleItemId > 0) {
                    //ドロップ率判定
                    if (Random.Range(0.0f, 1.0f) < entity.battleItemDropRate) {
                        Vector2 pos = entity.Position;
                        // When oldGameX is -1 or below, the current column is used for the clamp
                        // that follows.
                        if (entity.oldGameX <= -1) {
                            entity.oldGameX = entity.currentGameX;
                        }
                        //画面外に飛ばしたら画面内に戻す
                        if (entity.oldGameX <= 3) {
                            // Drops from column 3 or lower are placed at column 4 of the same row,
                            // shifted left by a random 0.6–1.2. Drops from column 10 or higher go
                            // at column 9, shifted right. For example, oldGameX 2 places the drop
                            // just left of cell (4, oldGameY). Columns 4 to 9 keep the enemy's own
                            // position.
                            pos = BattleGridManager.Instance.GetPosition(4, entity.oldGameY) - new Vector2(Random.Range(0.6f, 1.2f), 0.0f);
                        } else if (entity.oldGameX >= 10) {
                            pos = BattleGridManager.Instance.GetPosition(9, entity.oldGameY) + new Vector2(Random.Range(0.6f, 1.2f), 0.0f);
                        }

                        BattleItemCreator creator = new BattleItemCreator();
                        creator.Create(pos, entity.battleItemId);
                    }
                }

                entity.view.HideActiveSkillNotice(entity);
				if(entity.isBoss) {
					//BGMを止める
					BattleUtil.StopAllSE();
					//SE再生.
					int kind = BattleMainSceneController.GameController.masterQuestData.kind;
					// Only the hunt and event quest kinds play a sound; any other kind plays none.
					if(kind == (int)QuestKind.QUESTKIND_HUNT) {
						BattleUtil.PlaySound(SEList.battle_se_079, null);
					}else if(kind == (int)QuestKind.QUESTKIND_EVENT) {
						BattleUtil.PlaySound(SEList.battle_se_080, null);
					}


                    //スローモーション開始
                    Time.timeScale = 0.1f;
                    // rate is taken from the time scale just set, so the timer is given 4.0 × 0.1
                    // = 0.4 seconds.
                    float rate = 4.0f * Time.timeScale;
					 Observable.Timer(System.TimeSpan.FromSeconds(rate)).Subscribe(_=> {
                        // Normal speed is restored first; then sound playback is turned off, and 2
                        // seconds later the BGM is stopped with the value 2000.
                        Time.timeScale = 1f;
                        //停止するとプチノイズが発生するので
                        BattleUtil.IsSoundPlay=false;
						Observable.Timer(System.TimeSpan.FromSeconds(2f)).Subscribe(__ => {
							BattleUtil.StopBgm(2000);
						});

                    });


					//他の敵を削除
					foreach(Enemy e in EnemyManager.Instance.Enemys.Values) {
						// Every other enemy enters a new EnemyDeadState and runs that state's
						// one-time block, so it may drop items and takes the non-boss branch with
						// its own counts and skill points.
						if(e != entity) {
							//リーブステートに入れることで攻撃が止まる
							e.Fsm.ChangeState(new EnemyDeadState());
						}
					}
					//クリア判定
					MessageDispatcher.SendMessage(entity
						,BattleMainSceneController.GameController
						,TelegramType.GameControllerSetWaveClear);
				} else {
					//ボスではない場合カウントを減らす
                    if (entity.currentGameX <= 10) {
                        // Only deaths at column 10 or lower reduce the count; an enemy that dies
                        // past column 10 leaves it unchanged.
                        BattleMainSceneController.GameController.GlobalState.BossSpawnCount  -= 1;
                    }

                    // With no last attacker or no pair, a warning is logged and no skill points
                    // are given.
                    if(entity.LastAttackChara == null || entity.LastAttackChara.Pair == null) {
                        Debug.LogWarning("entity.LastAttackChara is null");
                    } else {
						float spUpRate = 0;
                        // A matching attribute gives 3, otherwise 1. ACTIVE_SKILL_EXP_DOWN scales
                        // that value; for example, a value of 0.5 turns 3 into 1.5.
                        if (entity.LastAttackChara.Pair.AttributeType == entity.attributeType ){
                            spUpRate = 3;
                            Debug.Log("Enemy Dead SP UP:3");
						} else {
							spUpRate = 1;
							Debug.Log("Enemy Dead SP UP:1");
						}
                        if (entity.StatusMgr.IsAilStatusExist(AilmentType.ACTIVE_SKILL_EXP_DOWN)) {
                            float down = entity.StatusMgr.GetAilmentStatus(AilmentType.ACTIVE_SKILL_EXP_DOWN);
                            spUpRate *= down;
                        }
                        entity.AddSkillPoint(spUpRate, entity.LastAttackChara.Pair.PairId);
					}
				}
			}
			//時間が経過したら自分自身を削除
			if (Elapsed > 0.5f) {
				// Checked on every unpaused frame, including the first, once the one-time block
				// has run.
				entity.Destroy();
			}
		}

		/// <summary>
		/// On message.
		/// </summary>
		public override bool OnMessage(Enemy entity, BattleObjectTelegram telegram) {
			//持っておくだけ
			return true;
        }
	}
}
