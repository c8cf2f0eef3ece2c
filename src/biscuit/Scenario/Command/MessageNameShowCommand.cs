/*
 * Shows or hides the name window of a pane, using argument 0 as the flag, which defaults to true,
 * and argument 1 as the pane key, which defaults to the default pane.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// 名前ウィンドウ表示設定コマンド
	/// </summary>
	public class MessageNameShowCommand : ScenarioBaseCommand {
		public MessageNameShowCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//MessageNameShowCommand

		public override void Execute (Process process, ArgsStack args)
		{
			bool show = args.Bool (0, true);
			string pane_key = args.String (1, "__DEFAULT_PANE__");
			// An unknown or null pane is ignored.
			if (_intep.interpreter.pane.ContainsKey(pane_key)) {
				biscuit.Scenario.Common.ScenarioPane pane = _intep.interpreter.pane[pane_key];
				if (pane != null) {
					pane.OnShowMessageName (show);
				}//if
			}//if
		}//Execute
	}//MessageNameShowCommand
}//namespace biscuit.Scenario.Command
