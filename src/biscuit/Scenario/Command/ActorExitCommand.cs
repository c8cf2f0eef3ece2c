/*
 * Slides a found actor out sideways to half the screen width plus two position units. Unlike
 * entering, it does not record or restore the actor's position and does not change visibility.
 */
using UnityEngine;
using Elranix;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	public class ActorExitCommand : ScenarioBaseCommand
	{
		public ActorExitCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}

		public override void Execute (Process process, ArgsStack args)
		{
			string instanceName = args.String(0, string.Empty);
			float time = args.Float(1, 1.0f);
			string pos = args.String(2, "右");

			var actor = (ActorEntity)_intep.currentPane.FindEntity(instanceName);
			if (actor == null) {
				return;
			}

			// Two units rather than one, so a width of 1920 and a unit of 200 give 1360, or -1360
			// unless the side is "右".
			float posX = ScenarioConfig.ScreenSize.x / 2 + ScenarioConfig.Instance.PositionNormalize.x * 2;
			var posXValue = pos == "右" ? posX : -posX;

			var wait = args.Bool(3, true);
			var waitPrcess = DoWaitProcess(wait, process);

			_intep.currentPane.OnActorMoveHandle (instanceName, posXValue, time, waitPrcess);
		}
	}
}
