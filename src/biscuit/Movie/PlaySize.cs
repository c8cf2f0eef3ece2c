namespace biscuit.Movie
{
	/// <summary>How a movie is sized on the screen.</summary>
	public enum PlaySize
	{
		FitMovie,
		ExpandByScreen,
		ShrinkByScreen,
	}
}
