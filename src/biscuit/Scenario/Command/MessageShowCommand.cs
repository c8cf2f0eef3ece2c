/*
 * Turns the current pane's message window back on, except while the UI controller reports drama
 * mode, when the command does nothing.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// 文章表示コマンド
	/// </summary>
	public class MessageShowCommand : ScenarioBaseCommand {
		public MessageShowCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//MessageShowCommand

		public override void Execute (Process process, ArgsStack args)
		{
			if (_intep.uiCtrl.IsDoramaMode () == false) {
				_intep.currentPane.SetActiveMessageWindow (true);
			}//if
		}//Execute
	}//MessageShowCommand
}//namespace biscuit.Scenario.Command
