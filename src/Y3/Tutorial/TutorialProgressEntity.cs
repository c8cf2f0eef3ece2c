/*
 * Carries the server's tutorial progress number and tutee flag, plus a request whose single field
 * reports a new progress value.
 */
using UnityEngine;
using Y3.Entities;
using Y3.Data;

namespace Y3.Tutorial
{
	public class TutorialProgressEntity : BaseEntity<TutorialProgressEntity>
	{
		public int progress;
		public bool tutee;

		public class Request : EntityRequest
		{
			public int progress;

			public Request (int progress)
			{
				this.progress = progress;
			}

			public override string ToString ()
			{
				return string.Format ("progress:{0}", this.progress);
			}
		}
	}
}
