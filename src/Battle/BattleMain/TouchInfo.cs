using UnityEngine;

namespace Battle.BattleMain
{
	/// <summary>
	/// One touch, from the frame it went down to the frame it was released. Positions are in
	/// screen pixels.
	/// </summary>
	public class TouchInfo
	{
		public TouchInfo(Vector3 position, float time)
		{
			this.startPosition = position;
			this.position = position;
			this.startTime = time;
		}

		// 押した位置
		public Vector3 startPosition;
		// 現在の位置
		public Vector3 position;
		// 押した時刻 (Time.realtimeSinceStartup)
		public float startTime;

		/// <summary>
		/// The touch point in world space, as the main camera sees it.
		/// </summary>
		public Vector2 WorldPosition
		{
			get { return Camera.main.ScreenToWorldPoint(position); }
		}
	}
}
