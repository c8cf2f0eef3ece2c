/*
 * Applies a zone skill's buff part to units standing inside this object's 2D trigger, and removes
 * it when they leave. Init records the owner side and skill info and picks the zone sprite; the
 * trigger handlers do nothing until Init has stored the info. Enter and Stay go to an enemy or
 * player-pair handler, chosen by owner side and whether the part targets its own side. Each
 * handler filters the collider, checks targeting, calls AddZoneBuffPart and records the unit's key
 * so the part is added once. Exit calls RemoveZoonBuffPart and drops the key, and
 * AllRemoveSkillPart strips the part from every recorded unit.
 */
using System.Collections.Generic;
using UnityEngine;
using DRAVILOR.Sound;

namespace Battle.BattleMain
{
    public class AbilityZoneArea : MonoBehaviour
    {
        /// <summary>
        /// Keys of enemies this zone has applied its part to. A key appears at most once, so
        /// repeated Enter and Stay calls don't stack the part.
        /// </summary>
        private List<int> enemys = new List<int>();
        /// <summary>
        /// PairId values of player pairs this zone has applied its part to, kept unique the same
        /// way as the enemy list.
        /// </summary>
        private List<int> playerPairs = new List<int>();
        /// <summary>
        /// Invoker id passed to Init; -1 until then.
        /// </summary>
        private int ownerId = -1;

        private AbilityZoneController azCtr;

        private float centerPosY0;

        private float centerPosY;

        private float centerPosY2;


        /// <summary>
        /// When set, Update pins the zone's world y to grid row 1 and shifts its local x to match.
        /// </summary>
        [SerializeField]
        private bool LockCenterY;

        private bool isPlayer;
        private bool isFront;
        private BattleObject ownerObj;
        private ZoonSkillInfo zoonSkillInfo;

        private SpriteRenderer render;
        [SerializeField]
        private Sprite buffSprite;
        [SerializeField]
        private Sprite debuffSprite;


        float defX;
        float parY;
        float parX;

        /// <summary>
        /// invokId indexes PlayerManager.Pairs when isPlayer is true, otherwise
        /// EnemyManager.Enemys. For a player owner, isFront picks the pair's front or back
        /// character. A SpriteRenderer must be on the same object.
        /// </summary>
        public void Init(bool isPlayer, bool isFront, int invokId, ZoonSkillInfo info)
        {
            this.isPlayer = isPlayer;
            this.isFront = isFront;
            ownerId = invokId;

            if (isPlayer)
            {
                var pair = PlayerManager.Instance.Pairs[invokId];
                ownerObj = isFront ? pair.CharaFront : pair.CharaBack;
            }
            else
            {
                var enemy = EnemyManager.Instance.Enemys[invokId];
                ownerObj = enemy;
            }

            render = GetComponent<SpriteRenderer>();
            SetSprite(info.part);

            zoonSkillInfo = info;
        }

        /// <summary>
        /// Ailment buffs pick the sprite from the ailment type. The first group gets debuffSprite
        /// and battle_se_031, the second gets buffSprite and battle_se_032, and sounds play only
        /// for player-owned zones. An ailment type in neither group leaves the sprite unchanged and
        /// plays nothing.
        /// </summary>
        private void SetSprite(SkillPartInfo info)
        {
            

            if (info.buffType == BuffType.AilmentBuff)
            {
                switch (info.buffAilmentType)
                {
                    case AilmentType.FORBID_ACTIVE_SKILL:
                    case AilmentType.EXP_BOOST:
                    case AilmentType.HEAL_AT_CONSTAN_PACE:
                    case AilmentType.DOWN_TIME_UP:
                    case AilmentType.ACTIVE_SKILL_PLUS_KNOCKBACK:
                    case AilmentType.ACTIVE_SKILL_PLUS_STAN:
                    case AilmentType.CRITICAL_PLUS_KNOCKBACK:
                    case AilmentType.CRITICAL_PLUS_STAN:
                    case AilmentType.COMPATI_ATTRIBUTE_PLUS_DAMAGE_PAR:
                    case AilmentType.SPECIFC_ATTACK_CRITICAL_SKILL_EXP_GET:
                    case AilmentType.SPECIALTY_ATTACK_CRITICAL_SKILL_EXP_GET:
                    case AilmentType.SPECIALTY_ATTACK_CRITICAL_RATE_UP:
                    case AilmentType.SPECIFC_DEFENSE_DAMAGE_CUT:
                    case AilmentType.SPECIFC_DEFENSE_TARGET_CRITICAL_RATE_DOWN:
                    case AilmentType.SPECIFC_DESTROY_HEAL:
                    case AilmentType.SPECIFC_DESTROY_EXP_GET:
                    case AilmentType.RESISTANCE_MOVE_SPEED_DOWN:
                    case AilmentType.RESISTANCE_FORBID_MOVE:
                    case AilmentType.RESISTANCE_ATTACK_PACE_DOWN:
                    case AilmentType.RESISTANCE_FORBID_ATTACK:
                    case AilmentType.RESISTANCE_POISON:
                    case AilmentType.RESISTANCE_DARK:
                    case AilmentType.RESISTANCE_ANGER:
                    case AilmentType.RESISTANCE_FORBID_ACTIVE_SKILL:
                    case AilmentType.RESISTANCE_LEVEL_UP_EXP_DOWN:
                    case AilmentType.RESISTANCE_ACTIVE_SKILL_EXP_DOWN:
                    case AilmentType.RESISTANCE_STAN:
                        render.sprite = debuffSprite;

                        if(isPlayer)
                        {
                            BattleUtil.PlaySound(SEList.battle_se_031);
                        }
                        break;
                    case AilmentType.FORBID_ATTACK:
                    case AilmentType.FORBID_MOVE:
                    case AilmentType.COOL_TIME_UP:
                    case AilmentType.LEVEL_UP_EXP_DOWN:
                    case AilmentType.ACTIVE_SKILL_EXP_DOWN:
                    case AilmentType.POISON:
                    case AilmentType.STAN:
                    case AilmentType.ANGER:
                    case AilmentType.DARK:
                        render.sprite = buffSprite;

                        if (isPlayer)
                        {
                            BattleUtil.PlaySound(SEList.battle_se_032);
                        }
                        break;

                }
            }
            else
            {
                // Other buff kinds go by the attack value alone: a positive value gives
                // buffSprite, and zero or negative gives debuffSprite.
                if(info.attack > 0)
                {
                    render.sprite = buffSprite;
                }
                else
                {
                    render.sprite = debuffSprite;
                }
            }
        }

        /// <summary>
        /// Strips the part from every enemy and pair recorded in the lists, skipping keys the
        /// managers no longer hold; the lists themselves are not emptied.
        /// </summary>
        public void AllRemoveSkillPart()
        {
            enemys.ForEach(e => 
            {
                if (EnemyManager.Instance.Enemys.ContainsKey(e))
                {
                    EnemyManager.Instance.Enemys[e].GetComponent<StatusManager>().RemoveZoonBuffPart(zoonSkillInfo.part);
                }
            });

            playerPairs.ForEach(e =>
            {
                if (PlayerManager.Instance.Pairs.ContainsKey(e))
                {
                    PlayerManager.Instance.Pairs[e].GetComponent<StatusManager>().RemoveZoonBuffPart(zoonSkillInfo.part);
                }
            });
        }

        void Awake()
        {

        }

        void Start()
        {
            // Grid cell (0,1) gives the y that LockCenterY pins to. Its offset from cell (0,0)
            // gives the per-row step parY and the x shift parX per row.
            var pos = BattleGridManager.Instance.GetPosition(0, 1);
            centerPosY = pos.y;

            var gridPos = BattleGridManager.Instance.GetPosition(0, 0);

            parY = pos.y - gridPos.y;
            parX = pos.x - gridPos.x;

            // Local x at start is the base that Update offsets from.
            defX = transform.localPosition.x;

            azCtr = transform.parent.GetComponent<AbilityZoneController>();
        }

        void Update()
        {
            if(LockCenterY)
            {
                var pos = transform.position;
                pos.y = centerPosY;
                transform.position = pos;

                var lohPos = transform.localPosition;

                // relativeVal expresses the pinned y plus the parent's y in row steps of parY. For
                // example, centerPosY 2, parent y 1, parY 1 and parX 0.5 give relativeVal 3 and
                // local x defX - 1.5.
                float relativeVal = (centerPosY + transform.parent.position.y) / parY;

                lohPos.x = defX - relativeVal * parX;

                transform.localPosition = lohPos;
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (zoonSkillInfo == null)
            {
                return;
            }

            // An enemy-owned zone that targets its own side, or a player-owned one that does not,
            // affects enemies; every other zone affects player pairs.
            if (isPlayer != zoonSkillInfo.part.targetSameSide)
            {
                EnemyEnter(other);
            }
            else
            {
                PlayerPairEnter(other);
            }
        }

        /// <summary>
        /// Stay reruns the Enter logic every physics step, so a unit rejected on first contact is
        /// picked up once it qualifies. An example is an enemy outside columns 3 to 10. The list
        /// check stops repeats.
        /// </summary>
        private void OnTriggerStay2D(Collider2D other)
        {
            OnTriggerEnter2D(other);
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (zoonSkillInfo == null)
            {
                return;
            }

            // Uses the same side rule as OnTriggerEnter2D, so a unit leaves through the same
            // handler kind it entered through.
            if (isPlayer != zoonSkillInfo.part.targetSameSide)
            {
                EnemyExit(other);
            }
            else
            {
                PlayerPairExit(other);
            }
        }

        private void EnemyEnter(Collider2D other)
        {
            // Only colliders whose GameObject name contains "Enemy" count.
            if (other.name.IndexOf("Enemy") < 0)
            {
                return;
            }

            var enemy = other.GetComponent<Enemy>();

            if (enemy != null)
            {
                // Enemies are tracked by instance ID, the key EnemyManager uses too.
                if (!enemys.Contains(enemy.GetInstanceID()))
                {
                    // Enemies are accepted only while currentGameX is between 3 and 10 inclusive.
                    // For example, an enemy at column 2 is skipped now and checked again on the
                    // next Stay.
                    if(enemy.currentGameX < 3)
                    {
                        return;
                    }

                    if(enemy.currentGameX > 10)
                    {
                        return;
                    }

                    if (!TargetCheckEnemy(zoonSkillInfo.part, enemy))
                    {
                        return;
                    }

                    // The part is applied before the key is recorded. The early returns above
                    // leave the enemy unrecorded, so it can be checked again.
                    enemy.GetComponent<StatusManager>().AddZoneBuffPart(zoonSkillInfo.part);

                    enemys.Add(enemy.GetInstanceID());
                }
            }
        }

        private void EnemyExit(Collider2D other)
        {
            if (other.name.IndexOf("Enemy") < 0)
            {
                return;
            }

            var enemy = other.GetComponent<Enemy>();

            if (enemy != null)
            {
                // The removal call runs for any enemy collider leaving, even one never added
                // because of the column or target checks.
                enemy.GetComponent<StatusManager>().RemoveZoonBuffPart(zoonSkillInfo.part);
                enemys.Remove(enemy.GetInstanceID());
            }
        }

        private void PlayerPairEnter(Collider2D other)
        {
            // Only colliders whose GameObject name contains "PlayerPair" count.
            if (other.name.IndexOf("PlayerPair") < 0)
            {
                return;
            }

            var pair = other.GetComponent<PlayerPair>();

            if (pair != null)
            {
                if (!playerPairs.Contains(pair.PairId))
                {
                    if (!TargetCheckPair(zoonSkillInfo.part, pair))
                    {
                        return;
                    }

                    pair.GetComponent<StatusManager>().AddZoneBuffPart(zoonSkillInfo.part);

                    playerPairs.Add(pair.PairId);
                }
            }
        }

        private void PlayerPairExit(Collider2D other)
        {
            if (other.name.IndexOf("PlayerPair") < 0)
            {
                return;
            }

            var pair = other.GetComponent<PlayerPair>();

            if (pair != null)
            {
                pair.GetComponent<StatusManager>().RemoveZoonBuffPart(zoonSkillInfo.part);
                playerPairs.Remove(pair.PairId);
            }
        }

        /// <summary>
        /// A pair matches when the part's attribute is NONE or equals the pair's. If an attack type
        /// is set, the front character or a present back character must also have that range. An
        /// attack type other than SHORT, MIDLE and LONG matches no pair. For example, a LONG part
        /// is rejected for a short-range front with no back.
        /// </summary>
        private bool TargetCheckPair(SkillPartInfo part, PlayerPair pair)
        {
            if(part.attributeType != AttributeType.NONE && pair.AttributeType != part.attributeType)
            {
                return false;
            }

            if(part.targetAttackType != AttackType.NONE)
            {
                bool isTarget = false;
                switch(part.targetAttackType)
                {
                    case AttackType.SHORT:
                        if(pair.CharaFront.isShortAttack || (pair.CharaBack != null && pair.CharaBack.isShortAttack))
                        {
                            isTarget = true;
                        }
                        break;
                    case AttackType.MIDLE:
                        if (pair.CharaFront.isMiddleAttack || (pair.CharaBack != null && pair.CharaBack.isMiddleAttack))
                        {
                            isTarget = true;
                        }
                        break;
                    case AttackType.LONG:
                        if (pair.CharaFront.isLongAttack || (pair.CharaBack != null && pair.CharaBack.isLongAttack))
                        {
                            isTarget = true;
                        }
                        break;
                }

                if(!isTarget)
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Enemies are filtered by attribute only; targetAttackType is not checked for them.
        /// </summary>
        private bool TargetCheckEnemy(SkillPartInfo part, Enemy enemy)
        {
            if (part.attributeType != AttributeType.NONE && enemy.attributeType != part.attributeType)
            {
                return false;
            }

            return true;
        }
    }
}
