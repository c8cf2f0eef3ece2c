/*
 * The deck sent into battle: its own and friend leader skills, the passive skills from stage
 * leaders, and the list of cards.
 */
using UnityEngine;
using Y3;
using Y3.Utils;

namespace Y3.Data
{
    public class BattleDeck
    {
        public LeaderSkillInfo friend_leader_skill;

        public LeaderSkillInfo leader_skill;

        public PassiveSkill[] stage_leader_skills;

        public BattleCardData[] cards;

        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
    }
}
