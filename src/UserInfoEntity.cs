/*
 * Holds a user record, and builds its request URL by putting the user id into the API path
 * configured for this entity type.
 */
using System;
using Y3.Entities;
using Y3.Data;


public class UserInfoEntity : Y3.Entities.BaseEntity<UserInfoEntity>
{
	public UserInfoData user;

	[Serializable]
	public class Request : EntityRequest
	{
		public string user_id;

		public Request (string userId)
		{
			this.user_id = userId;
		}

		public override string ApiFullURL ()
		{
			return string.Format (configs [typeof(UserInfoEntity)].apiPath, user_id);
		}
	}

}
