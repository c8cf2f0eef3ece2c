using System;

namespace Y3.Entities
{
	/// <summary>
	/// Second step of a shop purchase: completes the transaction; the answer names the shop.
	/// </summary>
	[Serializable]
	public class ShopProductTransactionUpdateEntity : BaseEntity<ShopProductTransactionUpdateEntity>
	{
		[Serializable]
		public class Request : EntityRequest
		{
			public string shop_id;
			public long product_id;
			public long transaction_id;

			public Request(string shopId, long productId, long transactionId)
			{
				shop_id = shopId;
				product_id = productId;
				transaction_id = transactionId;
			}

			public override string ApiFullURL()
			{
				return string.Format(configs[typeof(ShopProductTransactionUpdateEntity)].apiPath, shop_id, product_id, transaction_id);
			}
		}

		public string shop_id;
	}
}
