/*
 * Battle-clear state of the scene controller's state machine. Enter stops the pinch indicators on
 * the UI and on each pair's characters. It forces every living enemy into EnemyDeadState and every
 * pair into PlayerPairNoActionState, then calls ClearEffect. Execute waits until about 4 s of
 * frame time has built up. It then loads a dummy win scene when the quest has no deck, and
 * otherwise moves to GameControllerResultState.
 */
using UnityEngine;
using Y3.Scene;

namespace Battle.BattleMain
{
	/// <summary>
	/// バトルの状態周りを管理する
	/// </summary>
	public class GameControllerClearState : BattleObjectState<BattleMainSceneController>
	{
		private float clearWaitTime = 0;
		public override void Enter (BattleMainSceneController entity)
		{
			entity.battleUI.StopPinchBlink();
			foreach (PlayerPair pair in PlayerManager.Instance.Pairs.Values)
			{
				pair.CharaFront.view.HidePinchFukidashi();
				pair.CharaFront.view.StopPinchBlink();
				// The back character can be null, so only the front one is handled
				// unconditionally.
				if (pair.CharaBack != null)
				{
					pair.CharaBack.view.HidePinchFukidashi();
					pair.CharaBack.view.StopPinchBlink();
				}
			}
			foreach (Enemy e in EnemyManager.Instance.Enemys.Values)
			{
				if (e == null)
					continue;

				if ( !e.IsDead ) {
					e.Fsm.ChangeState(new EnemyDeadState());
				}
			}
			foreach (PlayerPair pair in PlayerManager.Instance.Pairs.Values)
			{
				if (pair == null)
					continue;
				pair.Fsm.ChangeState(new PlayerPairNoActionState());
			}

			entity.ClearEffect ();
		}
		
		public override void Execute (BattleMainSceneController entity)
		{
			//終了時に多少停止
			if (clearWaitTime < 4)
			{
				clearWaitTime += Time.deltaTime;
				return;
			}
			
			var deck = BattlePrepareController.quest.deck;
			if (deck == null)
			{
				SceneTransfer.LoadSceneSingle("BattleResultWinDummyScene");
			}
			else
			{
				entity.Fsm.ChangeState(new GameControllerResultState());
			}
		}
	}
}
