using System;

namespace Y3.Entities
{
	/// <summary>
	/// Registers this device's push notification token with the server (PUT /my/push_token).
	/// </summary>
	[Serializable]
	public class PushTokenEnity : BaseEntity<PushTokenEnity>
	{
		[Serializable]
		public class Request : EntityRequest
		{
			public string push_token;

			public Request(string token)
			{
				push_token = token;
			}
		}

		/// <summary>
		/// Sends the token the platform gave; without one nothing is sent. The answer is not used.
		/// </summary>
		public static void SendToken()
		{
			if (string.IsNullOrEmpty(PushNotification.Token)) return;
			Put(new Request(PushNotification.Token), _ => { }, null, null);
		}
	}
}
