/*
 * Inert character state: entering and updating do nothing, and every message is reported as
 * handled, so none falls through.
 */
using UnityEngine;

namespace Battle.BattleMain
{
	public class PlayerCharaNoActionState : BattleObjectState<PlayerChara>
	{
		#region StateMachine実装
		public override void Enter (PlayerChara entity)
		{

		}


		public override void Execute (PlayerChara entity)
		{

		}


		public override bool OnMessage (PlayerChara entity, BattleObjectTelegram telegram)
		{
			return true;
		}
		#endregion
	}
}
