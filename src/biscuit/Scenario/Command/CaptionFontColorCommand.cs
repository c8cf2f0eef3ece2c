/*
 * Sets a caption's font colour; r, g and b default to 0 and a to 1, so omitted values give opaque
 * black.
 */
using UnityEngine;
using Elranix;
using biscuit.Scenario.Common;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	public class CaptionFontColorCommand : ScenarioBaseCommand
	{
		public CaptionFontColorCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}

		
		public override void Execute (Process process, ArgsStack args)
		{
			string instanceName = args.String(0, string.Empty);

			float r = args.Float (1, 0f);
			float g = args.Float (2, 0f);
			float b = args.Float (3, 0f);
			float a = args.Float (4, 1f);

			// This runs before the lookup, so flag 5 changes CaptionEntity.defaultFontColor even
			// when no caption with that name exists.
			var bDef = args.Bool (5, false);
			if (bDef) CaptionEntity.defaultFontColor = new Color (r, g, b, a);

			var captionEntity = (CaptionEntity)_intep.currentPane.FindEntity(instanceName);
			if (captionEntity == null) {
				return;
			}

			captionEntity.SetFontColor (new Color (r, g, b, a));
		}
	}
}
