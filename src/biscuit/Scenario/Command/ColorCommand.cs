/*
 * Tweens a named entity's colour to r, g, b, a over a time with an ease; the channels default to
 * opaque black, time to 1 and the ease to "linear".
 */
using UnityEngine;
using Elranix;
using biscuit.Scenario.Common;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	public class ColorCommand : ScenarioBaseCommand
	{
		public ColorCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}
		

		public override void Execute (Process process, ArgsStack args)
		{
			string instanceName = args.String(0, string.Empty);
			float r = args.Float(1, 0f);
			float g = args.Float(2, 0f);
			float b = args.Float(3, 0f);
			float a = args.Float(4, 1f);
			float time = args.Float(5, 1f);
			string ease = args.String (6, "linear");
			
			var entity = _intep.currentPane.FindEntity(instanceName);
			if (entity != null) {
				// The wait flag, argument 7, is read only for a found entity.
				var wait = args.Bool (7, true);
				var waitPrcess = DoWaitProcess (wait, process);
				entity.SetColor(r, g, b, a, time, ease, waitPrcess);
			}

		}
	}
}
