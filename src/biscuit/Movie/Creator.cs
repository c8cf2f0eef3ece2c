/*
 * Default creator, which gives a target GameObject the handheld full-screen Player component.
 */
using UnityEngine;

namespace biscuit.Movie
{
	public class Creator : CreatorBase
	{
		public Creator()
		{
		}

		override public void AddMovieComponent( GameObject target )
		{
			target.AddComponent<Player>();
		}
	}
}
