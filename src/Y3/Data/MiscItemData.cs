/*
 * Represents an owned misc item with a memberwise Clone. MasterData returns null, so no master row
 * is resolved, and the display cap stays at int.MaxValue.
 */
namespace Y3.Data
{
	using SQLite4Unity3d;
	using UnityEngine;
	
	public class MiscItemData : BaseItemData, IMasterDataLinkable<MiscItemData, MasterMiscItemData, long>
	{
		public MiscItemData()
		{
		}
		
		public long ID()
		{
			return base.id;
		}
		
		public MasterMiscItemData MasterData()
		{
			return null;
		}
		
		public MiscItemData Clone()
		{
			return this.MemberwiseClone() as MiscItemData;
		}
	}
}
