/*
 * Resets a Live2D actor's eye angle by setting all three values to zero at once; an unknown
 * instance name leaves everything unchanged.
 */
using Elranix;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	public class ActorEyeAngleClearCommand : ScenarioBaseCommand
	{
		public ActorEyeAngleClearCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}


		public override void Execute (Process process, ArgsStack args)
		{
			var instanceName = args.String (0, string.Empty);

			var actor = (Live2DActorEntity)_intep.currentPane.FindEntity (instanceName);
			if (actor != null) {
				actor.SetEyeAngle (0f, 0f, 0f);
			}

		}
	}
}
