/*
 * Singleton that holds the active CreatorBase and forwards AddMovieComponent to it. It starts with
 * the default Creator, and ChangeCreator swaps it for components added later.
 */
using UnityEngine;

using biscuit.Utils;

namespace biscuit.Movie
{
	public class Factory : Singleton<Factory>
	{
		private CreatorBase creator = new biscuit.Movie.Creator();

		public static void ChangeCreator( CreatorBase cr )
		{
			Instance.creator = cr;
		}

		public static void AddMovieComponent( GameObject target )
		{
			Instance.creator.AddMovieComponent( target );
		}
	}
}
