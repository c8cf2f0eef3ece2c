/*
 * Response shape for the enhancement item list, read from enhancement_items.
 */
using LitJson;
using Y3.Data;
using System.Collections.Generic;

namespace Y3.Entities
{
	/// <summary>強化アイテム一覧レスポンス.</summary>
	public class EnhancementItemsEntity : BaseEntity<EnhancementItemsEntity>
	{
		public List<EnhancementItemData> enhancement_items;
	}
}
