/*
 * Starts camera shaking through ShakeCameraStart, using a time and a level from arguments 0 and 1,
 * which default to 0 and 20, and a DoWaitProcess callback from the wait flag in argument 2.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// 画面揺れ開始コマンド
	/// </summary>
	public class ShakeCameraOnCommand : ScenarioBaseCommand {
		public ShakeCameraOnCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//ShakeCameraOnCommand

		public override void Execute (Process process, ArgsStack args)
		{
			float time = args.Float (0, 0.0f);
			float level = args.Float (1, 20.0f);
			bool wait = args.Bool (2, true);
			System.Action func = this.DoWaitProcess (wait, process);
			_intep.currentPane.EffectCtr.ShakeCameraStart (time, level, func);
		}//Execute
	}//ShakeCameraOnCommand
}//namespace biscuit.Scenario.Command
