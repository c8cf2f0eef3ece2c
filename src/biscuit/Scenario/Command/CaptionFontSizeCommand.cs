/*
 * Sets a named caption's font size from argument 1, default 0.
 */
using UnityEngine;
using Elranix;
using biscuit.Scenario.Common;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	public class CaptionFontSizeCommand : ScenarioBaseCommand
	{
		public CaptionFontSizeCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}

		
		public override void Execute (Process process, ArgsStack args)
		{
			string instanceName = args.String(0, string.Empty);
			int size = args.Int (1, 0);

			// Flag 2 stores the size as CaptionEntity.defaultFontSize before the lookup, so it
			// takes effect even if the named caption is missing.
			var bDef = args.Bool (2, false);
			if (bDef) CaptionEntity.defaultFontSize = size;

			var captionEntity = (CaptionEntity)_intep.currentPane.FindEntity(instanceName);
			if (captionEntity == null) {
				return;
			}

			captionEntity.SetFontSize(size);
		}
	}
}
