/*
 * Deletes a pane named by the EntityParam resource name and removes it from the interpreter's pane
 * dictionary.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// ペイン削除コマンド
	/// </summary>
	public class PaneDelCommand : ScenarioBaseCommand {
		public PaneDelCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//PaneDelCommand

		public override void Execute (Process process, ArgsStack args)
		{
			this.ExecuteFunc (process, args, false);
		}//Execute

		private void ExecuteFunc(Process process, ArgsStack args, bool skip)
		{
			EntityParam entity = new EntityParam (args);
			// An unknown name does nothing.
			if (_intep.interpreter.pane.ContainsKey(entity.resourceName)) {
				biscuit.Scenario.Common.ScenarioPane pane = _intep.interpreter.pane [entity.resourceName];
				pane.Delete ();
				_intep.interpreter.pane.Remove (entity.resourceName);
				// If the deleted pane was the current pane, the default pane is selected so that
				// the current pane no longer points at the deleted one.
				if (pane.Current) {
					_intep.OnPaneSelectHandle ("__DEFAULT_PANE__");
				}//if
			}//if
		}//ExecuteFunc
	}//PaneDelCommand
}//namespace biscuit.Scenario.Command
