/*
 * Exposes the scene's touch input through a static Instance, set by Initialize and cleared on
 * destroy, and forwards gesture registrations to touchProsess.
 */
using UnityEngine;

namespace Battle.BattleMain
{
	public class InputManager : MonoBehaviour
	{
		public static InputManager Instance
		{
			get;
			private set;
		}
		public TouchProcess touchProsess;

		public void Initialize()
		{
			Instance = this;
		}

		public void RegisterGesture(TouchListener gesture)
		{
			touchProsess.RegisterGesture(gesture);
		}

		void	OnDestroy()
		{
			Instance = null;
		}
	}
}
