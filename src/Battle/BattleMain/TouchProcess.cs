using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Battle.BattleMain
{
	/// <summary>
	/// Reads the pointer each frame and hands each touch to one registered listener: the first, in
	/// Order, whose IsTouchProcess accepts it on the frame it goes down. That listener gets the
	/// drags and the release of the touch; the others get nothing.
	/// </summary>
	public class TouchProcess : MonoBehaviour
	{
		// A release counts as a flick when the touch travelled at least this far (pixels) within
		// FLICK_TIME seconds of going down.
		const float FLICK_DISTANCE = 100f;
		const float FLICK_TIME = 0.3f;

		private List<TouchListener> listeners = new List<TouchListener>();
		private TouchListener current;
		private TouchInfo info;

		public void RegisterGesture(TouchListener gesture)
		{
			listeners.Add(gesture);
			// OrderBy keeps the order of registration between listeners of equal Order.
			listeners = listeners.OrderBy(e => e.Order).ToList();
		}

		void Update()
		{
			// The mouse calls also report the first touch on a device.
			if (Input.GetMouseButtonDown(0))
			{
				info = new TouchInfo(Input.mousePosition, Time.realtimeSinceStartup);
				current = listeners.FirstOrDefault(e => e.IsTouchProcess(info));
				if (current != null)
				{
					current.OnTouchDown(info);
				}
			}
			else if (current != null && Input.GetMouseButton(0) && Input.mousePosition != info.position)
			{
				info.position = Input.mousePosition;
				current.OnDrag(info);
			}

			// A touch that goes down and up within one frame is still delivered as both.
			if (current != null && Input.GetMouseButtonUp(0))
			{
				var listener = current;
				current = null;
				info.position = Input.mousePosition;
				Vector3 diff = info.position - info.startPosition;
				if (diff.magnitude >= FLICK_DISTANCE && Time.realtimeSinceStartup - info.startTime <= FLICK_TIME)
				{
					listener.OnFlick(info, diff);
				}
				else
				{
					listener.OnTouchUpWithoutFlick(info);
				}
				listener.OnTouchUp(info);
			}
		}
	}
}
