/*
 * Passes a background index from argument 0 to OnChangePane of the pane named in argument 1, which
 * defaults to the default pane key.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// メッセージ背景変更コマンド
	/// </summary>
	public class MessageBGChangeCommand : ScenarioBaseCommand {
		public MessageBGChangeCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//MessageBGChangeCommand

		public override void Execute (Process process, ArgsStack args)
		{
			int bg_index = args.Int (0, 0);
			string pane_key = args.String (1, "__DEFAULT_PANE__");
			// A missing or null pane is skipped silently.
			if (_intep.interpreter.pane.ContainsKey(pane_key)) {
				biscuit.Scenario.Common.ScenarioPane pane = _intep.interpreter.pane[pane_key];
				if (pane != null) {
					pane.OnChangePane (bg_index);
				}
			}//if
		}//Execute
	}//MessageBGChangeCommand
}//namespace biscuit.Scenario.Command
