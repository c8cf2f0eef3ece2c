/*
 * Shows a pane through OnPaneShowHandle, passing the resource name from EntityParam and an effect
 * name, time, layer and alpha from arguments 1 to 4. The defaults are an empty effect, time 0,
 * layer 0 and alpha 1.0.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// ペイン表示コマンド
	/// </summary>
	public class PaneShowCommand : ScenarioBaseCommand {
		public PaneShowCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//PaneShowCommand

		public override void Execute (Process process, ArgsStack args)
		{
			this.ExecuteFunc (process, args, false);
		}//Execute

		private void ExecuteFunc(Process process, ArgsStack args, bool skip)
		{
			EntityParam entity = new EntityParam (args);
			string effect_name = args.String (1, string.Empty);
			float time = args.Float (2, 0.0f);
			int layer = args.Int (3, 0);
			float alpha = args.Float (4, 1.0f);
			_intep.OnPaneShowHandle (entity.resourceName, effect_name, time, layer, alpha);
		}//ExecuteFunc
	}//PaneShowCommand
}//namespace biscuit.Scenario.Command
