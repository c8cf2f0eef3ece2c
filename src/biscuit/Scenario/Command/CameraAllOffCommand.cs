/*
 * Deactivates the current pane's cameras through SetActiveCamera(false); it takes no arguments and
 * never waits.
 */
using Elranix;

namespace biscuit.Scenario.Command
{
	public class CameraAllOffCommand : ScenarioBaseCommand
	{
		public CameraAllOffCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}

		//全カメラを切ります

		public override void Execute (Process process, ArgsStack args)
		{
			_intep.currentPane.SetActiveCamera(false);
		}

	}
}
