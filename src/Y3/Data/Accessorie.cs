/*
 * An accessory on a battle card, holding its master id and a passive skill, with ToString dumping
 * it through ConvertUtil.
 */
using UnityEngine;
using Y3;
using Y3.Utils;

namespace Y3.Data
{
    public class Accessorie
    {
        public long master_id;

        public PassiveSkill passive_skill;

        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
    }
}
