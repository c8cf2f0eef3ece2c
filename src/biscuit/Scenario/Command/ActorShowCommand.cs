/*
 * Shows or hides an actor depending on the flag fixed at construction, so one class serves both
 * directions; the fade time defaults to 0.4 and the wait flag is argument 2.
 */
using Elranix;

namespace biscuit.Scenario.Command
{
	public class ActorShowCommand : ScenarioBaseCommand
	{
		bool show = true;

		public ActorShowCommand (IScenarioInterpreterAccessor accessor, bool show) : base(accessor)
		{
			this.show = show;
		}

		public override void Execute (Process process, ArgsStack args)
		{
			ExecuteFunc (process, args);
		}
		
		private void ExecuteFunc(Process process, ArgsStack args, bool skip = false) {
			var p = new EntityParam(args);
			float time = args.Float(1, 0.4f);

			var wait = args.Bool (2, true);
			var waitPrcess = DoWaitProcess (wait, process);

			_intep.currentPane.OnActorShowHandle (p.instanceName, show, time, waitPrcess);
		}
	}
}
