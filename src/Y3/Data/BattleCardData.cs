/*
 * One deck card as used in battle: base stats, supporter card, order, active skill, accessories
 * and passive skills, hp, id, leader flag and friend type.
 */
using UnityEngine;
using Battle.BattleMain;
using Y3;
using Y3.Utils;

namespace Y3.Data
{
    public class BattleCardData
    {
        public CardBaseInfo base_info;

        public SupporterCardData supporter;

        public int order;

        public ActiveSkill active_skill;

        public Accessorie[] accessories;

        public PassiveSkill[] passive_skills;

        public int hp;

        public long id;

        public bool leader;

        public FriendType friend_type;

        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
    }
}
