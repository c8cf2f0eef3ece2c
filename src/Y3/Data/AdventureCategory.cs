namespace Y3.Data
{
	/// <summary>
	/// Top-level group of the story album (adventure_books.category_id).
	/// </summary>
	public enum AdventureCategory
	{
		Day = 1,
		Story = 2,
		Chara = 3,
		Event = 4,
	}
}
