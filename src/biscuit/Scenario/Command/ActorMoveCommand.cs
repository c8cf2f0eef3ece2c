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

			// Argument 1 is the integer position step and argument 2 the time in seconds.
			float posX = args.Int(1, 0) * ScenarioConfig.Instance.PositionNormalize.x;
			// With the values 2 and 1 the figure moves to 2 position units and takes 1 second.
			float time = args.Float(2, 0.5f);

			var wait = args.Bool (3, true);
			var waitPrcess = DoWaitProcess (wait, process);

			_intep.currentPane.OnActorMoveHandle (p.instanceName, posX, time, waitPrcess);

		}
	}
}
