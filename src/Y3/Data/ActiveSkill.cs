/*
 * An active skill given by id and level, plus its selection weight and cooldown; it is held by
 * battle cards and by enemies.
 */
using UnityEngine;
using Y3;
using Y3.Utils;

namespace Y3.Data
{
    public class ActiveSkill
    {
	/*スキルID*/
	public int id;

        /*スキルレベル*/
        public int level;

        /* 攻撃アクティブスキル発動判定に用いる重み */
        public float weight;

        /* クールタイム */
        public float interval;

        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
    }
}
