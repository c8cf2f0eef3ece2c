/*
 * Resets the camera through the effect controller over the time in argument 0, where the default
 * of 0 resets it at once; the wait flag is argument 1.
 */
using Elranix;

namespace biscuit.Scenario.Command
{
	public class CameraResetCommand : ScenarioBaseCommand
	{
		public CameraResetCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}
		

		//カメラをリセットします。

		public override void Execute (Process process, ArgsStack args)
		{
			float time = args.Float(0, 0);

			var wait = args.Bool (1, true);
			var waitPrcess = DoWaitProcess (wait, process);

			_intep.currentPane.EffectCtr.ResetCamera(time, waitPrcess);
		}
	}
}
