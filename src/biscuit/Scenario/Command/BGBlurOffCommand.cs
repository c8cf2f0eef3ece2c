/*
 * Turns the background blur off through the current pane's effect controller, and does nothing
 * when there is no controller.
 */
using Elranix;

namespace biscuit.Scenario.Command
{
	public class BGBlurOffCommand : ScenarioBaseCommand
	{
		public BGBlurOffCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}
		public override void Execute (Process process, ArgsStack args)
		{
			var effectCtr = _intep.currentPane.EffectCtr;
			if(effectCtr != null) effectCtr.BGBlurOff ();
		}
	}
}
