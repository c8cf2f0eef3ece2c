using System;
using Y3.Entities;

/// <summary>
/// Registers the player's birth year and month ("YYYYMM"), which the store needs before the first
/// purchase (POST /my/birthdate_registration).
/// </summary>
[Serializable]
public class BirthdateRegistrationEntity : BaseEntity<BirthdateRegistrationEntity>
{
	[Serializable]
	public class Request : EntityRequest
	{
		public string birthdate;

		public Request(string birthdate)
		{
			this.birthdate = birthdate;
		}
	}
}
