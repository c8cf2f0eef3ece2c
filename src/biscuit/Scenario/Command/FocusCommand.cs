/*
 * Starts the effect controller's focus on a found actor; the arguments are size 1 (default 2),
 * time 2, wait 3 and depth 4.
 */
using UnityEngine;
using Elranix;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	public class FocusCommand : ScenarioBaseCommand
	{
		public FocusCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}
		
		public override void Execute (Process process, ArgsStack args)
		{
			string instanceName = args.String(0, string.Empty);

			var actor = (ActorEntity)_intep.currentPane.FindEntity(instanceName);
			if (actor != null) {
				var size = args.Float (1, 2f);
				var time = args.Float (2, 0f);
				// Depth defaults to the inverse of the canvas scale, so a scale of 0.5 gives 2.
				var depth = args.Float(4, 1f / ScenarioConfig.Instance.CanvasScale);

				var wait = args.Bool (3, true);
				var waitPrcess = DoWaitProcess (wait, process);

				_intep.currentPane.EffectCtr.FocusActor (actor, time, size, depth, waitPrcess);
			}
		}
	}
}
