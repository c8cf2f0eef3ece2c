/*
 * Shared base for item master rows, holding a virtual name and an image id.
 */
using SQLite4Unity3d;
using UnityEngine;

namespace Y3.Data
{
    public class MasterItemData : BaseMasterData
    {
		public MasterItemData ()
			: base ()
		{
		}

        public virtual string name { get; set; }
        public long image_id { get; set; }
    }
}
