/*
 * Sets a Live2D actor's eye angle at once, writing argument 1 into the middle of the three angle
 * values and zero into the others, with no wait step.
 */
using Elranix;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	public class ActorEyeAngleAbsCommand : ScenarioBaseCommand
	{
		public ActorEyeAngleAbsCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}


		public override void Execute (Process process, ArgsStack args)
		{
			var instanceName = args.String (0, string.Empty);
			var posY = args.Float(1, 0f);

			var actor = (Live2DActorEntity)_intep.currentPane.FindEntity (instanceName);
			if (actor != null) {
				actor.SetEyeAngle (0f, posY, 0f);
			}

		}
	}
}
