/*
 * Hides a pane through OnPaneHideHandle, passing the pane name, an effect name, a time, a layer
 * and an alpha. Unlike the show command, the name is read directly and defaults to the default
 * pane key, and alpha defaults to 1.0.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// ペイン非表示コマンド
	/// </summary>
	public class PaneHideCommand : ScenarioBaseCommand {
		public PaneHideCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//PaneHideCommand

		public override void Execute (Process process, ArgsStack args)
		{
			this.ExecuteFunc (process, args, false);
		}//Execute

		private void ExecuteFunc(Process process, ArgsStack args, bool skip)
		{
			string entity_name = args.String (0, "__DEFAULT_PANE__");
			string effect_name = args.String (1, string.Empty);
			float time = args.Float (2, 0.0f);
			int layer = args.Int (3, 0);
			float alpha = args.Float (4, 1.0f);
			_intep.OnPaneHideHandle (entity_name, effect_name, time, layer, alpha);
		}//ExecuteFunc
	}//PaneHideCommand
}//namespace biscuit.Scenario.Command
