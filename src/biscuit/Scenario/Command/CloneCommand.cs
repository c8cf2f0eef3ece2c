/*
 * Copies an entity from the current pane into the chosen pane under a new instance name, keeping
 * the source's draw order unless argument 3 overrides it.
 */
using UnityEngine;
using Elranix;
using biscuit.Scenario.Common;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	//任意の名前の他のインスタンスを複製し、指定のペインで扱います。
	//第一引数に指定名
	//第二引数に新しく作るインスタンス名
	//第三引数に移動先ペイン

	public class CloneCommand : ScenarioBaseCommand
	{
		public CloneCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}
		
		public override void Execute (Process process, ArgsStack args)
		{
			var refName = args.String (0, string.Empty);
			var instName = args.String (1, string.Empty);
			var pane = args.String (2, "__DEFAULT_PANE__");

			var refEntity = _intep.currentPane.FindEntity (refName);
			if (refEntity == null) {
				Debug.LogError ("Not Find Entity: " + refName);
				return;
			}

			// The target pane defaults to "__DEFAULT_PANE__"; an unknown source entity or pane
			// logs an error and nothing is cloned.
			if (_intep.interpreter.pane.ContainsKey (pane) == false) {
				Debug.LogError ("Not Find Pane: " + pane);
				return;
			}

			var order = args.Int (3, refEntity.GetOrder ());

			var e = _intep.interpreter.pane [pane].CloneEntity (refEntity, instName, refEntity.Name);
			e.SetOrder (order);
		}
	}
}
