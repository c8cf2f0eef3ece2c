/*
 * Row of the stage_battles table that links a regular stage to its speed-clear time limit in
 * seconds.
 */
using UnityEngine;
using SQLite4Unity3d;
using Y3.Utils;

namespace Y3.Data
{
    /// <summary>
    /// ステージのマスターデータ
    /// </summary>
    [Table("stage_battles")]
    public class MasterStageBattleData : BaseMasterData
    {
        public MasterStageBattleData()
        {
        }

        /** ステージID */
        public long stage_id { get; set; }

        /* 時短クリア条件秒数 */
        public long score_speed_expedition_second { get; set; }

        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
    }
}
