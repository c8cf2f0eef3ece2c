namespace Y3.StoryAlbum
{
	/// <summary>
	/// One adventure book the player owns (GET /my/adventure_books): its master row and whether its
	/// scenario has been watched.
	/// </summary>
	public class BookData
	{
		public long id;
		public long master_id;
		public bool watched;
	}
}
