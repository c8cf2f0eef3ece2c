/*
 * Animates the camera scale to argument 0, default 1, over the time in argument 1, default 0, with
 * the wait flag as argument 2.
 */
using Elranix;

namespace biscuit.Scenario.Command
{
	public class CameraScaleCommand : ScenarioBaseCommand
	{
		public CameraScaleCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}

		//カメラをアニメーションさせる

		public override void Execute (Process process, ArgsStack args)
		{
			float scale = args.Float(0, 1f);
			float time = args.Float(1, 0f);

			var wait = args.Bool (2, true);
			var waitPrcess = DoWaitProcess (wait, process);

			_intep.currentPane.EffectCtr.ScaleCamera(scale, time, waitPrcess);
		}
	}
}
