/*
 * Declares the creator contract and a MonoBehaviour base class for movie players. PlayerBase keeps
 * serialized settings for movie name, auto-play, loop and size, which can be set in the Inspector
 * or through the properties. Each playback and sizing method here only logs a warning, and IsReady
 * returns false, until a subclass overrides it. A creator attaches its concrete player to a
 * GameObject, and Factory routes its calls through whichever creator is current.
 */
using UnityEngine;

namespace biscuit.Movie
{
	public abstract class CreatorBase
	{
		/// <summary>
		/// Implementations attach their own player component to target.
		/// </summary>
		public abstract void AddMovieComponent( GameObject target );
	}

	public abstract class PlayerBase : MonoBehaviour
	{
		[SerializeField]
		private string movieName;
		[SerializeField]
		private bool autoPlay;
		[SerializeField]
		private bool loop;
		[SerializeField]
		private PlaySize playSize;

		public string MovieName
		{
			set { movieName = value; }
			get { return movieName; }
		}

		public bool AutoPlay
		{
			set { autoPlay = value; }
			get { return autoPlay; }
		}
		
		public bool Loop
		{
			set { loop = value; }
			get { return loop; }
		}
		
		public PlaySize Size
		{
			set { playSize = value; }
			get { return playSize; }
		}
		

		/// <summary>
		/// The base answer is false, so a subclass that does not override this always looks unready
		/// to callers.
		/// </summary>
		public virtual bool IsReady()
		{
			Debug.LogWarning("Not implemented function. [MoviePlayerBase.IsReady]");
			return false;
		}

		public virtual void Play()
		{
			Debug.LogWarning("Not implemented function. [MoviePlayerBase.Play]");
		}

		public virtual void Stop()
		{
			Debug.LogWarning("Not implemented function. [MoviePlayerBase.Stop]");
		}

		public virtual void Pause()
		{
			Debug.LogWarning("Not implemented function. [MoviePlayerBase.Pause]");
		}

		public virtual void Resume()
		{
			Debug.LogWarning("Not implemented function. [MoviePlayerBase.Resume]");
		}

		public virtual void FitMovieSize()
		{
			Debug.LogWarning("Not implemented function. [MoviePlayerBase.FitMovieSize]");
		}

		public virtual void ExpandByScreen()
		{
			Debug.LogWarning("Not implemented function. [MoviePlayerBase.ExpandByScreen]");
		}

		public virtual void ShrinkByScreen()
		{
			Debug.LogWarning("Not implemented function. [MoviePlayerBase.ShrinkByScreen]");
		}
	}
}
