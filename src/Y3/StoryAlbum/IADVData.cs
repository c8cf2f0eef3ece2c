using Y3.Data;

namespace Y3.StoryAlbum
{
	/// <summary>
	/// An entry of the album's scenario lists: the owned book's id, its labels and master row, and
	/// whether it has been watched.
	/// </summary>
	public interface IADVData
	{
		long id { get; }
		string label { get; }
		string title { get; }
		bool watched { get; }
		MasterAdventureData masterData { get; }
	}
}
