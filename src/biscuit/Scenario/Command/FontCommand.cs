/*
 * Reads a font name from argument 0, which defaults to an empty string, and passes it to the
 * current pane's ChangeFont.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// フォント変更コマンド
	/// </summary>
	public class FontCommand : ScenarioBaseCommand {
		public FontCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//FontCommand

		public override void Execute (Process process, ArgsStack args)
		{
			string font_name = args.String (0, string.Empty);
			_intep.currentPane.ChangeFont (font_name);
		}//Execute
	}//FontCommand
}//namespace biscuit.Scenario.Command
