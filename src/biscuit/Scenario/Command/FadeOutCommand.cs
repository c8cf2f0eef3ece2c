/*
 * Fades the screen out through the effect controller; the fade time is argument 0 with a default
 * of 1, and argument 1 is the wait flag, default true.
 */
using Elranix;

namespace biscuit.Scenario.Command
{
	public class FadeOutCommand : ScenarioBaseCommand
	{
		public FadeOutCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}
		
		//画面にフェードアウト
		//フェードするまでの時間

		public override void Execute (Process process, ArgsStack args)
		{
			float fadeTime = args.Float(0, 1f);

			var wait = args.Bool (1, true);
			var waitPrcess = DoWaitProcess (wait, process);

			_intep.currentPane.EffectCtr.FadeOut (fadeTime, waitPrcess);
		}
	}
}
