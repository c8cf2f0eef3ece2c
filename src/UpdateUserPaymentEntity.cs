using System;
using Y3.Entities;

/// <summary>
/// Sends a store purchase receipt to the server (POST /purchase/receipts), which credits the
/// points and answers the player's paid and free balance.
/// </summary>
[Serializable]
public class UpdateUserPaymentEntity : BaseEntity<UpdateUserPaymentEntity>
{
	[Serializable]
	public class Request : EntityRequest
	{
		public PaymentManager.Receipt receipt;

		public Request(PaymentManager.Receipt receipt)
		{
			this.receipt = receipt;
		}
	}

	/// <summary>
	/// Success is a newly credited receipt; AlreadyRegiste a receipt the server had credited
	/// before; Other a receipt it only updated.
	/// </summary>
	public enum RceiptUpdateState
	{
		Success,
		AlreadyRegiste,
		Other,
	}

	public RceiptUpdateState state;
	public int paid_coin;
	public int free_coin;
}
