/*
 * Highlights one actor by tinting every other Live2D actor and every background with the
 * configured mask colour, then setting the chosen actor to opaque white; an unknown name changes
 * nothing.
 */
using UnityEngine;
using Elranix;
using biscuit.Scenario.Common;
using biscuit.Scenario.Entity;
using System.Linq;
using biscuit.Utils;

namespace biscuit.Scenario.Command
{
	public class ActorSpotlightCommand : ScenarioBaseCommand
	{
		public ActorSpotlightCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}
		

		public override void Execute (Process process, ArgsStack args)
		{
			string instanceName = args.String(0, string.Empty);

			var entity = (ActorEntity)_intep.currentPane.FindEntity (instanceName);
			if (entity == null) {
				return;
			}

			var color = ScenarioConfig.Instance.MaskBlackColor;

			var characterE = _intep.currentPane.AllEntity<Live2DActorEntity> ();
			// Exclusion is by reference, so only the looked-up entity object is skipped.
			characterE.Where (e => {
				return e != entity;
			}).ToList().ForEach (e => {
				e.SetColor(color.r, color.g, color.b, color.a);
			});

			var bgE = _intep.currentPane.AllEntity<BGEntity> ();
			bgE.ForEach (e => {
				e.SetColor(color.r, color.g, color.b, color.a);
			});



			// Done last, so the chosen actor ends white even if an earlier spotlight tinted it.
			entity.SetColor(1f, 1f, 1f, 1f);

		}
	}
}
