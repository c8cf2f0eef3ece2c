/*
 * Opens the debug log window through the interpreter's UI controller, ignoring the process and all
 * script arguments.
 */
using UnityEngine;
using Elranix;
using biscuit.Scenario.Entity;
using DG.Tweening;

namespace biscuit.Scenario.Command
{
	public class UIDebugShowCommand : ScenarioBaseCommand
	{
		public UIDebugShowCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}
		

		public override void Execute (Process process, ArgsStack args)
		{
			_intep.uiCtrl.OnShowDebugLogWindow ();
		}
	}
}
