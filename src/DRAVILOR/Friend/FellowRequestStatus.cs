namespace DRAVILOR.Friend
{
	/// <summary>
	/// State of a friend request as the server numbers it; a request not yet answered is
	/// REQUESTED.
	/// </summary>
	public enum FellowRequestStatus
	{
		REQUESTED = 0,
		ACCEPTED = 1,
		REJECTED = 2,
	}
}
