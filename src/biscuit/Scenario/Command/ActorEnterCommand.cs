/*
 * Slides an actor in from one side. It is placed one position unit past half the screen width and
 * shown at once, then moved back to its own x over time (default 1), with the side and wait flag
 * as arguments 2 and 3.
 */
using UnityEngine;
using Elranix;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	public class ActorEnterCommand : ScenarioBaseCommand
	{
		public ActorEnterCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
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

			var initPos = actor.GetPosition();

			// With a screen width of 1920 and a normalize x of 200, the start is 1160, or -1160
			// for any side other than "右".
			float posX = ScenarioConfig.ScreenSize.x / 2f + ScenarioConfig.Instance.PositionNormalize.x;
			var posXValue = pos == "右" ? posX : -posX;
			actor.SetPosition(new Vector3 (posXValue, initPos.y, initPos.z));
			actor.SetShow (true, 0.0f, null);

			var wait = args.Bool (3, true);
			var waitPrcess = DoWaitProcess (wait, process);

			_intep.currentPane.OnActorMoveHandle (instanceName, initPos.x, time, waitPrcess);

		}
	}
}
