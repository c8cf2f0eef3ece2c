using System;
using System.Linq;
using Y3.Entities;

/// <summary>
/// The billing point packs sold through the platform store (GET /platform_products), and whether
/// the player has registered a birthdate, which the store asks for before the first purchase.
/// </summary>
[Serializable]
public class BillingItemListEntity : BaseEntity<BillingItemListEntity>
{
	/// <summary>
	/// A pack: the store's product id, its price in yen and the billing points it gives.
	/// </summary>
	public class IABItem
	{
		public string product_id;
		public int price;
		public int point;
	}

	public IABItem[] products;
	public bool birthdate_registration;

	public string[] GetProductList()
	{
		return products.Select(p => p.product_id).ToArray();
	}
}
