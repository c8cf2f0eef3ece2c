namespace Y3.ClubActivity
{
	public static class ClubActivityConstants
	{
		/// <summary>
		/// State of a request slot: free, requested and waiting, being worked on, or finished.
		/// </summary>
		public enum ChallengeState
		{
			Idle,
			Wait,
			Run,
			End,
		}

		/// <summary>
		/// The page the club activity scene opens on, passed to it as its number.
		/// </summary>
		public enum Activity
		{
			Send,
			Receive,
		}
	}
}
