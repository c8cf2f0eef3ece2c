/*
 * Starts a stamina item transaction: the request puts item_id into the API path, and the response
 * returns the new transaction id.
 */
using UnityEngine;

namespace Y3.Entities
{
	[System.Serializable]
	public class StaminaTransactionCreateEntity : BaseEntity<StaminaTransactionCreateEntity>
	{
		[System.Serializable]
		public class Request : EntityRequest 
		{
			public long item_id;

			public Request(long itemId)
			{
				this.item_id = itemId;
			}

			public override string ApiFullURL() {
				// The {0} placeholder in the configured path receives item_id.
				return string.Format(configs[typeof (StaminaTransactionCreateEntity)].apiPath, item_id);
			}
		}

		public struct Result 
		{
			public long id;
		}

		public Result transaction;
	}
}
