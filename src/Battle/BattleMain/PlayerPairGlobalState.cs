/*
 * Handles telegrams that apply to a pair outside its movement states: experience gains, level-up
 * notices and the switch into the ready state. Enter only calls the base and Execute does nothing.
 * Experience takes one of three paths: item pickups, enemy kills and per-hit gains. Each path adds
 * to Exp, reports the amount to the game controller in a PlayerPairGetExp telegram, and runs
 * LevelUpCheck. Level-up telegrams grant skill points, reduced by an ailment rate, before LevelUp
 * runs.
 */
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace Battle.BattleMain
{
    /// <summary>
    /// プレイヤーペア常時処理.
    /// </summary>
    public class PlayerPairGlobalState : BattleObjectState<PlayerPair>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Battle.BattleMain.PlayerPairGlobalState"/> class.
        /// </summary>
        public PlayerPairGlobalState()
        {
        }

        /// <summary>
        /// [オーバーライド]ステートに入った際の初期化をする。
        /// </summary>
        /// <param name="entity">Entity.</param>
        public override void Enter(PlayerPair entity)
        {
            base.Enter(entity);
        }

        /// <summary>
        /// [オーバーライド]毎フレームの実行動作を記述する。
        /// </summary>
        /// <param name="entity">Entity.</param>
        public override void Execute(PlayerPair entity)
        {

        }

        /// <summary>
        /// [オーバーライド]誰かから通知を受け取った際の動作を記述する。
        /// </summary>
        /// <returns><c>true</c>, if message was ised, <c>false</c> otherwise.</returns>
        /// <param name="entity">Entity.</param>
        /// <param name="telegram">Telegram.</param>
        public override bool OnMessage(PlayerPair entity, BattleObjectTelegram telegram)
        {
            switch (telegram.msgType)
            {
                //経験値取得電文.
                case Battle.BattleMain.TelegramType.PlayerPairExpGet:
                    // A dead pair gains no experience, and the telegram is reported as unhandled.
                    if (entity.IsDead)
                    {
                        return false;
                    }

                    //アイテムの場合は敵が帰ってこない.
                    if ((telegram.extraMsg.enemy == null) && (telegram.extraMsg.enemyAlive == EnemySendAliveStatus.ALIVE))
                    {
                        Debug.Log("Get Exp Item");
                        // In the item path, rate 1 minus the exp ability, clamped at 0, scales
                        // AddValue and the result is floored. For example, AddValue 40 with
                        // ability 0.25 gives floor(40 × 0.75) = 30, and an ability of 1 or more
                        // gives 0.
                        int rate = 1;
                        float expBase = telegram.extraMsg.AddValue;
                        float powerAbility = telegram.extraMsg.playerChara.GetExpAbilityCheck();
                        int enemyExp = Mathf.FloorToInt((float)expBase * Mathf.Clamp((float)rate - powerAbility, 0.0f, (float)int.MaxValue));
						float powerBoostAbility = telegram.extraMsg.playerChara.GetExpBoostAbilityCheck();
						if (powerBoostAbility > 0.0f) {
							Debug.LogError("UpExp be:"+enemyExp);
							// The boost adds a truncated share of the amount: 30 with boost 0.5
							// adds 15, giving 45.
							enemyExp += (int)((float)enemyExp * powerBoostAbility);
							Debug.LogError("UpExp af:"+enemyExp);
						}
                        entity.Exp += enemyExp;

                        // quest:戦闘終了時のEXPをペアごとに集計して送る
                        ExtraMessage extra = new ExtraMessage();
                        extra.enemyExp = enemyExp;
                        MessageDispatcher.SendMessage(entity, BattleMainSceneController.GameController, TelegramType.PlayerPairGetExp, extra);
                    
                        // The ExpGet view call is made only in the item and kill paths, not for
                        // per-hit gains.
                        entity.view.ExpGet(entity);
                        entity.LevelUpCheck();
                        return true;
                    }

                    //成長度.
                    int enemyAttributeRate = 1;
                    // A GOOD attribute match triples the multiplier; any other match leaves it at
                    // 1.
                    AttackCompatibitityType typeCompatibility = BattleUtil.GetAttackCompatibility(telegram.extraMsg.enemyAttributeType, entity.AttributeType);
                    if (typeCompatibility == AttackCompatibitityType.GOOD)
                    {
                        enemyAttributeRate = 3;
                    }

                    //撃破した時の処理.
                    if (telegram.extraMsg.enemyAlive == EnemySendAliveStatus.DEAD)
                    {
                        //経験値上昇量.
                        float powerAbility = telegram.extraMsg.playerChara.GetExpAbilityCheck();
						float specificAttributeExpUp = 0.0f;
						// The bonus applies only while the pair has this ailment, and the values
						// are summed from each skill part's attack field.
						if (telegram.extraMsg.playerChara.Pair.StatusMgr.IsAilStatusExist(AilmentType.SPECIFC_DESTROY_EXP_GET))
						{
							//特定の属性の上昇値を加算する.
							List<SkillPartInfo> skillPartInfos = telegram.extraMsg.playerChara.Pair.StatusMgr.GetAilmentStatusSkillPartInfo(AilmentType.SPECIFC_DESTROY_EXP_GET);
							foreach (SkillPartInfo skillPartInfo in skillPartInfos)
							{
								// Parts with attribute NONE count against every enemy; other parts
								// count only when they match the enemy's attribute.
								if (skillPartInfo.attributeType == AttributeType.NONE)
								{
									//全属性の場合は、数値を無条件にくっつける.
									specificAttributeExpUp += skillPartInfo.attack;
								}
								else if (skillPartInfo.attributeType == telegram.extraMsg.enemyAttributeType)
								{
									//敵と同属性ならくっつける.
									specificAttributeExpUp += skillPartInfo.attack;
								}
							}

						}
                        // The multiplier is attribute rate plus ailment bonus minus exp ability,
                        // clamped at 0. For example, enemyExp 100 with GOOD (3), bonus 0.5 and
                        // ability 1 gives floor(100 × 2.5) = 250.
                        int enemyExp = Mathf.FloorToInt((float)telegram.extraMsg.enemyExp * Mathf.Clamp((float)enemyAttributeRate + specificAttributeExpUp - powerAbility, 0.0f, (float)int.MaxValue));
						//経験値ブースト
						float powerBoostAbility = telegram.extraMsg.playerChara.GetExpBoostAbilityCheck();
						if (powerBoostAbility > 0.0f) {
							// The boost is applied after the floor and adds a truncated share of
							// the already-floored amount.
							enemyExp += (int)((float)enemyExp * powerBoostAbility);
						}
                        entity.Exp += enemyExp;

                        // quest:戦闘終了時のEXPをペアごとに集計して送る
                        ExtraMessage extra = new ExtraMessage();
                        extra.enemyExp = enemyExp;
                        MessageDispatcher.SendMessage(entity, BattleMainSceneController.GameController, TelegramType.PlayerPairGetExp, extra);

                        entity.view.ExpGet(entity);
                        entity.LevelUpCheck();
                    }
                    else
                    {
                        //経験値上昇量.
                        float powerAbility = telegram.extraMsg.playerChara.GetExpAbilityCheck();
                        // Per-hit experience is enemyExpPerAttack times the attribute rate only,
                        // with no clamp. For example, 4 per attack against a GOOD match gives 12.
                        int enemyExp =  telegram.extraMsg.enemyExpPerAttack * enemyAttributeRate;
						//経験値ブースト
						float powerBoostAbility = telegram.extraMsg.playerChara.GetExpBoostAbilityCheck();
						if (powerBoostAbility > 0.0f) {
							Debug.LogError("UpExp be:"+enemyExp);
							enemyExp += (int)((float)enemyExp * powerBoostAbility);
							Debug.LogError("UpExp af:"+enemyExp);
						}
                        entity.Exp += enemyExp;


                        // quest:戦闘終了時のEXPをペアごとに集計して送る
                        ExtraMessage extra = new ExtraMessage();
                        extra.enemyExp = enemyExp;
                        MessageDispatcher.SendMessage(entity, BattleMainSceneController.GameController, TelegramType.PlayerPairGetExp, extra);

                        // There is no ExpGet view call on this path.
                        entity.LevelUpCheck();
                    }


                // Both enemy paths end here with true.
                return true;
                //レベルアップ通知電文.
                case Battle.BattleMain.TelegramType.PlayerPairLevelUp:
                if (entity.IsDead)
                {
                    return false;
                }
                //貯まるスキルポイントの低下.
                float getSkillPoint = 5.0f;
                // The base of 5 skill points is multiplied by the ailment's value. For example,
                // rate 0.4 gives 2 points.
                if (entity.StatusMgr.IsAilStatusExist(AilmentType.ACTIVE_SKILL_EXP_DOWN))
                {
                    float rate = entity.StatusMgr.GetAilmentStatus(AilmentType.ACTIVE_SKILL_EXP_DOWN);
                    getSkillPoint *= rate;
                }
                entity.AddSkillPointAndAnime(getSkillPoint);
                // Skill points are added before LevelUp runs with both flags true.
                entity.LevelUp(true, true);
                return true;
            case Battle.BattleMain.TelegramType.PlayerPairReady:
                // The switch to the ready state is made from this handler, not from the individual
                // states.
                entity.Fsm.ChangeState(new Battle.BattleMain.PlayerPairReadyState());
                return true;
                default:
                // Unknown telegram types return false.
                return false;
            }
        }
    }
}
