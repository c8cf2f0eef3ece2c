/*
 * Walking state entered with a target position. On entry the character faces the target and starts
 * the walk animation, and on exit it returns to default facing and stops walking. It moves nothing
 * per frame itself. It only reacts to stay, new go-ahead and active-skill messages by replacing
 * itself with the matching state.
 */
using UnityEngine;

namespace Battle.BattleMain
{
	public class PlayerCharaGoAheadState : BattleObjectState<PlayerChara>
	{
		public PlayerCharaGoAheadState (Vector2 pos)
		{
			TargetPos = pos;
		}


		Vector2 TargetPos { get; set; }


		public override void Enter (PlayerChara entity)
		{
			base.Enter(entity);

			// Flip is true only when the pair is left of the target, for example pair x 1 and
			// target x 4.
			entity.view.Flip(entity.Pair.Position.x < TargetPos.x);
			entity.view.Walk();
		}


		public override void Execute (PlayerChara entity)
		{
		}


		public override void Exit (PlayerChara entity)
		{
			base.Exit(entity);

			entity.view.Flip(false);
			entity.view.Walk(false);
		}


		public override bool OnMessage (PlayerChara entity, BattleObjectTelegram telegram)
		{
			var msgType = telegram.msgType;
			switch (msgType)
			{
				case TelegramType.PlayerCharaStay:
					entity.Fsm.ChangeState(new PlayerCharaStayState());
					return true;

				//目的地へ歩いて移動するメッセージを受け取った
				case TelegramType.PlayerCharaGoAhead:
					entity.Fsm.ChangeState(new PlayerCharaGoAheadState(telegram.extraMsg.TargetPos));
					return true;

				//アクティブスキルを発動する
				case TelegramType.PlayerCharaUseActiveSkill:
					entity.Fsm.ChangeState(new PlayerCharaUseActiveSkillState());
					return true;
			}

			return false;
		}
	}
}
