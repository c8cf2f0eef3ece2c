/*
 * Makes the pane named by the EntityParam resource name the current pane by calling the
 * interpreter's OnPaneSelectHandle with it; no other arguments are read.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// ペイン選択コマンド
	/// </summary>
	public class PaneSelectCommand : ScenarioBaseCommand {
		public PaneSelectCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//PaneSelectCommand

		public override void Execute (Process process, ArgsStack args)
		{
			this.ExecuteFunc (process, args, false);
		}//Execute

		private void ExecuteFunc(Process process, ArgsStack args, bool skip)
		{
			EntityParam entity = new EntityParam (args);
			_intep.OnPaneSelectHandle (entity.resourceName);
		}//ExecuteFunc
	}//PaneSelectCommand
}//namespace biscuit.Scenario.Command
