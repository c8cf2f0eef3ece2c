/*
 * Removes a named transition animation entity from the current pane, deleting it at once or after
 * fading it from its current alpha to zero.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// 特殊効果アニメーションプレハブ消去コマンド
	/// </summary>
	public class HideTransPrefabCommand : ScenarioBaseCommand {
		public HideTransPrefabCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//HideTransPrefabCommand

		public override void Execute (Process process, ArgsStack args)
		{
			this.ExecuteFunc (process, args, false);
		}//Execute

		private void ExecuteFunc(Process process, ArgsStack args, bool skip)
		{
			EntityParam entity = new EntityParam (args);
			float time = args.Float (1, 0.0f);
			bool wait = args.Bool (2, true);
			Entity.TransAnimationEntity prefab = (Entity.TransAnimationEntity)_intep.currentPane.FindEntity (entity.instanceName);
			if (prefab == null) {
				return;
			}
			// A time of zero or less, which is the default, deletes the entity at once, and the
			// process keeps running.
			if (time <= 0.0f) {
				_intep.currentPane.DeleteEntity (prefab);
				return;
			}
			// When wait is true, the process stays stopped until the DoFade callback deletes the
			// entity and calls Play.
			if (wait) {
				process.Stop ();
			}
			prefab.DoFade (prefab.GetColor ().a, 0, time, () => {
				_intep.currentPane.DeleteEntity(prefab);
				if (wait){
					process.Play ();
				}
			});//DoFade
		}//ExecuteFunc
	}//HideTransPrefabCommand
}//namespace biscuit.Scenario.Command
