/*
 * Shows a caption whose instance name and text come from CaptionParam, with time, style and
 * screen-position arguments.
 */
using UnityEngine;
using Elranix;

namespace biscuit.Scenario.Command
{
	public class CaptionShowCommand : ScenarioBaseCommand
	{
		public CaptionShowCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}
		
		public override void Execute (Process process, ArgsStack args)
		{
			var p = new CaptionParam (args);
			var time = args.Float (1, 0f);
			var style = args.Int (2, 0);

			// The default is half the current resolution, divided as integers before the cast, so
			// a width of 1921 gives 960.
			var x = args.Float (3, (float)(Screen.currentResolution.width / 2));
			var y = args.Float (4, (float)(Screen.currentResolution.height / 2));

			var wait = args.Bool (5, true);
			var waitPrcess = DoWaitProcess (wait, process);

			_intep.currentPane.OnCaptionHandle (p.instanceName, p.caption, style, time, x, y, waitPrcess);
		}
	}
}
