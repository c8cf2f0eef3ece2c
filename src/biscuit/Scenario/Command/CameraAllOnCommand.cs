/*
 * Reactivates the current pane's cameras with SetActiveCamera(true), ignoring all arguments.
 */
using Elranix;

namespace biscuit.Scenario.Command
{
	public class CameraAllOnCommand : ScenarioBaseCommand
	{
		public CameraAllOnCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}

		public override void Execute (Process process, ArgsStack args)
		{
			_intep.currentPane.SetActiveCamera(true);
		}

	}
}
