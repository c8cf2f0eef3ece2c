using UnityEngine;
using Elranix;
using biscuit.Scenario.Common;
using biscuit.Scenario.Entity;
using DG.Tweening;

namespace biscuit.Scenario.Command
{
	public class ActorMoveCommand : ScenarioBaseCommand
	{
		public ActorMoveCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}

		public override void Execute (Process process, ArgsStack args)
		{
			ExecuteFunc(process, args);
		}

		private void ExecuteFunc(Process process, ArgsStack args, bool skip = false) {
			var p = new EntityParam(args);

			// Argument 1 is read twice, as an integer position step and as a float time, so one
			// value drives both.
			float posX = args.Int(1, 0) * ScenarioConfig.Instance.PositionNormalize.x;
			// With the value 2 the figure moves to 2 position units and takes 2 seconds.
			float time = args.Float(1, 0.5f);

			var wait = args.Bool (2, true);
			var waitPrcess = DoWaitProcess (wait, process);

			_intep.currentPane.OnActorMoveHandle (p.instanceName, posX, time, waitPrcess);

		}
	}
}
