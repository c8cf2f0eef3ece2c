/*
 * Row of the special_stage_battles table that links an event stage to its speed-clear time limit
 * in seconds, in the same shape as MasterStageBattleData for regular stages.
 */
using UnityEngine;
using SQLite4Unity3d;
using Y3.Utils;

namespace Y3.Data
{
    /// <summary>
    /// ステージのマスターデータ
    /// </summary>
    [Table("special_stage_battles")]
    public class MasterEventStageBattleData : BaseMasterData
    {
        public MasterEventStageBattleData()
        {
        }

        /** ステージID */
        public long special_stage_id { get; set; }

        /* 時短クリア条件秒数 */
        public long score_speed_expedition_second { get; set; }

        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
    }
}
