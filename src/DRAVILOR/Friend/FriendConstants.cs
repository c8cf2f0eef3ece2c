namespace DRAVILOR.Friend
{
	public static class FriendConstants
	{
		/// <summary>
		/// The friend scene's lists: friends, requests received, and sending a request.
		/// </summary>
		public enum Menu
		{
			FriendList,
			FellowRequestList,
			SendFellowRequest,
		}

		/// <summary>
		/// Kind of confirmation dialog: agreeing to a request or sending one, or rejecting or
		/// removing.
		/// </summary>
		public enum Confirm
		{
			Approve,
			Reject,
		}
	}
}
