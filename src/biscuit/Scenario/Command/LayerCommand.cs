/*
 * Sets the draw order of a named entity in the current pane, using argument 0 as the entity name
 * and argument 1 as the order.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// レイヤ変更設定コマンド
	/// </summary>
	public class LayerCommand : ScenarioBaseCommand {
		public LayerCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//LayerCommand

		public override void Execute (Process process, ArgsStack args)
		{
			this.ExecuteFunc (process, args, false);
		}//Execute

		private void ExecuteFunc(Process process, ArgsStack args, bool skip)
		{
			string name = args.String (0, string.Empty);
			int order = args.Int (1, 0);
			Entity.BaseEntity entity = _intep.currentPane.FindEntity (name);
			// An unknown name is ignored, and the order defaults to 0.
			if (entity != null) {
				entity.SetOrder (order);
			}
		}//ExecuteFunc
	}//LayerCommand
}//namespace biscuit.Scenario.Command
