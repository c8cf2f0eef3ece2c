/*
 * Switches lip sync on or off globally through the shared ScenarioConfig instance, defaulting to
 * on; no actor is addressed.
 */
using Elranix;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	public class ActorMouthCommand : ScenarioBaseCommand
	{
		public ActorMouthCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}
		
		public override void Execute (Process process, ArgsStack args)
		{
			var bOn = args.Bool (0, true);

			ScenarioConfig.Instance.lipsync = bOn;
		}

	}
}
