/*
 * Hides the message window of the current pane by calling SetActiveMessageWindow with false; no
 * arguments are read.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// 文章表示を無効化するコマンド
	/// </summary>
	public class MessageHideCommand : ScenarioBaseCommand {
		public MessageHideCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//MessageHideCommand

		public override void Execute (Process process, ArgsStack args)
		{
			_intep.currentPane.SetActiveMessageWindow (false);
		}//Execute
	}//MessageHideCommand
}//namespace biscuit.Scenario.Command
