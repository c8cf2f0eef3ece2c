/*
 * Shakes the message text through the effect controller's ShakeMessage, taking the same arguments
 * and defaults as the camera shake command: x force 0, y force 20, 10 moves and wait true.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// 文字列揺れコマンド
	/// </summary>
	public class ShakeMessageCommand : ScenarioBaseCommand {
		public ShakeMessageCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//ShakeMessageCommand

		public override void Execute (Process process, ArgsStack args)
		{
			float force_x = args.Float (0, 0.0f);
			float force_y = args.Float (1, 20.0f);
			int move_num = args.Int (2, 10);
			bool wait = args.Bool (3, true);
			System.Action func = this.DoWaitProcess (wait, process);
			_intep.currentPane.EffectCtr.ShakeMessage (force_x, force_y, move_num, func);
		}//Execute
	}//ShakeMessageCommand
}//namespace biscuit.Scenario.Command
