/*
 * Starts a transition animation prefab in the current pane through OnTransAnimationHandle, passing
 * the mapped resource name, the instance name, an integer type from argument 1 that defaults to 0,
 * and a DoWaitProcess callback built from argument 2, which defaults to true.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// 特殊効果プレハブ表示コマンド
	/// </summary>
	public class ShowTransAnimationCommand : ScenarioBaseCommand {
		public ShowTransAnimationCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//ShowTransAnimationCommand

		public override void Execute (Process process, ArgsStack args)
		{
			EntityParam entity = new EntityParam (args);
			string resource_name = this.GetResourceName (entity.resourceName);
			int type = args.Int (1, 0);
			bool wait = args.Bool (2, true);
			System.Action func = this.DoWaitProcess (wait, process);
			this._intep.currentPane.OnTransAnimationHandle (resource_name, entity.instanceName, type, func);
		}//Execute
	}//ShowTransAnimationCommand
}//namespace biscuit.Scenario.Command
