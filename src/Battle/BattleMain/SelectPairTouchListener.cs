using UnityEngine;

namespace Battle.BattleMain
{
	/// <summary>
	/// Moves a pair by touch: press on one of the player's characters (which readies its pair's
	/// special attack), drag to a grid cell and let go. While the finger is down the pair shows its
	/// attack area and, through isTouching and touchTargetGameX/Y, the cell under the finger; on
	/// release the pair gets a move command to that cell, and chases the enemy standing there, if any.
	/// </summary>
	public class SelectPairTouchListener : TouchListener
	{
		// The columns a pair can stand in (PlayerPair.GoAheadPerFrame keeps it between 3 and 9).
		const int MIN_GAME_X = 3;
		const int MAX_GAME_X = 9;

		private PlayerPair pair;

		public int Order
		{
			get { return 0; }
		}

		public bool IsTouchProcess(TouchInfo info)
		{
			var gameController = BattleMainSceneController.GameController;
			if (GameTime.IsStopped || gameController == null || gameController.IsCleared() || Camera.main == null)
			{
				return false;
			}
			var chara = PlayerManager.Instance.GetCharaForTap(info.WorldPosition);
			return chara != null && chara.Pair != null && !chara.Pair.IsDead;
		}

		public void OnTouchDown(TouchInfo info)
		{
			var chara = PlayerManager.Instance.GetCharaForTap(info.WorldPosition);
			// The touched pair's special attack is the one the skill buttons use.
			MessageDispatcher.SendMessage(chara, BattleMainSceneController.GameController, TelegramType.GameControllerSkillReady);
			pair = chara.Pair;
			pair.isTouching = true;
			pair.touchTargetGameX = -1;
			pair.touchTargetGameY = -1;
			pair.CharaFront.view.ShowAttackArea(pair.CharaFront, info.WorldPosition, null);
			if (pair.CharaBack != null)
			{
				pair.CharaBack.view.ShowAttackArea(pair.CharaBack, info.WorldPosition, null);
			}
		}

		public void OnDrag(TouchInfo info)
		{
			// Off the grid the target is -1, -1: the pair stays where it is.
			BattleGridManager.GridPos point = BattleGridManager.Instance.GetPoint(info.WorldPosition);
			pair.touchTargetGameX = point.X < 0 ? -1 : Mathf.Clamp(point.X, MIN_GAME_X, MAX_GAME_X);
			pair.touchTargetGameY = point.Y;
		}

		public void OnTouchUpWithoutFlick(TouchInfo info)
		{
			CommandMove(info);
		}

		public void OnFlick(TouchInfo info, Vector3 diff)
		{
			// A flick ends like a drag: the pair goes to the cell where the finger left the screen.
			CommandMove(info);
		}

		public void OnTouchUp(TouchInfo info)
		{
			pair.isTouching = false;
			pair.touchTargetGameX = -1;
			pair.touchTargetGameY = -1;
			pair.CharaFront.HideAttackArea();
			if (pair.CharaBack != null)
			{
				pair.CharaBack.HideAttackArea();
			}
			pair = null;
		}

		void CommandMove(TouchInfo info)
		{
			OnDrag(info);
			int x = pair.touchTargetGameX;
			int y = pair.touchTargetGameY;
			// Letting go off the grid, on a cell a pair holds (this one's own included) or after the
			// pair died cancels the move.
			BattleGridManager.PositionSet cell = x < 0 || y < 0 ? null : BattleGridManager.Instance.GetPositionSet(x, y);
			if (cell == null || cell.ExistPairId >= 0 || pair.IsDead)
			{
				return;
			}
			pair.isTargetEnemy = cell.IsEnemy;
			if (cell.IsEnemy)
			{
				pair.targetEnemyId = cell.ExistEnemyId[0];
			}
			BattleGridManager.Instance.SetMoveTarget(pair.PairId, x, y);
			ExtraMessage msg = new ExtraMessage();
			msg.targetGameX = x;
			msg.targetGameY = y;
			MessageDispatcher.SendMessage(null, pair, TelegramType.PlayerPairCommandMove, msg, 0.0f);
		}
	}
}
