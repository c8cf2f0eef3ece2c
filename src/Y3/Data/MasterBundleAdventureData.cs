/*
 * Maps bundle_adventure_books rows onto inherited MasterItemData columns, adding nothing.
 */
using SQLite4Unity3d;

namespace Y3.Data
{
    [Table("bundle_adventure_books")]
	public class MasterBundleAdventureData : MasterItemData
	{
	}
}
