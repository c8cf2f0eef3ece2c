/*
 * Turns background blur on through the current pane's effect controller; without a controller it
 * does nothing, and it reads no arguments.
 */
using UnityEngine;
using Elranix;

namespace biscuit.Scenario.Command
{
	public class BGBlurOnCommand : ScenarioBaseCommand
	{
		public BGBlurOnCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}
		//背景にブラー効果をかけます

		public override void Execute (Process process, ArgsStack args)
		{
			var effectCtr = _intep.currentPane.EffectCtr;
			if(effectCtr != null) effectCtr.BGBlurOn ();
		}
	}
}
