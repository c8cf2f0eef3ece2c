/*
 * State entered after a lost game: entering hides the pinch balloon and stops its blinking,
 * updates do nothing and messages are reported unhandled.
 */
using UnityEngine;


namespace Battle.BattleMain
{
    public class PlayerNoActionState : BattleObjectState<PlayerChara>
    {
        public override void Enter(PlayerChara entity)
        {
			entity.view.HidePinchFukidashi ();
			entity.view.StopPinchBlink();
        }


        public override void Execute(PlayerChara entity)
        {

        }


        public override bool OnMessage(PlayerChara entity, BattleObjectTelegram telegram)
        {
            return false;
        }
    }
}
