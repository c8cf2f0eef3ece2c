/*
 * Sets a Live2D actor's eye angle from two arguments, placing them in the first and third values
 * with zero between; unlike the other eye commands, its wait flag defaults to false.
 */
using Elranix;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	public class ActorEyeAngleCommand : ScenarioBaseCommand
	{
		public ActorEyeAngleCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}
		

		public override void Execute (Process process, ArgsStack args)
		{
			var instanceName = args.String (0, string.Empty);
			var posX = args.Float(1, 0f);
			var posY = args.Float(2, 0f);

			var actor = (Live2DActorEntity)_intep.currentPane.FindEntity (instanceName);
			if (actor != null) {
				var wait = args.Bool (3, false);
				var waitPrcess = DoWaitProcess (wait, process);
				actor.SetEyeAngle (posX, 0f, posY, waitPrcess);
			}

		}
	}
}
