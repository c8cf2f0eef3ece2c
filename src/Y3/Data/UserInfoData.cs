using Y3.Utils;

namespace Y3.Data
{
	/// <summary>
	/// Another player's public profile as the server sends it (user search, friends, fellow
	/// requests). id is the user code, and the friend lists are keyed by it.
	/// </summary>
	public class UserInfoData
	{
		public string id;
		public string nickname;
		public string comment;
		public int level;
		public int accessed_at;
		public int fellowship_count;
		public CardDataWithSupport leader_card;

		/// <summary>
		/// How many friends this player may have at their level.
		/// </summary>
		public int MaxFriend
		{
			get { return LogicUtil.GetFriendCapacity(level); }
		}

		public override string ToString()
		{
			return id;
		}
	}
}
