/*
 * Maps the noodles table, holding a name, an image id and an integer exp_coefficient on top of
 * BaseMasterData.
 */
using SQLite4Unity3d;

namespace Y3.Data
{
    [SQLite4Unity3d.Table ("noodles")]
	public class MasterNoodleData : BaseMasterData
    {
        public MasterNoodleData () : base () { }
        
        /// <summary>名前</summary>
        public string name{ get; set; }
        
        public int exp_coefficient { get; set; }
        
        /// <summary>画像ID</summary>
        public long image_id { get; set; }

    }
}
