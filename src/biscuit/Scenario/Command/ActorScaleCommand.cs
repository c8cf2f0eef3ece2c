/*
 * Scales a named actor uniformly, using one value for both axes with a fixed linear ease; scale
 * and time both default to 0.
 */
using Elranix;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	public class ActorScaleCommand : ScenarioBaseCommand
	{
		public ActorScaleCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}

		
		//立ち絵のスケールを変更
		//インスタンス名、スケール、変化さかかる時間

		public override void Execute (Process process, ArgsStack args)
		{
			string instanceName = args.String(0, string.Empty);
			float scale = args.Float(1, 0f);
			float time = args.Float(2, 0f);
			string ease = "linear";

			var actor = (ActorEntity)_intep.currentPane.FindEntity (instanceName);
			if (actor != null) {
				// The wait flag is read only for a found actor, so DoWaitProcess is never called
				// for a missing one.
				var wait = args.Bool (3, true);
				var waitPrcess = DoWaitProcess (wait, process);
				actor.SetScale (scale, scale, time, ease, waitPrcess);
			}
		}
	}
}
