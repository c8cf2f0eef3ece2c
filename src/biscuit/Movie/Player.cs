/*
 * Player that overrides only Play, handing MovieName to Unity's handheld full-screen playback on a
 * black background.
 */
using UnityEngine;

namespace biscuit.Movie
{
	public class Player : PlayerBase
	{
		public Player()
		{
		}

		override public void Play()
		{
			Handheld.PlayFullScreenMovie( MovieName, Color.black, FullScreenMovieControlMode.CancelOnInput );
		}
	}
}
