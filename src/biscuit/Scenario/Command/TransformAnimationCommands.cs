/*
 * Holds the transform animation commands for entities of the current pane: starting move, rotate
 * and scale animations, setting the pivot, and stopping each kind of animation. Each command looks
 * up an entity by the name in argument 0 and does nothing when it is not found. The start commands
 * share a pattern of target, time, one_way flag, loop count and easing name, and unlike the move
 * and position commands they default the wait flag to false.
 */
using Elranix;
using UnityEngine;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// 移動アニメーション設定コマンド
	/// </summary>
	public class MoveAnimationCommand : ScenarioBaseCommand {
		public MoveAnimationCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//MoveAnimationCommand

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
			// one_way defaults to true and loop_num to 0, and both go unchanged to
			// MovePositionAnimation along with the target and the easing.
			bool one_way = args.Bool (4, true);
			int loop_num = args.Int (5, 0);
			string easing = args.String (6, "linear");
			Entity.BaseEntity entity = _intep.currentPane.FindEntity (name);
			if (entity != null) {
				// Wait is argument 7, after the easing name, and it defaults to false.
				bool wait = args.Bool (7, false);
				System.Action func = this.DoWaitProcess (wait, process);
				entity.MovePositionAnimation(new Vector2(pos_x, pos_y), time, easing, one_way, loop_num, func);
			}
		}//ExecuteFunc
	}//MoveAnimationCommand


	/// <summary>
	/// 回転アニメーション設定コマンド
	/// </summary>
	public class RotateAnimationCommand : ScenarioBaseCommand {
		public RotateAnimationCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//RotateAnimationCommand

		public override void Execute (Process process, ArgsStack args)
		{
			string name = args.String (0, string.Empty);
			// The angle is a single value, so rotation uses one fewer argument than move or scale,
			// and wait is argument 6.
			float angle = args.Float (1, 0.0f);
			float time = args.Float (2, 0.0f);
			bool one_way = args.Bool (3, true);
			int loop_num = args.Int (4, 0);
			string easing = args.String (5, "linear");
			Entity.BaseEntity entity = _intep.currentPane.FindEntity (name);
			if (entity != null) {
				bool wait = args.Bool (6, false);
				System.Action func = this.DoWaitProcess (wait, process);
				// The angle, time, easing, one_way flag and loop count go to SetRotateAnimation
				// together with the wait callback.
				entity.SetRotateAnimation(angle, time, easing, one_way, loop_num, func);
			}
		}//Execute
	}//RotateAnimationCommand

	/// <summary>
	/// 拡縮アニメーション設定コマンド
	/// </summary>
	public class ScaleAnimationCommand : ScenarioBaseCommand {
		public ScaleAnimationCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//ScaleAnimationCommand

		public override void Execute (Process process, ArgsStack args)
		{
			string name = args.String (0, string.Empty);
			// Both scale factors default to 0 rather than 1, so a call that leaves them out passes
			// a zero scale target.
			float scale_x = args.Float (1, 0.0f);
			float scale_y = args.Float (2, 0.0f);
			float time = args.Float (3, 0.0f);
			bool one_way = args.Bool (4, true);
			int loop_num = args.Int (5, 0);
			string easing = args.String (6, "linear");
			Entity.BaseEntity entity = _intep.currentPane.FindEntity (name);
			if (entity != null) {
				// As with the move animation, wait is argument 7 and defaults to false.
				bool wait = args.Bool (7, false);
				System.Action func = this.DoWaitProcess (wait, process);
				entity.SetScaleAnimation(scale_x, scale_y, time, easing, one_way, loop_num, func);
			}
		}//Execute
	}//ScaleAnimationCommand

	/// <summary>
	/// 軸原点設定コマンド
	/// </summary>
	public class SetPivotCommand : ScenarioBaseCommand {
		public SetPivotCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//SetPivotCommand

		public override void Execute (Process process, ArgsStack args)
		{
			string name = args.String (0, string.Empty);
			float pivot_x = args.Float (1, 0.0f);
			float pivot_y = args.Float (2, 0.0f);
			Entity.BaseEntity entity = _intep.currentPane.FindEntity (name);
			if (entity != null) {
				// Pivot values are clamped to the range 0 to 1 only after the entity is found;
				// e.g. -0.5 becomes 0 and 1.2 becomes 1, while the defaults of 0 and 0 pass
				// through unchanged.
				pivot_x = Mathf.Clamp (pivot_x, 0.0f, 1.0f);
				pivot_y = Mathf.Clamp (pivot_y, 0.0f, 1.0f);
				entity.SetPivot (pivot_x, pivot_y);
			}
		}//Execute
	}//SetPivotCommand

	/// <summary>
	/// 移動アニメーション停止コマンド
	/// </summary>
	public class StopMoveAnimationCommand : ScenarioBaseCommand {
		public StopMoveAnimationCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//StopMoveAnimationCommand

		public override void Execute (Process process, ArgsStack args)
		{
			string name = args.String (0, string.Empty);
			Entity.BaseEntity entity = _intep.currentPane.FindEntity (name);
			if (entity != null) {
				// Only the move animation of the entity is stopped, because rotate and scale have
				// their own stop commands.
				entity.StopMoveAnimation ();
			}
		}//Execute
	}//StopMoveAnimationCommand

	/// <summary>
	/// 回転アニメーション停止コマンド
	/// </summary>
	public class StopRotateAnimationCommand : ScenarioBaseCommand {
		public StopRotateAnimationCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//StopRotateAnimationCommand

		public override void Execute (Process process, ArgsStack args)
		{
			string name = args.String (0, string.Empty);
			Entity.BaseEntity entity = _intep.currentPane.FindEntity (name);
			if (entity != null) {
				// Only StopRotateAnimation is called, and no other stop method runs here.
				entity.StopRotateAnimation ();
			}
		}//Execute
	}//StopRotateAnimationCommand

	/// <summary>
	/// 拡縮アニメーション停止コマンド
	/// </summary>
	public class StopScaleAnimationCommand : ScenarioBaseCommand {
		public StopScaleAnimationCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//StopScaleAnimationCommand

		public override void Execute (Process process, ArgsStack args)
		{
			string name = args.String (0, string.Empty);
			Entity.BaseEntity entity = _intep.currentPane.FindEntity (name);
			if (entity != null) {
				// Likewise, only StopScaleAnimation is called here.
				entity.StopScaleAnimation ();
			}
		}//Execute
	}//StopScaleAnimationCommand
}//namespace biscuit.Scenario.Command
