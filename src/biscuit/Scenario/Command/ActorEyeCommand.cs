/*
 * Passes an eye animation name from argument 1 straight to the named actor's SetEye, with no
 * resource-name lookup; nothing happens when the instance is not found.
 */
using Elranix;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	public class ActorEyeCommand : ScenarioBaseCommand
	{
		public ActorEyeCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}

		public override void Execute (Process process, ArgsStack args)
		{
			ExecuteFunc (process, args);
		}

		private void ExecuteFunc(Process process, ArgsStack args, bool skip = false) {
			var instanceName = args.String (0, string.Empty);
			var anim = args.String (1, string.Empty);

			var actor = (ActorEntity)_intep.currentPane.FindEntity (instanceName);
			if (actor != null) {
				actor.SetEye (anim);
			}
		}
	}
}
