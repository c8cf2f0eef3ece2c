/*
 * Heals its owner periodically while the owner's StatusManager reports the HEAL_AT_CONSTAN_PACE
 * ailment. Each tick restores 3% of max HP, rounded up, and ticks are at least 3 seconds of battle
 * time apart. For example, MaxHp 1000 heals 30, and MaxHp 10 heals 1 because 0.3 rounds up.
 */
using UnityEngine;

namespace Battle.BattleMain
{
    public class SkillStateHeal : MonoBehaviour
    {
        private BattleObject ownerObj;
        private StatusManager statusMgr;

        bool isPlayer;

        /// <summary>
        /// Tick interval in battle seconds and the share of max HP healed per tick.
        /// </summary>
        float sec = 3f;
        float ptimer;
        float par = 0.03f;

        bool isActive = false;

        // Use this for initialization
        void Start()
        {
            this.ownerObj = this.GetComponent<BattleObject>();
            this.statusMgr = this.GetComponent<StatusManager>();

            var pair = this.ownerObj as PlayerPair;
            isPlayer = pair != null;
        }

        // Update is called once per frame
        void Update()
        {
            // Flips isActive whenever it differs from the ailment's presence, so it always mirrors
            // the current status after this step.
            if (this.isActive != this.statusMgr.IsAilStatusExist(AilmentType.HEAL_AT_CONSTAN_PACE))
            {
                this.isActive = !this.isActive;
            }

            // ptimer starts at 0, so the first tick comes on the first frame the status is active.
            // If the status ends and returns before ptimer passes, the next tick waits for ptimer.
            if (this.isActive && ptimer <= GameTime.BattleTime)
            {
                if (isPlayer)
                {
                    var pair = this.ownerObj as PlayerPair;
                    var heal = Mathf.CeilToInt((float)pair.MaxHp * par);
                    pair.PairHeal(heal);
                }
                else
                {
                    // Any owner that is not a PlayerPair is treated as an Enemy and heals from
                    // CalHpMax.
                    var enemy = this.ownerObj as Enemy;
                    var heal = Mathf.CeilToInt((float)enemy.CalHpMax * par);
                    enemy.Heal(heal);
                }
                ptimer = GameTime.BattleTime + sec;
            }
        }
    }
}
