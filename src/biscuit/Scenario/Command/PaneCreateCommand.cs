/*
 * Creates a pane by calling the interpreter's OnPaneCreateHandle with the resource name parsed by
 * EntityParam and a layer from argument 1, which defaults to 0.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// ペイン作成コマンド
	/// </summary>
	public class PaneCreateCommand : ScenarioBaseCommand {
		public PaneCreateCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//PaneCreateCommand

		public override void Execute (Process process, ArgsStack args)
		{
			this.ExecuteFunc (process, args, false);
		}//Execute

		private void ExecuteFunc(Process process, ArgsStack args, bool skip)
		{
			EntityParam entity = new EntityParam (args);
			int layer = args.Int (1, 0);
			_intep.OnPaneCreateHandle (entity.resourceName, layer);
		}//ExecuteFunc
	}//PaneCreateCommand
}//namespace biscuit.Scenario.Command
