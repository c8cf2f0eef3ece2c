/*
 * Serializable battle settings: the time limit for the speed score, the loop start position and
 * the enemy appearance limit.
 */
using UnityEngine;
using System;
using Y3;
using Y3.Utils;

namespace Y3.Data
{
    [Serializable]
    public class BattleInfo
    {
        /* 時短クリア条件秒数 */
        public float score_speed_expedition_second;

        /**ループ開始位置*/
        public float loop_start_time;

        /**出現上限数*/
        public int enemy_limit;

        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
    }
}
