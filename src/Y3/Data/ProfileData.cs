/*
 * Holds a user's nickname and profile comment text.
 */
namespace Y3.Data
{
	public class ProfileData
	{
		public string nickname;
		public string comment;
	}
}
