/*
 * Completes a stamina item transaction: the request fills the API path with an item id and a
 * transaction id, and the response reports current stamina, max stamina and full_recover_at.
 */
using UnityEngine;

namespace Y3.Entities
{
	[System.Serializable]
	public class StaminaTransactionUpdateEntity : BaseEntity<StaminaTransactionUpdateEntity>
	{
		[System.Serializable]
		public class Request : EntityRequest 
		{
			public long transaction_id;
			public long item_id;
			/// <summary>
			/// The first argument is the item id and the second is the transaction id; {0} and {1}
			/// in the path receive them in that order.
			/// </summary>
			public Request(long id, long transaction_id)
			{
				this.item_id = id;
				this.transaction_id = transaction_id;
			}


			public override string ApiFullURL() {
				return string.Format(configs[typeof (StaminaTransactionUpdateEntity)].apiPath, item_id, transaction_id);
			}
		}

		public struct Result 
		{
			public int current;
			public int max;
			public int full_recover_at;
		}

		public Result stamina;
	}
}
