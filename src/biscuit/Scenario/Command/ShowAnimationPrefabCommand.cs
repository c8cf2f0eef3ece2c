/*
 * Places an animation prefab in the current pane. The EntityParam resource name is mapped through
 * GetResourceName and passed to OnAnimationPrefabHandle with the instance name, the position, a
 * time and a DoWaitProcess callback.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// アニメーションプレハブ表示コマンド
	/// </summary>
	public class ShowAnimationPrefabCommand : ScenarioBaseCommand {
		public ShowAnimationPrefabCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//ShowAnimationPrefabCommand

		public override void Execute (Process process, ArgsStack args)
		{
			EntityParam entity = new EntityParam (args);
			string resource_name = this.GetResourceName (entity.resourceName);
			float pos_x = args.Float (1, 0.0f);
			float pos_y = args.Float (2, 0.0f);
			// Time defaults to 1.0 and wait defaults to true.
			float time = args.Float (3,1.0f);
			bool wait = args.Bool (4, true);
			System.Action func = this.DoWaitProcess (wait, process);
			this._intep.currentPane.OnAnimationPrefabHandle (resource_name, entity.instanceName, pos_x, pos_y, time, func);
		}//Execute
	}//ShowAnimationPrefabCommand
}//namespace biscuit.Scenario.Command
