/*
 * Fades the screen in through the current pane's effect controller over the time in argument 0,
 * default 1, with the wait flag as argument 1.
 */
using Elranix;

namespace biscuit.Scenario.Command
{
	public class FadeInCommand : ScenarioBaseCommand
	{
		public FadeInCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}

		//画面にフェードイン
		//フェードするまでの時間

		public override void Execute (Process process, ArgsStack args)
		{
			float fadeTime = args.Float(0, 1f);

			var wait = args.Bool (1, true);
			var waitPrcess = DoWaitProcess (wait, process);

			_intep.currentPane.EffectCtr.FadeIn (fadeTime, waitPrcess);
		}
	}
}
