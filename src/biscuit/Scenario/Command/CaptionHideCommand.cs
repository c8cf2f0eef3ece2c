/*
 * Hides a named caption through the current pane over the time in argument 1, default 0, with the
 * wait flag as argument 2.
 */
using UnityEngine;
using Elranix;

namespace biscuit.Scenario.Command
{
	public class CaptionHideCommand : ScenarioBaseCommand
	{
		public CaptionHideCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}
		
		public override void Execute (Process process, ArgsStack args)
		{
			string instanceName = args.String(0, string.Empty);

			var time = args.Float (1, 0f);

			var wait = args.Bool (2, true);
			var waitPrcess = DoWaitProcess (wait, process);

			_intep.currentPane.OnCaptionHideHandle (instanceName, time, waitPrcess);
		}
	}
}
