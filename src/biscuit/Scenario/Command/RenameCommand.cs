/*
 * Renames an entity in the current pane from the name in argument 0 to the name in argument 1
 * through RenameEntity.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// 名前変更コマンド
	/// </summary>
	public class RenameCommand : ScenarioBaseCommand {
		public RenameCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//RenameCommand

		public override void Execute (Process process, ArgsStack args)
		{
			string name = args.String (0, string.Empty);
			string new_name = args.String (1, string.Empty);
			Entity.BaseEntity entity = _intep.currentPane.FindEntity (name);
			// Nothing happens unless an entity with the old name is found.
			if (entity != null) {
				_intep.currentPane.RenameEntity (name, new_name);
			}
		}//Execute
	}//RenameCommand
}//namespace biscuit.Scenario.Command
