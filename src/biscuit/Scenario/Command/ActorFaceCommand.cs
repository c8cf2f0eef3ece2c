/*
 * Sets a named actor's face from argument 1 exactly as given, without resource-name lookup or
 * waiting; an unknown instance name is ignored.
 */
using Elranix;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	public class ActorFaceCommand : ScenarioBaseCommand
	{
		public ActorFaceCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}

		public override void Execute (Process process, ArgsStack args)
		{
			string instanceName = args.String(0, string.Empty);
			string anim = args.String(1, string.Empty);

			var actor = (ActorEntity)_intep.currentPane.FindEntity (instanceName);
			if (actor != null) {
				actor.SetFace (anim);
			}


		}
	}
}
