/*
 * Shakes the camera through the current pane's effect controller, using an x force, a y force and
 * a move count.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// 画面揺れコマンド
	/// </summary>
	public class ShakeCameraCommand : ScenarioBaseCommand {
		public ShakeCameraCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//ShakeCameraCommand

		public override void Execute (Process process, ArgsStack args)
		{
			float force_x = args.Float (0, 0.0f);
			float force_y = args.Float (1, 20.0f);
			// The defaults are force 0 on x, 20 on y and 10 moves, so a bare call gives force only
			// on y; wait defaults to true.
			int move_num = args.Int (2, 10);
			bool wait = args.Bool (3, true);
			System.Action func = this.DoWaitProcess (wait, process);
			_intep.currentPane.EffectCtr.ShakeCamera (force_x, force_y, move_num, func);
		}//Execute
	}//ShakeCameraCommand
}//namespace biscuit.Scenario.Command
