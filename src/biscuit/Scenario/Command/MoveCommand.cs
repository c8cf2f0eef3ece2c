/*
 * Moves a named entity of the current pane to an x, y position over a time, using an easing name
 * that defaults to linear and passing the entity's current scale back unchanged.
 */
using Elranix;
using UnityEngine;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// 移動設定コマンド
	/// </summary>
	public class MoveCommand : ScenarioBaseCommand {
		public MoveCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//MoveCommand

		public override void Execute (Process process, ArgsStack args)
		{
			this.ExecuteFunc (process, args, false);
		}//Execute

		private void ExecuteFunc(Process process, ArgsStack args, bool skip)
		{
			string name = args.String (0, string.Empty);
			float pos_x = args.Float (1, 0.0f);
			float pos_y = args.Float (2, 0.0f);
			float time = args.Float (3, 0.0f);
			string easing = args.String (4, "linear");
			Entity.BaseEntity entity = _intep.currentPane.FindEntity (name);
			if (entity != null) {
				bool wait = args.Bool (5, true);
				// Wait defaults to true and is read only when the entity exists, so an unknown
				// name never builds a DoWaitProcess callback.
				System.Action func = this.DoWaitProcess (wait, process);
				entity.MovePosition(new Vector2(pos_x, pos_y), entity.GetScale (), time, easing, func);
			}
		}//ExecuteFunc
	}//MoveCommand
}//namespace biscuit.Scenario.Command
