/*
 * Scales a named pane over a time by calling OnPaneScaleHandle.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// ペイン拡大率変更コマンド
	/// </summary>
	public class PaneScaleCommand : ScenarioBaseCommand {
		public PaneScaleCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//PaneScaleCommand

		public override void Execute (Process process, ArgsStack args)
		{
			this.ExecuteFunc (process, args, false);
		}//Execute

		private void ExecuteFunc(Process process, ArgsStack args, bool skip)
		{
			string entity_name = args.String (0, string.Empty);
			// Only an existing pane name is passed on; scale defaults to 1.0 and time to 0, so a
			// call with only a name requests scale 1.0 with a time of zero.
			if (_intep.interpreter.pane.ContainsKey(entity_name)) {
				float scale = args.Float (1, 1.0f);
				float time = args.Float (2, 0.0f);
				_intep.OnPaneScaleHandle (entity_name, scale, time);
			}//if
		}//ExecuteFunc
	}//PaneScaleCommand
}//namespace biscuit.Scenario.Command
