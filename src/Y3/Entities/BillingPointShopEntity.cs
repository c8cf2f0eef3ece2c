using System;

namespace Y3.Entities
{
	/// <summary>
	/// What billing points buy outside the shop lists (GET /billing_point_shop): a stamina refill, a
	/// weekday stamina refill and more enhancement item storage, each with its price.
	/// </summary>
	[Serializable]
	public class BillingPointShopEntity : BaseEntity<BillingPointShopEntity>
	{
		public class Product
		{
			public int point_amount;
		}

		/// <summary>
		/// One purchase adds added_capacity, up to max_capacity above the level's own capacity.
		/// </summary>
		public class CapacityProduct : Product
		{
			public int added_capacity;
			public int max_capacity;
		}

		public class Body
		{
			public Product stamina_recovery;
			public Product weekday_stamina_recovery;
			public CapacityProduct enhancement_item_capacity;
		}

		public Body billing_point_shop;
	}
}
