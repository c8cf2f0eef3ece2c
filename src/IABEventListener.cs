using System;

/// <summary>
/// The store's billing events, as PaymentManager takes them.
/// </summary>
public interface IABEventListener
{
	/// <summary>The products the store still holds unconsumed, after a queryInventory.</summary>
	event Action<string[]> OnCompletedQueryInventory;
	/// <summary>A paid purchase (new, or one left unconsumed) whose receipt goes to the server.</summary>
	event Action<PaymentManager.Receipt> OnRequestPurchase;
	event Action<string> OnFailedPurchase;
	event Action OnCancelledPurchase;

	/// <summary>Buys the store's test product through the usual flow.</summary>
	void TestPayment();
}
