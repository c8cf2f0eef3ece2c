/*
 * Undoes a spotlight by setting every Live2D actor and every background entity in the current pane
 * back to opaque white at once; it reads no arguments and never waits.
 */
using UnityEngine;
using Elranix;
using biscuit.Scenario.Common;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	public class ActorSpotlightClearCommand : ScenarioBaseCommand
	{
		public ActorSpotlightClearCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}
		

		public override void Execute (Process process, ArgsStack args)
		{
			var characterE = _intep.currentPane.AllEntity<Live2DActorEntity> ();
			characterE.ForEach (e => {
				e.SetColor(1f, 1f, 1f, 1f);
			});

			var bgE = _intep.currentPane.AllEntity<BGEntity> ();
			bgE.ForEach (e => {
				e.SetColor(1f, 1f, 1f, 1f);
			});
		}
	}
}
