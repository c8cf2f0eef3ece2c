/*
 * Holds master rows for enhancement items from enhancement_items, tagged SQLRegistery("items.db").
 * GetBgIndex returns 1 for items with a nonzero active_skill_level_potential and 0 otherwise.
 */
using SQLite4Unity3d;
using UnityEngine;
using DRAVILOR.Data;

namespace Y3.Data
{
	[SQLite4Unity3d.Table ("enhancement_items"), SQLRegistery("items.db")]
	public class MasterEnhancementItemData : MasterItemData
	{
		public MasterEnhancementItemData()
			: base()
		{
		}

		public int exp { get; set; }

		public int disposal_price { get; set; }

		public int active_skill_level_potential { get; set; }

		public double cost_coefficient { get; set; }

		public string description { get; set; }

		public int GetBgIndex()
		{
			return 0 == active_skill_level_potential ? 0 : 1;
		}

		public int GetFrameIndex()
		{
			switch(this.image_id)
			{
			case 30002:
			case 30003:
			case 30004:
				// Maps image ids 30002–30004 to 1–3; for example, 30003 − 30002 + 1 = 2. Any other
				// id falls to frame 0.
				return (int)(this.image_id - 30002L) + 1;
			default:
				return 0;
			}
		}
	}
}
