/*
 * Carries out the individual parts of a battle skill used by a player character or an enemy.
 * PartActivateNew is the entry point. It sends damage, heal, stun, knockback and SP-up parts to
 * PartActivate, buff parts to Buff (which calls CheckResistanceBuff), and area and zone parts to
 * Area and Zoon, and it handles SP charge, HP cost and BGM change itself. PartActivate finds its
 * own targets through the skill user. It then computes amounts and hands them on as
 * MessageDispatcher telegrams carrying an ExtraMessage, rather than changing the targets itself.
 * GetTargets and GetForadKnockbackList are separate helpers for choosing targets: the first reuses
 * the previous part's targets for COPY parts, and the second keeps only targets whose neighbouring
 * grid cell is free.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;

namespace Battle
{
    namespace BattleMain
    {
        /// <summary>
        /// Has no fields and only static methods, so each call works from its arguments plus the
        /// battle singletons and static helpers it reaches, such as BattleGridManager,
        /// BattleAbilityAreaController, BattleUtil and MessageDispatcher.
        /// </summary>
        public class SkillPart
        {
            /// <summary>
            /// スキルパーツを作成。スキルパーツはスキルごとに固有
            /// </summary>
            /// <returns>The part activate new.</returns>
            /// <param name="skillUser">Skill user.</param>
            /// <param name="part">Part.</param>
            /// <param name="targets">Targets.</param>
            /// <param name="skillLevel">Skill level.</param>
            public static List<BattleObject> PartActivateNew(BattleObject skillUser, SkillPartInfo part, List<BattleObject> targets, int skillLevel)
            {

                // What this method returns depends on the branch taken. The ATTACK, HEAL,
                // HEAL_PAR, KNOCKBACK, SPUP, STAN and RELATIVE_KNOCKBACK cases return whatever
                // PartActivate returns, and that is null when it finds nobody. Every other case
                // returns the incoming list untouched. Because of this, a caller passing the
                // result on as lastTargets for a later COPY part must expect null as well as a
                // list.
                Debug.Log("PartActive New: id=" + part.id + " type=" + part.type);

                // Only the part type chooses the handler. skillLevel goes to Buff, Zoon and Area,
                // and of these only Zoon and Area hand it to their Create calls.
                switch (part.type)
                {
                    case SkillPartType.ATTACK:
                        // PartActivate finds its targets through the skill user by part id, and
                        // its result replaces targets.
                        targets = PartActivate(skillUser, part, targets);
                        break;
                    case SkillPartType.BUFF:

                        // Buff acts on the caller's list as given, and that same list is returned.
                        Buff(skillUser, part, targets, skillLevel);
                        break;
                    case SkillPartType.HEAL:
                        targets = PartActivate(skillUser, part, targets);
                        break;
                    case SkillPartType.HEAL_PAR:
                        targets = PartActivate(skillUser, part, targets);
                        break;
                    case SkillPartType.KNOCKBACK:
						targets = PartActivate(skillUser, part, targets);
                        break;
                    case SkillPartType.SPUP:
                        // PartActivate has no SPUP branch. For this type it only finds the
                        // targets, reads the user's attack and shows the background effect, then
                        // returns the targets.
                        targets = PartActivate(skillUser, part, targets);
                        break;
                    case SkillPartType.STAN:
                        targets = PartActivate(skillUser, part, targets);
                        break;
                    case SkillPartType.ZOON:
                        Zoon(skillUser, part, targets, skillLevel);
                        break;
                    case SkillPartType.AREA:
                        Area(skillUser, part, targets, skillLevel);
                        break;
                    case SkillPartType.RELATIVE_KNOCKBACK:
                        targets = PartActivate(skillUser, part, targets);
                        break;
                    case SkillPartType.CHANGE_BGM:
                        // The part's name field is used as the BGM identifier for this type.
                        BattleUtil.PlayBgm(part.name);
                        break;
                    case SkillPartType.SP_CHARGE: 
						// part.attack is used as the number of skill points, and they are added to
						// the user's pair rather than to the character. Enemy users get no effect.
						if( skillUser is PlayerChara )
                        {
                            (skillUser as PlayerChara).Pair.AddSkillPoint(part.attack);
                        }
                        break;
                    // HP_COST deals direct damage to each target in the passed list. It skips
                    // defense and attribute checks and calls SkillDirectDamage with part.hitMin as
                    // the second argument.
                    case SkillPartType.HP_COST:

                        for( int i = 0; i < targets.Count; i++)
                        {
                            int dmg = 0;
                            BattleObject target = targets[i];

                            /**  ダメージ */
                            if (target is PlayerPair)
                            {

                                PlayerPair pair = (PlayerPair)target;

                                switch (part.attackType)
                                {
                                    /* 通常ダメージ */
                                    case SkillAttackType.NORMAL:
                                        // NORMAL takes a share of max HP. With MaxHp 1000 and
                                        // attack 0.1, dmg is 100, and the int cast drops any
                                        // fraction.
                                        dmg = (int)((float)pair.MaxHp * part.attack);
                                        break;
                                    /* 固定ダメージ */
                                    case SkillAttackType.FIX:
                                        // FIX uses part.attack itself as the damage, with the
                                        // fraction dropped.
                                        dmg = (int)(part.attack);
                                        break;
                                    /* 現HPダメージ */
                                    case SkillAttackType.NOW:
                                        // NOW uses current HP instead: CurrentHp 400 with attack
                                        // 0.25 gives 100. Any other attackType leaves dmg at 0.
                                        dmg = (int)((float)pair.CurrentHp * part.attack);
                                        break;
                                }
                                pair.SkillDirectDamage(dmg, part.hitMin);
                            }
                            /** 敵ダメージ */
                            else if (target is Enemy)
                            {
                                Enemy enemy = (Enemy)target;

                                switch (part.attackType)
                                {
                                    /* 通常ダメージ */
                                    case SkillAttackType.NORMAL:
                                        // Enemies use CalHpMax as the maximum for the same share,
                                        // so CalHpMax 2000 with attack 0.1 gives 200.
                                        dmg = (int)((float)enemy.CalHpMax * part.attack);
                                        break;
                                    /* 固定ダメージ */
                                    case SkillAttackType.FIX:
                                        dmg = (int)(part.attack);
                                        break;
                                    /* 現在HPダメージ */
                                    case SkillAttackType.NOW:
                                        dmg = (int)((float)enemy.currentHp * part.attack);
                                        break;
                                }
                                // A target that is neither a PlayerPair nor an Enemy takes no
                                // damage in this loop.
                                enemy.SkillDirectDamage(dmg, part.hitMin);
                            }
                        }
                        break;
                    // NONE does nothing and returns the input list.
                    case SkillPartType.NONE:
                        break;
                }

                return targets;
            }

            private static void Buff(BattleObject skillUser, SkillPartInfo part, List<BattleObject> targets, int skillLevel)
            {
                // A null list ends the buff at once, and an empty list does nothing in the loop.
                if (targets == null) return;

                foreach (BattleObject target in targets)
                {
                    Debug.Log(
                        "Buff:id=" + part.id +
                        " part.attributeType:" + part.attributeType +
                        "part.targetAttackType:" + part.targetAttackType
                    );
					
                    // ---属性チェック
                    /* ペアの場合、前衛キャラを見る */
                    if (target is PlayerPair)
                    {
                        PlayerPair pair = target as PlayerPair;
                        // For pairs, the attribute filter runs only when the part has no ailment
                        // (buffAilmentType is NONE), so ailment parts reach pairs of any
                        // attribute. A part whose attributeType is NONE also matches every pair.
                        if (part.buffAilmentType == AilmentType.NONE && part.attributeType != AttributeType.NONE && pair.AttributeType != part.attributeType)
                        {
                            Debug.LogWarning("AilmentType not NONE and attributeType not NONE and Missmatche");
                            continue;
                        }

                        // Only pairs are filtered by attack range. A pair qualifies if its front
                        // character has the range flag, or if its back character exists and has
                        // it.
                        if (part.targetAttackType != AttackType.NONE)
                        {
                            bool flg = false;
                            switch (part.targetAttackType)
                            {
                                case AttackType.SHORT:
                                    if (pair.CharaFront.isShortAttack || (pair.CharaBack != null && pair.CharaBack.isShortAttack )) flg = true;
                                    break;
                                case AttackType.MIDLE:
                                    if (pair.CharaFront.isMiddleAttack || (pair.CharaBack != null && pair.CharaBack.isMiddleAttack)) flg = true;
                                    break;
                                case AttackType.LONG:
                                    if (pair.CharaFront.isLongAttack || (pair.CharaBack !=null && pair.CharaBack.isLongAttack)) flg = true;
                                    break;
                            }

                            // A pair without the required range is skipped. So is any pair when
                            // targetAttackType is a value other than NONE, SHORT, MIDLE or LONG,
                            // because flg then stays false.
                            if (!flg) continue;

                        }

                    }
                    else if (target is Enemy)
                    {
                        var enemy = target as Enemy;
                        // Enemies are filtered by attribute even for ailment parts, and they have
                        // no attack-range filter.
                        if (part.attributeType != AttributeType.NONE && enemy.attributeType != part.attributeType) continue;
                    }

                    /* バフ・デバフ成功チェック */
					float res = CheckResistanceBuff(target, part);
                    
					// res is the bar the roll must reach. UnityEngine.Random.Range(0.0f, 1.0f)
					// returns a value from 0 to 1 inclusive. So res 0, meaning no resistance was
					// found, always applies the buff, and res 0.7 applies it only on rolls of 0.7
					// or more, about 30% of the time.
					if (UnityEngine.Random.Range(0.0f, 1.0f) >= res)
                    {

						// Max-HP buffs need their own path because AddBuffPart raises the maximum
						// but not the current HP. The gain is measured by reading the maximum
						// before and after AddBuffPart, so these three steps must stay in this
						// order.
						if( part.type == SkillPartType.BUFF && part.buffType != BuffType.AilmentBuff && part.buffStatus == BuffStatus.MaxHp )
						{
							if( target is PlayerPair )
							{
								PlayerPair pair = target as PlayerPair;
								int currentMaxHp = pair.MaxHp;
								target.GetComponent<StatusManager>().AddBuffPart(part);
								int nextMaxHp = pair.MaxHp;

								// A buff that lowers the maximum gives a gain of 0, so this path
								// never lowers current HP.
								int addHpmax = nextMaxHp - currentMaxHp <= 0 ? 0 : nextMaxHp - currentMaxHp;
								// The conditional covers the whole right-hand side, so current HP
								// rises by the gain but never past the new maximum. Example: MaxHp
								// raised from 100 to 120 with CurrentHp 80 gives 80 + 20 = 100,
								// which is within 120, so 20 is added and HP becomes 100.
								pair.CurrentHp += addHpmax + pair.CurrentHp <= pair.MaxHp ? addHpmax : pair.MaxHp - pair.CurrentHp;
							}
							else if( target is Enemy )
							{
								Enemy enemy = target as Enemy;
								int currentMaxHp = enemy.CalHpMax;
								target.GetComponent<StatusManager>().AddBuffPart(part);
								int nextMaxHp = enemy.CalHpMax;

								int addHpmax = nextMaxHp - currentMaxHp <= 0 ? 0 : nextMaxHp - currentMaxHp;
								// The same calculation for enemies, with CalHpMax as the maximum
								// and currentHp as the value raised.
								enemy.currentHp += addHpmax + enemy.currentHp <= enemy.CalHpMax ? addHpmax : enemy.CalHpMax - enemy.currentHp;
							}
						}
						else
						{
							// Every other buff or ailment is registered on the target's
							// StatusManager as it is.
							target.GetComponent<StatusManager>().AddBuffPart(part);
						}

                    }
                    else /** 抵抗成功 */
                    {
                        // A resisted buff is only logged, and nothing is added to the target.
                        Debug.Log("Grard:" + part.id);
                    }
                }
            }
			
			/// <summary>
			/// Buff/Debuff効果の抵抗依存チェック
			/// </summary>
			/// <returns>The resistance buff.</returns>
			/// <param name="target">Target.</param>
			/// <param name="part">Part.</param>
			private static float CheckResistanceBuff(BattleObject target, SkillPartInfo part)
			{
				// Stays 0 unless a matching resistance with a positive strength is found, and 0
				// makes Buff always apply the part.
				float noResist = 0f;
				
				AilmentType resType = AilmentType.NONE;
				// Stat buffs of the AddBuff, CoefBuff and MulBuff kinds can be resisted only for
				// MoveSpeed and AttackPace. Any other status leaves resType at NONE, so no
				// resistance check is done.
				if( part.buffType == BuffType.AddBuff || part.buffType == BuffType.CoefBuff || part.buffType == BuffType.MulBuff )
				{
					switch( part.buffStatus )
					{
					case BuffStatus.MoveSpeed:
						resType = AilmentType.RESISTANCE_MOVE_SPEED_DOWN;
						break;
					case BuffStatus.AttackPace:
						resType = AilmentType.RESISTANCE_ATTACK_PACE_DOWN;
						break;
					}
				}
				else if( part.buffType == BuffType.AilmentBuff )
				{
					// Each listed ailment maps to its own resistance ailment. An ailment not
					// listed here cannot be resisted.
					switch( part.buffAilmentType )
					{
					case AilmentType.FORBID_ACTIVE_SKILL:
						resType = AilmentType.RESISTANCE_FORBID_ACTIVE_SKILL;
						break;
					case AilmentType.FORBID_ATTACK:
						resType = AilmentType.RESISTANCE_FORBID_ATTACK;
						break;
					case AilmentType.FORBID_MOVE:
						resType = AilmentType.RESISTANCE_FORBID_MOVE;
						break;
					case AilmentType.LEVEL_UP_EXP_DOWN:
						resType = AilmentType.RESISTANCE_LEVEL_UP_EXP_DOWN;
						break;
					case AilmentType.ACTIVE_SKILL_EXP_DOWN:
						resType = AilmentType.RESISTANCE_ACTIVE_SKILL_EXP_DOWN;
						break;
					case AilmentType.POISON:
						resType = AilmentType.RESISTANCE_POISON;
						break;
					case AilmentType.STAN:
						resType = AilmentType.RESISTANCE_STAN;
						break;
					case AilmentType.ANGER:
						resType = AilmentType.RESISTANCE_ANGER;
						break;
					case AilmentType.DARK:
						resType = AilmentType.RESISTANCE_DARK;
						break;
					}
				}
				
				/* デバフの場合抵抗があるか判定 */
				if( resType != AilmentType.NONE )
				{
					var sm = target.GetComponent<StatusManager>();
					// A resistance is itself stored as an ailment status on the target. The skill
					// parts registered under it hold its strength in their attack field.
					if( sm.IsAilStatusExist( resType ) )
					{
						float perSkillSum = 0f;
						List<SkillPartInfo> infoList = sm.GetAilmentStatusSkillPartInfo( resType );
						foreach( var info in infoList )
						{
							// Strengths combine by multiplying, so 0.5 and 0.6 give 0.3. The
							// running value starts at 0, so the first entry is taken as it is; any
							// later entry also replaces a running value that is 0 or below instead
							// of multiplying it.
							perSkillSum = perSkillSum > 0f ? perSkillSum * info.attack : info.attack; 
						}
						
						if( perSkillSum > 0f ) 
						{
							// With a combined strength of 0.3, noResist is 0.7, so Buff applies
							// the part only on rolls of 0.7 or higher. A combined value of 0 or
							// below leaves noResist at 0.
							noResist = 1f - perSkillSum;
						}
					}
				}
				
				return noResist;
			}

            /// <summary>
            /// エリアスキル設定
            /// </summary>
            /// <returns>The area.</returns>
            /// <param name="skillUser">Skill user.</param>
            /// <param name="part">Part.</param>
            /// <param name="targets">Targets.</param>
            /// <param name="skillLevel">Skill level.</param>
            private static void Area(BattleObject skillUser, SkillPartInfo part, List<BattleObject> targets, int skillLevel)
            {
                // An id of 0 or below is rejected with a warning before AreaSkillInfo.Create is
                // called.
                if (part.areaSkillId <= 0)
                {
                    Debug.LogWarning("Error select Area Skill Id:" + part.areaSkillId);
                    return;
                }

                Debug.Log("<color=green>Area</color> Set:" + part.areaSkillId);

                /** エリアスキル情報作成 */
                AreaSkillInfo info = AreaSkillInfo.Create(part.areaSkillId, skillLevel);

                /** エリアスキルタイプが条件間違い */
                if( info.areaType == AreaSkillInfo.AreaType.NONE )  return;


                /** エリアスキル設定者が、前衛かどうか */
                bool isFront = true;
                
                // Only a player character that is not its pair's front character counts as back.
                // Enemies and front characters keep isFront true.
                if (skillUser is PlayerChara && (skillUser as PlayerChara).Pair.CharaFront != (skillUser as PlayerChara))
                {
                    isFront = false;
                }

                // Area skills are registered only for player users, by the user's pair id and
                // front/back slot. For an enemy user the info is created and then nothing more
                // happens.
                if (skillUser is PlayerChara)
                {
                    /** 自分のペアID */
                    int pairId = (skillUser as PlayerChara).Pair.PairId;

                    /* エリアスキルをセットする */
                    BattleAbilityAreaController.Instance.SetAreaSkill(true, pairId, isFront, info);

                }
            }

            /// <summary>
            /// ゾーンスキル設定
            /// </summary>
            /// <returns>The zoon.</returns>
            /// <param name="skillUser">Skill user.</param>
            /// <param name="part">Part.</param>
            /// <param name="targets">Targets.</param>
            /// <param name="skillLevel">Skill level.</param>
            private static void Zoon(BattleObject skillUser, SkillPartInfo part, List<BattleObject> targets, int skillLevel)
            {
                // The same id check as Area, using zoonSkillId.
                if (part.zoonSkillId <= 0)
                {
                    Debug.LogWarning("Error select Zoon Skill Id:" + part.zoonSkillId);
                    return;
                }
                Debug.Log("<color=green>Zoon</color> Set:" + part.zoonSkillId);

                /* スキルユーザがゾーンスキル情報を設定 */
                ZoonSkillInfo info = ZoonSkillInfo.Create(part.zoonSkillId, skillLevel);
				// A player character receives the zone info directly. Any other user is cast to
				// Enemy and given it in the same way.
				if( skillUser is PlayerChara )
				{

					( skillUser as PlayerChara ).SetZoonSkill(info);
				}else
				{
					Debug.Log("敵が必殺技などで、ゾーン発生スキルって使うの？");	
					(skillUser as Enemy ).SetZoonSkill(info);
				}

            }

            /// <summary>
            /// スキルパーツを有効化する。
            /// </summary>
            /// <returns>The part activate.</returns>
            /// <param name="skillUser">Skill user.</param>
            /// <param name="part">Part.</param>
            /// <param name="lastTargets">Last targets.</param>
            public static List<BattleObject> PartActivate(BattleObject skillUser, SkillPartInfo part, List<BattleObject> lastTargets)
            {
                // Starts empty, so a user that is neither a PlayerChara nor an Enemy ends with no
                // targets and returns null below.
                List<BattleObject> targets = new List<BattleObject>();

                /* プレイヤーが生成したパーツ */
                if (skillUser is PlayerChara)
                {
                    // Player and enemy users each return the targets assigned to this part id.
                    targets = (skillUser as PlayerChara).GetSkillPartTarget(part.id);
                }
                else if (skillUser is Enemy)
                {
                    targets = (skillUser as Enemy).GetSkillPartTarget(part.id);
                }


                /* ターゲットがいない場合はスキルパーツ終了 */
                if (targets == null || targets.Count <= 0)
                {
                    Debug.Log("<color=red>targets count:</color>" + (targets == null ? 0 : targets.Count));

                    // The method returns null rather than an empty list when nobody is hit. That
                    // null travels back through PartActivateNew, so callers must check for it.
                    return null;
                }

                /** ダメージスキルパーツの場合 */
                int attackPower = 0;

                if (skillUser is PlayerChara)
                {
                    // The user's calculated attack is read once here and used below by NORMAL
                    // damage and NORMAL heal.
                    attackPower = (skillUser as PlayerChara).CalAttack;
                }
                else if (skillUser is Enemy)
                {
                    attackPower = (skillUser as Enemy).CalAttack;
                }
                else
                {
                    Debug.Log("<color=red>Get Cal Attack Error</color>");
                    return null;
                }

                /* BGエフェクトの表示 */
                if( part.bgEffectId != 0 )
                {
                    // The background effect shows once per activation, and only when there are
                    // targets, since the empty case has already returned. A bgEffectId of 0 means
                    // no effect.
                    BattleUtil.ShowBGEffect(part.bgEffectId);
                }


                Debug.Log("Skill Part.type=" + part.type);

                // A type with no branch here, such as SPUP, does nothing beyond the target lookup
                // and effect above.
                switch (part.type)
                {
                    case SkillPartType.ATTACK:
                        
                        Debug.Log("ATTACK:" + targets.Count);
                        
                        foreach (BattleObject target in targets)
                        {

                            /* 攻撃属性候補がある場合は属性をチェック */
                            if (part.targetAttackType != AttackType.NONE)
                            {
                                bool flg = false;
                                if (target is PlayerPair)
                                {
                                    PlayerPair pair = target as PlayerPair;
                                    switch (part.targetAttackType)
                                    {
                                        case AttackType.SHORT:
                                            if (pair.CharaFront.isShortAttack || (pair.CharaBack != null && pair.CharaBack.isShortAttack )) flg = true;
                                            break;
                                        case AttackType.MIDLE:
                                            if (pair.CharaFront.isMiddleAttack || (pair.CharaBack != null && pair.CharaBack.isMiddleAttack)) flg = true;
                                            break;
                                        case AttackType.LONG:
                                            if (pair.CharaFront.isLongAttack || (pair.CharaBack !=null && pair.CharaBack.isLongAttack)) flg = true;
                                            break;
                                    }
                                }
                                else if (target is Enemy)
                                {
                                    // 今は敵の攻撃属性無いので特に判定は無し
                                    flg = true;
                                }

                                if (!flg) continue;

                            }

                            int damage = 0;
                            // FIX uses part.attack as the base damage. NORMAL multiplies it by the
                            // user's attack, so attack 1.5 with attack power 200 gives 300. Any
                            // other attack type gives 0.
                            switch (part.attackType)
                            {
                                case SkillAttackType.FIX:

                                    damage = (int)(part.attack);
                                    break;
                                case SkillAttackType.NORMAL:

                                    damage = (int)((float)part.attack * attackPower);
                                    break;
                                default:
                                    damage = 0;
                                    break;
								}


								// A rate of 1 means no change when the part has no attribute.
								float damageRate = 1.0f;
								float addSpValue = 0.0f;
								// compatType starts as NORMAL and is sent with the damage even
								// when no attribute check runs.
								AttackCompatibitityType compatType = AttackCompatibitityType.NORMAL;
								ExtraMessage extra = new ExtraMessage();
								
								// Compares the target's attribute with the part's.
								// BattleUtil.GetDamageRate then turns the result into a
								// multiplier.
								if( part.attributeType != AttributeType.NONE )
								{
									//属性相性計算
									if( target is PlayerPair ){
										compatType = BattleUtil.GetAttackCompatibility( (target as PlayerPair ).AttributeType, part.attributeType);
									}
									else if( target is Enemy ){
										compatType = BattleUtil.GetAttackCompatibility( (target as Enemy ).attributeType, part.attributeType);
									}   
									damageRate = BattleUtil.GetDamageRate( compatType);
								} 
								
								// The SP bonus is added to the multiplier only when the target's
								// attribute equals addSpAttribute.
								if( part.addSpAttribute != AttributeType.NONE ){

									/** 条件になる属性 */
									if( target is PlayerPair ){
										if( ( target as PlayerPair ).AttributeType == part.addSpAttribute ){
											addSpValue = part.addSpValue;
										}
									}else if( target is Enemy ){
										if( ( target as Enemy ).attributeType == part.addSpAttribute ){
											addSpValue = part.addSpValue;
										}
									}
								}                                

								// The rate and the bonus are added before multiplying. Base 300
								// with rate 1.0 and bonus 0.5 gives 450, and the cast drops any
								// fraction.
								damage = (int)( damage * ( damageRate + addSpValue));
                                
                                /*防御力計算 */
                                if (target is PlayerPair)
                                {
                                    // For pairs, only the front character's defense is subtracted.
                                    damage -= (target as PlayerPair).CharaFront.CalDefense;
                                }
                                else if (target is Enemy)
                                {
                                    damage -= (target as Enemy).CalDefense;
                                }
                                else if (target is PlayerChara)
                                {
                                    /* スキルが自キャラを指定できるものか。待機アビリティとか使用者指定とかで使えるぞ */
                                    damage -= (target as PlayerChara).CalDefense;
                                }
                                
								// After defense, damage never drops below 1. For example, 450
								// against defense 500 gives 1, and a 0 from an unsupported attack
								// type also becomes 1.
								if( damage < 1 ) damage = 1;   

								// The final damage and compatibility are worked out here, and the
								// receiver is handed them ready-made.
								extra.FixedDamage = damage;
								extra.FixedCompatibitity = compatType;
								
								/* BattleControllerにメッセージを送信 */
								if( target is PlayerPair ){                                    
									// Damage to a pair is sent to its front character. A pair with
									// no front character receives nothing.
									var cTarget = (target as PlayerPair ).CharaFront;

									if( cTarget != null ) {
										MessageDispatcher.SendMessage(
											skillUser,
											cTarget,
											TelegramType.PlayerCharaWasAttackedActiveSkill,
											extra
										);
									}
								}else if( target is Enemy ){
									// An enemy receives the telegram itself.
									MessageDispatcher.SendMessage(
										skillUser,
										target,
										TelegramType.EnemyWasAttackedActiveSkill,
										extra
									);

								}else { 
									 Debug.LogError("Target Type Error" + target.GetType() );
								}
								
							}
                        break;
						
                    case SkillPartType.KNOCKBACK:

                        // The value sent is part.attack plus skillPlusAttack, cast to int, and it
                        // is the same AddValue for every target.
                        Debug.Log("KNOCKBACK:" + targets.Count);
                        if (targets != null && targets.Count > 0)
                        {
                            /* 対象の屬ｾﾞｸｼｮﾝを判定 */
                            bool isPlayerSide = false;
                            // The side is decided from the first target only, and every element is
                            // then cast to that side's type. The list is therefore expected to
                            // hold only pairs or only enemies.
                            if (targets[0] is PlayerPair)
                            {
                                isPlayerSide = true;
                            }

                            /* コンバートしてチーム情報取得 */
                            ExtraMessage extra = new ExtraMessage();
                            // One ExtraMessage instance is sent to every target of this part.
                            extra.AddValue = (int)(part.attack + part.skillPlusAttack);
                            // The user is stored on the message as either playerChara or enemy, so
                            // the receiver can tell where the knockback came from.
                            if (skillUser is PlayerChara)
                            {
                                extra.playerChara = skillUser as PlayerChara;
                            }
                            else
                            {
                                extra.enemy = skillUser as Enemy;
                            }


                            /* ノックバック移動先を求める */
                            if (isPlayerSide)
                            {
                                var source = targets.Select(e => (PlayerPair)e).ToList();
                                // Targets are handled row by row for rows 0 to 2. A target in any
                                // other row receives no telegram.
                                for (int gameY = 0; gameY < 3; gameY++)
                                {
                                    var yTargets = source.Where(e => e.currentGameY == gameY).ToList();
                                    if (yTargets.Count > 0)
                                    {
                                        // Within a row, pairs are sent in order from the highest
                                        // currentGameX down.
                                        yTargets = yTargets.OrderByDescending(e => e.currentGameX).ToList();
                                        foreach (PlayerPair pair in yTargets)
                                        {

                                            /** BattleControllerにメッセージを送信 */
                                            MessageDispatcher.SendMessage(
                                                skillUser,
                                                pair,
                                                TelegramType.PlayerCharaKnockbacked,
                                                extra
                                            );

                                        }
                                    }
                                }

                            }
                            else
                            {
                                var source = targets.Select(e => (Enemy)e).ToList();
                                for (int gameY = 0; gameY < 3; gameY++)
                                {
                                    // Enemies are grouped by targetGameY and sorted by ascending
                                    // targetGameX, while the range check below reads currentGameX.
                                    var yTargets = source.Where(e => e.targetGameY == gameY).ToList();
                                    if (yTargets.Count > 0)
                                    {
                                        yTargets = yTargets.OrderBy(e => e.targetGameX).ToList();
                                        foreach (Enemy target in yTargets)
                                        {
                                            // Only enemies whose currentGameX is from 3 to 10
                                            // inclusive are sent a knockback, and those with a
                                            // chainNumber above 0 are skipped as well.
                                            if (target.currentGameX < 3 || target.currentGameX > 10)
                                            {
                                                continue;
                                            }
                                            /* チェンジ中 */
                                            if (target.chainNumber > 0) continue;

                                            /** 通常延期は同じXに１体しかいないけど
                                             * エネミー大将とかは、同じYに沢山いるので、それに対応
                                             */
                                            MessageDispatcher.SendMessage(
                                                skillUser,
                                                target,
                                                TelegramType.EnemyKnockbacked,
                                                extra
                                            );

                                        }
                                    }
                                }
                            }
                        }
                        break;

                    case SkillPartType.RELATIVE_KNOCKBACK :

                        Debug.Log("RELATIVE_KNOCKBACK:" + targets.Count);
                        if (targets != null && targets.Count > 0)
                        {
                            /* 対象の屬ｾﾞｸｼｮﾝを判定 */
                            bool isPlayerSide = false;
                            if (targets[0] is PlayerPair)
                            {
                                isPlayerSide = true;
                            }

                            /* コンバートしてチーム情報取得 */
                            ExtraMessage extra = new ExtraMessage();
                            // Same base as KNOCKBACK. Each target's final value adds a level
                            // difference to it below.
                            int baseAddValue = (int)( part.attack + part.skillPlusAttack );

                            // Holds the user's battle level, which for a player is the pair's
                            // level. It is not the skillLevel passed into PartActivateNew.
                            int skillLevel = 0;

							if( skillUser is PlayerChara )
							{
								extra.playerChara = skillUser as PlayerChara;
								skillLevel = extra.playerChara.Pair.BattleLevel;
							}
							else
							{
								extra.enemy = skillUser as Enemy;
								skillLevel = extra.enemy.battleLevel;
							}


                            if (skillUser is PlayerChara)
                            {
                                extra.playerChara = skillUser as PlayerChara;
                            }
                            else
                            {
                                extra.enemy = skillUser as Enemy;
                            }


                            /* ノックバック移動先を求める */
                            if (isPlayerSide)
                            {
                                var source = targets.Select(e => (PlayerPair)e).ToList();
                                for (int gameY = 0; gameY < 3; gameY++ )
                                {
                                    var yTargets = source.Where(e => e.currentGameY == gameY).ToList();
                                    if (yTargets.Count > 0)
                                    {
                                        yTargets = yTargets.OrderByDescending(e => e.currentGameX).ToList();
                                        foreach (PlayerPair pair in yTargets)
                                        {
                                            // Only a level lead counts. With a base of 2, user
                                            // level 10 and target level 7 give AddValue 5. A
                                            // target at level 12 gives a negative difference,
                                            // which is raised to 0, so AddValue stays 2.
                                            var targetLevel = pair.BattleLevel;
                                            var subLevel = skillLevel - targetLevel;
                                            if (subLevel < 0) subLevel = 0;
                                            // extra is shared across targets, so AddValue is
                                            // rewritten just before each send to carry that
                                            // target's own value.
                                            extra.AddValue = baseAddValue + subLevel;

                                            /* BattleControllerにメッセージを送信 */
                                            MessageDispatcher.SendMessage(
                                                skillUser,
                                                pair,
                                                TelegramType.PlayerCharaKnockbacked,
                                                extra
                                            );
                                            
                                        }
                                    }
                                }
                            }
                            else
                            {
                                var source = targets.Select(e => (Enemy)e).ToList();
                                for (int gameY = 0; gameY < 3; gameY++)
                                {
                                    var yTargets = source.Where(e => e.targetGameY == gameY).ToList();
                                    if (yTargets.Count > 0)
                                    {
                                        yTargets = yTargets.OrderBy(e => e.targetGameX).ToList();
                                        foreach (Enemy target in yTargets)
                                        {
                                            if (target.currentGameX < 3 || target.currentGameX > 10)
                                            {
                                                continue;
                                            }
                                            /* チェンジ中 */
                                            if (target.chainNumber > 0) continue;

                                            // The same level rule for enemies, using each enemy's
                                            // battleLevel.
                                            var targetLevel =target.battleLevel;
                                            var subLevel = skillLevel - targetLevel;
                                            if (subLevel < 0) subLevel = 0;
                                            extra.AddValue = baseAddValue + subLevel;


                                            /** 通常延期は同じXに１体しかいないけど
                                             * エネミー大将とかは、同じYに沢山いるので、それに対応
                                             */
                                            MessageDispatcher.SendMessage(
                                                skillUser,
                                                target,
                                                TelegramType.EnemyKnockbacked,
                                                extra
                                            );

                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case SkillPartType.HEAL:

                        // The HEAL amount does not depend on the target. FIX uses part.attack, and
                        // NORMAL multiplies it by the user's attack, so 0.5 with attack power 200
                        // heals 100. Other attack types heal 0.
                        Debug.Log("HEAL:" + targets.Count);
                        
                        foreach (BattleObject target in targets)
                        {
                            /* ヒール計算 */
                            int heal = 0;
                            switch (part.attackType)
                            {
                                case SkillAttackType.FIX:

                                    heal = (int)(part.attack);
                                    break;
                                case SkillAttackType.NORMAL:

                                    heal = (int)((float)part.attack * attackPower);
                                    break;
                                default:
                                    heal = 0;
                                    break;
                            }

                            ExtraMessage extra = new ExtraMessage();
                            extra.HealAmount = heal;
                            /* ターゲットがキャラクタの場合 */
                            if (target is PlayerChara)
                            {
                                // A character target is healed only if it is a front character.
                                // Back characters are skipped.
                                if ((target as PlayerChara).isFront)
                                {
                                    Debug.Log("Chara Heal:" + (target as PlayerChara).Pair.PairId);
                                    MessageDispatcher.SendMessage(
                                        skillUser,
                                        target,
                                        TelegramType.PlayerCharaHeal,
                                        extra
                                    );
                                }
                            }
                            else if (target is PlayerPair)
                            {
                                /* ターゲットがペアの場合。今の所前衛にヒールが当たる */
                                PlayerChara ctarget = (target as PlayerPair).CharaFront;
                                // A pair is healed through its front character.
                                Debug.Log("Pair Heal:" + ctarget.Pair.PairId);
                                MessageDispatcher.SendMessage(
                                    skillUser,
                                    ctarget,
                                    TelegramType.PlayerCharaHeal,
                                    extra
                                );
                            }
                            else if (target is Enemy)
                            {
                            }
                        }
                        break;
                
                    case SkillPartType.HEAL_PAR:

                        // HEAL_PAR scales by the target's own HP instead of the user's attack. The
                        // heal is delivered the same way as HEAL.
                        Debug.Log("HEAL:" + targets.Count);
                        
                        foreach (BattleObject target in targets)
                        {
                            /* ヒール計算 */
                            int heal = 0;
                            switch (part.attackType)
                            {
                                case SkillAttackType.FIX:

                                    heal = (int)(part.attack);
                                    break;
                                case SkillAttackType.NORMAL:
                                    // targetMax starts at 1 for targets that are neither pairs nor
                                    // enemies. Attack 0.2 against MaxHp 500 heals 100.
                                    int targetMax = 1;
                                    if( target is PlayerPair ){
                                        targetMax = ( target as PlayerPair ).MaxHp;
                                    }else if( target is Enemy ){
                                        targetMax =  (target as Enemy ).maxHp;
                                    }

                                    heal = (int)((float)part.attack * targetMax );
                                    break;
                                case SkillAttackType.NOW:
                                    // NOW heals a share of current HP, so 0.1 of 300 gives 30. A
                                    // target of another type gives 0.
                                    int targetCurrent = 0;
                                    if( target is PlayerPair ){
                                        targetCurrent = ( target as PlayerPair ).CurrentHp;
                                    }else if( target is Enemy ){
                                        targetCurrent=  (target as Enemy ).currentHp;
                                    }

                                    heal = (int)((float)part.attack * targetCurrent );                                
                                    break;
                                default:
                                    heal = 0;
                                    break;
                            }

                            ExtraMessage extra = new ExtraMessage();
                            extra.HealAmount = heal;
                            /* ターゲットがキャラクタの場合 */
                            if (target is PlayerChara)
                            {
                                if ((target as PlayerChara).isFront)
                                {
                                    Debug.Log("Chara Heal:" + (target as PlayerChara).Pair.PairId);
                                    MessageDispatcher.SendMessage(
                                        skillUser,
                                        target,
                                        TelegramType.PlayerCharaHeal,
                                        extra
                                    );
                                }
                            }
                            else if (target is PlayerPair)
                            {
                                /* ターゲットがペアの場合。今の所前衛にヒールが当たる */
                                PlayerChara ctarget = (target as PlayerPair).CharaFront;
                                Debug.Log("Pair Heal:" + ctarget.Pair.PairId);
                                MessageDispatcher.SendMessage(
                                    skillUser,
                                    ctarget,
                                    TelegramType.PlayerCharaHeal,
                                    extra
                                );
                            }
                            else if (target is Enemy)
                            {
                            }
                        }
                        break;

                    case SkillPartType.BUFF:
                        break;

                    case SkillPartType.STAN:
                        Debug.Log("STAN:" + targets.Count);
                        
                        foreach (BattleObject target in targets)
                        {
                            ExtraMessage extra = new ExtraMessage();
                            // This value does not use part.attack: it is 5 plus skillPlusAttack,
                            // the same for every target. A new ExtraMessage is built for each
                            // target.
                            extra.AddValue = 5 + part.skillPlusAttack;
							if( skillUser is PlayerChara )
							{
								extra.playerChara = skillUser as PlayerChara;
							}
							else
							{
								extra.enemy = skillUser as Enemy;
							}

                            /* ターゲットがキャラクタの場合 */
                            if (target is PlayerChara)
                            {
                                // Character targets are stunned directly, including back
                                // characters, which the heal branches skip.
                                MessageDispatcher.SendMessage(
                                    skillUser,
                                    target,
                                    TelegramType.PlayerCharaStan,
                                    extra
                                );
                            }
                            else if (target is PlayerPair)
                            {
                                // A pair is stunned through its front character.
                                PlayerChara ctarget = (target as PlayerPair).CharaFront;
                                MessageDispatcher.SendMessage(
                                    skillUser,
                                    ctarget,
                                    TelegramType.PlayerCharaStan,
                                    extra
                                );
                            }
                            else if (target is Enemy)
                            {
                                // An enemy receives its own stun telegram.
                                MessageDispatcher.SendMessage(
                                    skillUser,
                                    target,
                                    TelegramType.EnemyStan,
                                    extra
                                );
                            }
                        }
                        break;

                }

                // Returns the whole looked-up list, including targets that were filtered out or
                // that no branch handled.
                return targets;
            }

            /// <summary>
            /// Chooses targets for a part without acting on them. A COPY part reuses the previous
            /// part's targets, or gets an empty list when there were none. Any other part asks its
            /// user for the targets assigned to its id, and every user that is not a player
            /// character is cast to Enemy.
            /// </summary>
            public static List<BattleObject> GetTargets(BattleObject skillUser, SkillPartInfo part, List<BattleObject> lastTargets)
            {
                List<BattleObject> targets = new List<BattleObject>();

                /* コピーの場合は過去のターゲット */
                if (part.targetAreaType == SkillAreaType.COPY)
                {
                    targets = lastTargets == null ? targets : lastTargets;
                }
                /* プレイヤーが生成したパーツ */
                else if (skillUser is PlayerChara)
                {
                    targets = (skillUser as PlayerChara).GetSkillPartTarget(part.id);

                }
                /* 敵が生成したパーツ */
                else
                {
                    targets = (skillUser as Enemy).GetSkillPartTarget(part.id);
                }

                return targets;
            }

            /// <summary>
            /// ノックバック後の対象者へのノックバック可能な対象者リストを返す
            /// </summary>
            /// <returns>The foradknockback list.</returns>
            /// <param name="targets">Targets.</param>
            public static List<BattleObject> GetForadKnockbackList(List<BattleObject> targets)
            {
                // Collects the targets that have room to be pushed one cell. Blocked targets, back
                // characters and targets of other types are left out.
                List<BattleObject> knockbackTargets = new List<BattleObject>();

                /** リストを見ながら、次ターゲットを作っていく。ていうか、ゲームだから開けたか判ればいいだけ */
                foreach (BattleObject target in targets)
                {
                    /* プレイヤー */
                    if (target is PlayerChara)
                    {
                        PlayerChara t = target as PlayerChara;

						
						
                        /* 後衛はスキッピングされるので、現時点ではノックバック対象にならないと思うが一応 */
						if( t.Pair.CharaFront == t )
						{
	                        // Players are checked one column toward lower X from the pair, on the
	                        // pair's current row.
	                        int nextX = t.Pair.currentGameX - 1;
	                        BattleGridManager.PositionSet pos = BattleGridManager.Instance.GetPositionSet(nextX, t.Pair.currentGameY);

	                        /* ペアIDがいない場合、ノックバック対象になる */
	                        if (pos.ExistPairId == -1)
	                        {
	                            // An ExistPairId of -1 marks a cell with no pair. A pair at X 4 is
	                            // kept when the cell at X 3 on its row is empty.
	                            knockbackTargets.Add(target);
	                        }
						}
                    }
                    else if (target is Enemy)
                    {
                        Enemy t = target as Enemy;

                        // Enemies are checked the other way, toward higher X. An enemy at X 5 is
                        // kept only if the cell at X 6 on its row holds zero enemies.
                        int nextX = t.currentGameX + 1;
                        int count = BattleGridManager.Instance.GetEnemyCount(nextX, t.currentGameY);

                        /** 対象元の敵がなんか条件の場合（前居たとこが壁とか） */
                        if (count == 0)
                        {
                            knockbackTargets.Add(target);
                        }
                    }
                }

                // Returns a new list and leaves the input list unchanged.
                return knockbackTargets;
            }
        }
    }
}
