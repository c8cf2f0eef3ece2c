/*
 * Animates the camera to x, y over the given time through the effect controller; all three default
 * to 0, and the wait flag is argument 3.
 */
using Elranix;

namespace biscuit.Scenario.Command
{
	public class CameraMoveCommand : ScenarioBaseCommand
	{
		public CameraMoveCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}


		//カメラをアニメーションさせる
		//入力：x座標、y座標、移動までの時間

		public override void Execute (Process process, ArgsStack args)
		{
			float x = args.Float(0, 0f);
			float y = args.Float(1, 0f);
			float time = args.Float (2, 0f);

			var wait = args.Bool (3, true);
			var waitPrcess = DoWaitProcess (wait, process);

			_intep.currentPane.EffectCtr.MoveCamera(x, y, time, waitPrcess);
		}

	}
}
