/*
 * Removes a named animation prefab entity from the current pane, either at once or after fading
 * its alpha down to zero.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// アニメーションプレハブ消去コマンド
	/// </summary>
	public class HideAnimationPrefabcommand : ScenarioBaseCommand {
		public HideAnimationPrefabcommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//HideAnimationPrefabcommand

		public override void Execute (Process process, ArgsStack args)
		{
			this.ExecuteFunc (process, args, false);
		}//Execute

		private void ExecuteFunc(Process process, ArgsStack args, bool skip)
		{
			EntityParam entity = new EntityParam (args);
			float time = args.Float (1, 0.0f);
			bool wait = args.Bool (2, true);
			Entity.AnimationPrefabEntity prefab = (Entity.AnimationPrefabEntity)_intep.currentPane.FindEntity (entity.instanceName);
			if (prefab == null) {
				return;
			}
			// A time of zero or less, which is the default, skips the fade and deletes the entity
			// at once without stopping the process.
			if (time <= 0.0f) {
				_intep.currentPane.DeleteEntity (prefab);
				return;
			}
			// With wait set, which is the default, the process is stopped here and played again
			// only in the fade callback, after the entity has been deleted.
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
	}//HideAnimationPrefabcommand
}//namespace biscuit.Scenario.Command
