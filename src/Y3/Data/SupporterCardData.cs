/*
 * A supporter card for battle: its base stats and passive skills, with no active skill.
 */
using UnityEngine;
using Y3;
using Y3.Utils;

namespace Y3.Data
{
    public class SupporterCardData
    {
        public CardBaseInfo base_info;

        public PassiveSkill[] passive_skills;

        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
    }
}
