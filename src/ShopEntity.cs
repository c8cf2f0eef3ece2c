using System;
using System.Collections.Generic;
using DRAVILOR.Data;
using Y3.Data;
using Y3.Entities;
using Y3.Utils;

/// <summary>
/// The shops and their products (GET /shops). The list index is the shop's kind: 0 cards, 1
/// accessories, 2 items.
/// </summary>
[Serializable]
public class ShopEntity : BaseEntity<ShopEntity>
{
	public List<ShopData> shops;

	/// <summary>
	/// A shop: its id for the purchase paths, the unix time it closes, and its products keyed
	/// by product id.
	/// </summary>
	public class ShopData
	{
		public string id;
		public int end_at;
		public Dictionary<string, ShopItem> products;
	}

	/// <summary>
	/// A product. Its unit price grows with each one bought, from first_price for the first to
	/// last_price for the last of purchase_limit_quantity (LogicUtil.CalcPriceByQuantity).
	/// </summary>
	public class ShopItem
	{
		public long id;
		public int order;
		public ItemCategory item_category_id;
		public long item_master_id;
		public ConsumptionResourceId consumption_resource_id;
		public int first_price;
		public int last_price;
		public float growth;
		public int purchase_limit_quantity;
		public int purchased_quantity;

		public ItemCategory GetItemCategory()
		{
			return item_category_id;
		}

		/// <summary>
		/// Price of the quantity-th unit bought (1-based).
		/// </summary>
		int Price(int quantity)
		{
			if (purchase_limit_quantity <= 1) return first_price;
			return LogicUtil.CalcPriceByQuantity(quantity, purchase_limit_quantity, first_price, last_price, growth);
		}

		/// <summary>
		/// Price of the next unit.
		/// </summary>
		public int CurrentPrice()
		{
			return Price(purchased_quantity + 1);
		}

		/// <summary>
		/// Price of the units from the from-th to the to-th bought, each at its own price; 0
		/// when to is below from.
		/// </summary>
		public int AllPrice(int from, int to)
		{
			int sum = 0;
			for (int i = from; i <= to; i++) sum += Price(i);
			return sum;
		}

		public MasterRoomItemData MasterRoomData()
		{
			return MasterDataStore.GetRoomItemData(item_master_id);
		}

		public MasterEnhancementItemData GetEnhancementItemData()
		{
			return MasterDataStore.GetEnhancementItemData(item_master_id);
		}

		public MasterEvolutionItemData GetEvolutionItemData()
		{
			return MasterDataStore.GetEvolutionItemData(item_master_id);
		}
	}
}
