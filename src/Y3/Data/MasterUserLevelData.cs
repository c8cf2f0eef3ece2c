using DRAVILOR.Data;
using SQLite4Unity3d;

namespace Y3.Data
{
	/// <summary>
	/// Player level master row: max_exp is the total experience at which the level ends, and the
	/// caps the level grants.
	/// </summary>
	[SQLRegisteryAttribute("user_levels.db")]
	[Table("user_levels")]
	public class MasterUserLevelData : BaseMasterData
	{
		public int level { get; set; }
		public long max_exp { get; set; }
		public int max_stamina { get; set; }
		public int max_fellow { get; set; }
		public int enhancement_item_capacity { get; set; }
	}
}
