/*
 * A passive skill reference given by id and level, used by cards, accessories and enemies.
 */
using UnityEngine;
using Y3;
using Y3.Utils;

namespace Y3.Data
{
    public class PassiveSkill
    {
        public int id;

        public int level;

        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
    }
}
