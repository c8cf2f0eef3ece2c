/*
 * Deals periodic poison damage to its owner while the owner's StatusManager reports the POISON
 * ailment, at most once per 3 seconds of battle time. Damage is max HP / 30, rounded up, or max HP
 * / 100 for a boss enemy. It is clamped so the owner is left at 1 HP or more, and it is skipped
 * when that leaves nothing to deal, so poison alone never brings HP below 1.
 */
using UnityEngine;

namespace Battle.BattleMain
{
    public class SkillStatePoison : MonoBehaviour
    {
        BattleObject ownerObj;
        private StatusManager statusMgr;

        bool isPlayer;

        /// <summary>
        /// Battle time at which the next tick may happen; 0 at start, so the first tick comes on
        /// the first poisoned frame.
        /// </summary>
        float poizonTimer;
        bool isPoison;

        /// <summary>
        /// Tick interval and the divisors of max HP. For example, 1000 max HP takes 34 per tick
        /// (33.3 rounded up), or 10 for a boss.
        /// </summary>
        float pozonSetSec = 3f;
        float par = 30f;
        float bossPar = 100f;

        /// <summary>
        /// 開始
        /// </summary>
        void Start()
        {
            this.ownerObj = this.GetComponent<BattleObject>();
            this.statusMgr = this.GetComponent<StatusManager>();

            var pair = this.ownerObj as PlayerPair;
            isPlayer = pair != null;
        }

        /// <summary>
        /// 更新
        /// </summary>
        void Update()
        {
            // Keeps isPoison equal to whether the POISON ailment is currently present.
            if (this.isPoison != this.statusMgr.IsAilStatusExist(AilmentType.POISON))
            {
                this.isPoison = !this.isPoison;
            }

            if (this.isPoison && poizonTimer <= GameTime.BattleTime)
            {
                if (isPlayer)
                {
                    var pair = this.ownerObj as PlayerPair;
                    var damage = Mathf.CeilToInt((float)pair.MaxHp / par);
                    // For example, with 20 HP left and 34 damage, damage becomes 19, leaving 1 HP.
                    // At 1 HP it becomes 0.
                    if (pair.CurrentHp - damage <= 0)
                    {
                        damage = (pair.CurrentHp - 1);
                    }
                    // A damage of 0 or less sends no damage call, but the timer below still
                    // advances.
                    if (damage > 0)
                    {
                        pair.PairDamage(damage, true, true);
                    }
                }
                else
                {
                    var enemy = this.ownerObj as Enemy;
                    var damage = Mathf.CeilToInt((float)enemy.CalHpMax / par);
                    // The boss divisor replaces the normal one, so a boss loses a smaller share
                    // per tick.
                    if (enemy.isBoss)
                    {
                        damage = Mathf.CeilToInt((float)enemy.CalHpMax / bossPar);
                    }
                    if (enemy.currentHp - damage <= 0)
                    {
                        damage = (enemy.currentHp - 1);
                    }
                    if (damage > 0)
                    {
                        enemy.DirectDamage(damage, true);
                    }
                }
                // The next tick is scheduled from the current battle time, not from the previous
                // due time.
                poizonTimer = GameTime.BattleTime + pozonSetSec;
            }
        }
    }
}
