/*
 * Serializable boss group entry: id, drop box type, line number, pop timing and mode, enemy id and
 * a list of statuses. Each EnemyBossStatusData pairs an element and battle, attack and hp levels
 * with a full EnemyData record.
 */
using UnityEngine;
using System;
using Y3;
using Y3.Utils;
using Battle.BattleMain;

namespace Y3.Data
{
    [Serializable]
    public class EnemyBossData
    {
        /**ユニークID*/
        public string id;

        /**ドロップBOXタイプ */
        public long? drop_box_type;

        /**行数*/
        public int line_num;

        /**WorldEnemy消滅(発生)までの残り時間*/
        public float pop_value;

        /** WorldEnemy消滅(発生)タイミング 0:時間指定 1:倒したら消滅*/
        public int pop_type;

        /**敵ID*/
        public string enemy_id;

        /** 敵の状態 Bossグループ表示用 */
        public EnemyBossStatusData[] statuses;

        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
    }

    [Serializable]
    public class EnemyBossStatusData
    {
        /*属性*/ 
        public AttributeType element;

        /**WaveTimeline戦闘レベル */
        public int battle_level;

        /**WaveTimeline攻撃レベル */
	public float atk_level;

        /** WaveTimeline体力レベル */
        public float hp_level;

        public EnemyData enemy;
        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
    }
}
