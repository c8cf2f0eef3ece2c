/*
 * Changes the order of a named pane in the interpreter's pane dictionary through SetupOrder.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// ペインレイヤ変更コマンド
	/// </summary>
	public class PaneLayerCommand : ScenarioBaseCommand {
		public PaneLayerCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//PaneLayerCommand

		public override void Execute (Process process, ArgsStack args)
		{
			this.ExecuteFunc (process, args, false);
		}//Execute

		private void ExecuteFunc(Process process, ArgsStack args, bool skip)
		{
			string name = args.String (0, string.Empty);
			// An unknown pane name is ignored, and the index argument is read only for a known
			// pane, defaulting to 0.
			if (_intep.interpreter.pane.ContainsKey(name)) {
				int index = args.Int (1, 0);
				_intep.interpreter.pane [name].SetupOrder (index);
			}//if
		}//ExecuteFunc
	}//PaneLayerCommand
}//namespace biscuit.Scenario.Command
