/*
 * Serializable wave entry: when it pops, its line, which enemy appears, an optional drop box type,
 * and the battle, attack and hp levels and element applied to the enemy. The level and element
 * fields have the same shape as those in EnemyBossStatusData.
 */
using UnityEngine;
using System;
using Battle.BattleMain;
using Y3;
using Y3.Utils;

namespace Y3.Data
{
    [Serializable]
    public class WaveTimelinesData
    {
        /**ユニークID*/
        public string id;

        /**Wave発生のタイミング*/
        public float pop_time;

        /**戦闘レベル*/
        public int battle_level;

        /*行数*/
        public int line_num;

        /**ドロップBOXタイプ */
        public long? drop_box_type;

        /**敵ID*/
        public string enemy_id;

        /**攻撃レベル*/
	public float atk_level;

        /**体力レベル*/
        public float hp_level;

        /*属性*/
        public AttributeType element;

        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
    }
}
