/*
 * Moves the camera to look at point x, y with a view size over a time, through the pane's effect
 * controller; size defaults to 1 and the others to 0.
 */
using Elranix;

namespace biscuit.Scenario.Command
{
	public class CameraLookAtCommand : ScenarioBaseCommand
	{
		public CameraLookAtCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}

		//カメラのキャラクターへの寄りシーケンスです。

		public override void Execute (Process process, ArgsStack args)
		{
			float x = args.Float(0, 0f);
			float y = args.Float(1, 0f);
			float size = args.Float(2, 1f);
			float time = args.Float(3, 0f);

			var wait = args.Bool (4, true);
			var waitPrcess = DoWaitProcess (wait, process);

			_intep.currentPane.EffectCtr.LookAtCamera(x, y, size, time, waitPrcess);
			
		}

	}
}
