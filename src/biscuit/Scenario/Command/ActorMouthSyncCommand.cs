/*
 * Ties one actor's lip sync to another, so that the target actor follows the mouth actor with the
 * weight in argument 2, default 0.
 */
using Elranix;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	public class ActorMouthSyncCommand : ScenarioBaseCommand
	{
		public ActorMouthSyncCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}

		
		public override void Execute (Process process, ArgsStack args)
		{
			var mouth = args.String (0, string.Empty);
			var target = args.String (1, string.Empty);
			float weight = args.Float (2, 0f);

			var mouthActor = (ActorEntity)_intep.currentPane.FindEntity (mouth);
			var targetActor = (ActorEntity)_intep.currentPane.FindEntity (target);
			
			// Both actors must exist; if either name is unknown, no relation is set.
			if (mouthActor != null && targetActor != null) {
				targetActor.SetLipSyncRelation (mouthActor, weight);
			}
		}
	}
}
