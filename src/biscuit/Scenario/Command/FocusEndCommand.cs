/*
 * Ends the actor focus through the effect controller over the time in argument 0, default 0, with
 * the wait flag as argument 1, default true.
 */
using Elranix;
using biscuit.Scenario.Entity;
namespace biscuit.Scenario.Command
{
	public class FocusEndCommand : ScenarioBaseCommand
	{
		public FocusEndCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}


		public override void Execute (Process process, ArgsStack args)
		{
			var time = args.Float (0, 0f);

			var wait = args.Bool (1, true);
			var waitPrcess = DoWaitProcess (wait, process);

			_intep.currentPane.EffectCtr.FocusActorEnd(time, waitPrcess);
		}
	}
}
