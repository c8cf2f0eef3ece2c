/*
 * Hides a background by passing the instance name from argument 0, default empty, straight to the
 * current pane.
 */
using Elranix;

namespace biscuit.Scenario.Command
{
	public class BGHideCommand : ScenarioBaseCommand
	{
		public BGHideCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}
		
		public override void Execute (Process process, ArgsStack args)
		{
			var instanceName = args.String(0, string.Empty);

			_intep.currentPane.OnBGHideHandle (instanceName);
		}
	}
}
