/*
 * Ends camera shaking through ShakeCameraEnd, using a time from argument 0 that defaults to 0 and
 * a DoWaitProcess callback built from the wait flag in argument 1, which defaults to true.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// 画面揺れ終了コマンド
	/// </summary>
	public class ShakeCameraOffCommand : ScenarioBaseCommand {
		public ShakeCameraOffCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//ShakeCameraOffCommand

		public override void Execute (Process process, ArgsStack args)
		{
			float time = args.Float (0, 0.0f);
			bool wait = args.Bool (1, true);
			System.Action func = this.DoWaitProcess (wait, process);
			_intep.currentPane.EffectCtr.ShakeCameraEnd (time, func);
		}//Execute
	}//ShakeCameraOffCommand
}//namespace biscuit.Scenario.Command
