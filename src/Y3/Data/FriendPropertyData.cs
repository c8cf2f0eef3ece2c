/*
 * Groups a user's id, level, friend points, fellow flag, nickname, timestamps, leader card,
 * profile and leader pair ids. Clone is shallow, so the leader_card, profile and leader_pairs
 * objects are shared with the original.
 */
namespace Y3.Data
{
	using Y3.Utils;
    using Y3.Preferences;

	public class FriendPropertyData//友達申請に使う
	{
		public int 					id;
		public int 					level;
		public int 					friend_point;
		public bool 				fellow;
		public string				nickname;
		public int					accessed_at;
		public CardDataWithSupport 	leader_card;
		public string				user_id;
		public int					last_login;
		public ProfileData			profile;
		public FriendPair			leader_pairs;
		
		public class FriendPair
		{
			public int id;
			public int primary;
			public int secondary;
		}

		public FriendPropertyData Clone()
		{
			return MemberwiseClone() as FriendPropertyData;
		}
		
		public override string ToString ()
		{
			return ConvertUtil.DumpObject(this);
		}
		
	}
}
