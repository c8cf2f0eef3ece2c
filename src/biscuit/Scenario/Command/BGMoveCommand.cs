/*
 * Moves and scales the current pane's background as a whole, without an instance name; x, y and
 * time default to 0 and scale to 1.
 */
using Elranix;

namespace biscuit.Scenario.Command
{
	public class BGMoveCommand : ScenarioBaseCommand
	{
		public BGMoveCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}

		
		public override void Execute (Process process, ArgsStack args)
		{
			float x = args.Float(0, 0);
			float y = args.Float(1, 0);
			float scale = args.Float(2, 1f);
			float time = args.Float (3, 0f);

			var wait = args.Bool (4, true);
			var waitPrcess = DoWaitProcess (wait, process);

			_intep.currentPane.OnBGMoveHandle (x, y, scale, time, waitPrcess);
		}
	}
}
