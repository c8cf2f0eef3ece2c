using System;

namespace Y3.Entities
{
	/// <summary>
	/// First step of buying a shop product: opens a transaction for a quantity of it.
	/// </summary>
	[Serializable]
	public class ShopProductTransactionCreateEntity : BaseEntity<ShopProductTransactionCreateEntity>
	{
		[Serializable]
		public class Request : EntityRequest
		{
			public string shop_id;
			public long product_id;
			public Body transaction;

			public struct Body
			{
				public int quantity;
			}

			public Request(string shopId, long productId, int quantity)
			{
				shop_id = shopId;
				product_id = productId;
				transaction.quantity = quantity;
			}

			public override string ApiFullURL()
			{
				return string.Format(configs[typeof(ShopProductTransactionCreateEntity)].apiPath, shop_id, product_id);
			}
		}

		public struct Result
		{
			public long id;
			public long shop_product_id;
		}

		public Result transaction;
	}
}
