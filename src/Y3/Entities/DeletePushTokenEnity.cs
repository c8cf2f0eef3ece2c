using System;

namespace Y3.Entities
{
	/// <summary>
	/// Removes this device's push token from the server (DELETE /my/push_token), so it gets no
	/// notifications.
	/// </summary>
	[Serializable]
	public class DeletePushTokenEnity : BaseEntity<DeletePushTokenEnity>
	{
		[Serializable]
		public class Request : EntityRequest
		{
		}
	}
}
