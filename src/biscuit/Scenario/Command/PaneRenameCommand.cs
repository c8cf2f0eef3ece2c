/*
 * Renames a pane and changes the key in the interpreter's pane dictionary to match.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// ペイン名変更コマンド
	/// </summary>
	public class PaneRenameCommand : ScenarioBaseCommand {
		public PaneRenameCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//PaneRenameCommand

		public override void Execute (Process process, ArgsStack args)
		{
			this.ExecuteFunc (process, args, false);
		}//Execute

		private void ExecuteFunc(Process process, ArgsStack args, bool skip)
		{
			string prev_name = args.String (0, string.Empty);
			string after_name = args.String (1, prev_name);
			// The rename runs only when the names differ, the old name exists and the new name is
			// free, so an existing pane is never replaced; a missing new name defaults to the old
			// one and so does nothing.
			if (prev_name != after_name 
				&& _intep.interpreter.pane.ContainsKey(prev_name) == true 
				&& _intep.interpreter.pane.ContainsKey(after_name) == false) {
				biscuit.Scenario.Common.ScenarioPane pane = _intep.interpreter.pane [prev_name];
				pane.SetName (after_name);
				// The entry is removed and then added again under the new key.
				_intep.interpreter.pane.Remove (prev_name);
				_intep.interpreter.pane.Add (after_name, pane);
			}//if
		}//ExecuteFunc
	}//PaneRenameCommand
}//namespace biscuit.Scenario.Command
