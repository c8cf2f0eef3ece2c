using System;
using System.Collections.Generic;
using System.Linq;
using biscuit.Utils;
using Prime31;

/// <summary>
/// Google Play billing (Prime31's GoogleIABManager) as IABEventListener events.
/// </summary>
public class AndroidIABEventListener : Singleton<AndroidIABEventListener>, IABEventListener
{
	/// <summary>Google Play's response code when the user backs out of a purchase.</summary>
	const int UserCancelled = 1;
	/// <summary>Google Play's reserved product that every test purchase may use.</summary>
	const string TestProduct = "android.test.purchased";

	public event Action<string[]> OnCompletedQueryInventory = delegate { };
	public event Action<PaymentManager.Receipt> OnRequestPurchase = delegate { };
	public event Action<string> OnFailedPurchase = delegate { };
	public event Action OnCancelledPurchase = delegate { };

	public AndroidIABEventListener()
	{
		GoogleIABManager.purchaseSucceededEvent += p => OnRequestPurchase(ToReceipt(p));
		GoogleIABManager.purchaseFailedEvent += (error, response) =>
		{
			if (response == UserCancelled) OnCancelledPurchase();
			else OnFailedPurchase(error);
		};
		// Purchases the store still holds were paid but never reached the server: their receipts
		// are sent again.
		GoogleIABManager.queryInventorySucceededEvent += (purchases, skus) =>
		{
			OnCompletedQueryInventory(purchases.Select(p => p.productId).ToArray());
			foreach (var p in purchases) OnRequestPurchase(ToReceipt(p));
		};
	}

	static PaymentManager.Receipt ToReceipt(GooglePurchase p)
	{
		return new PaymentManager.Receipt
		{
			order_id = p.orderId,
			product_id = p.productId,
			payment_date = p.purchaseTime.ToString(),
			receipt = p.originalJson,
			receipt_state = p.purchaseState.ToString(),
		};
	}

	public void TestPayment()
	{
		GoogleIAB.purchaseProduct(TestProduct);
	}
}
