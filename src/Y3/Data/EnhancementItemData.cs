/*
 * Represents an owned enhancement item whose display cap is DisplayMaxCount.EnhancementItem. It
 * resolves its master row through MasterDataStore by master_id and also carries an
 * active_skill_level_potential value.
 */
namespace Y3.Data
{
	using SQLite4Unity3d;
	using UnityEngine;

	public class EnhancementItemData : BaseItemData, IMasterDataLinkable<EnhancementItemData, MasterEnhancementItemData, long>
	{
		public int active_skill_level_potential;

		public EnhancementItemData()
		{
			base.displayMaxquantity = DisplayMaxCount.EnhancementItem;
		}

		public long ID()
		{
			return base.id;
		}

		public MasterEnhancementItemData MasterData()
		{
			return MasterDataStore.GetEnhancementItemData(base.master_id);
		}

		public EnhancementItemData Clone()
		{
			return this.MemberwiseClone() as EnhancementItemData;
		}
	}
}
