/*
 * Maps a gift row from the gifts table in items.db: content id and type, quantity, title and
 * message. ToString lists every one of these alongside the inherited id.
 */
using UnityEngine;
using SQLite4Unity3d;
using Y3.Utils;
using DRAVILOR.Data;

namespace Y3.Data
{
	[SQLRegistery("items.db"), SQLite4Unity3d.Table ("gifts")]
    public class MasterGiftData : BaseMasterData
	{
        public MasterGiftData ():base () { }

        public long content_id { get; set; }
        public string content_type { get; set; }
        public long quantity { get; set; }
        public string title { get; set; }
        public string message { get; set; }

		public override string ToString ()
		{
            return string.Format("[MasterGiftData]id:{0} content_id:{1} content_type:{2} quantity:{3} title:{4} message:{5}"
                                ,id, content_id, content_type, quantity, title, message);
		}
	}
}
