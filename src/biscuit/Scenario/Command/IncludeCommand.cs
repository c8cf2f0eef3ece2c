/*
 * Loads a script text by name through DataLoader.LoadDefineText and appends it to the interpreter
 * with AppendPreserve, stopping the process around the load and playing it again afterwards.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// スクリプト閲読コマンド
	/// </summary>
	public class IncludeCommand : ScenarioBaseCommand {
		public IncludeCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//IncludeCommand

		public override void Execute (Process process, ArgsStack args)
		{
			string script_name = args.String (0, string.Empty);
			if (script_name != null) {
				process.Stop ();
				string script = biscuit.Scenario.Common.DataLoader.LoadDefineText (script_name, false);
				_intep.AppendPreserve (script);
				process.Play ();
			}
		}//Execute
	}//IncludeCommand
}//namespace biscuit.Scenario.Command
