/*
 * Walks a respawned pair back to its HomePosition, first pinning its target grid cell to the cell
 * it occupies. Each frame it sets isRespawnMove and steps toward home; any result other than
 * MOVING ends the walk. The pair then stays, and if its current cell holds an enemy or a
 * registered pair, it also asks the grid manager to re-search from there. Every telegram is
 * refused while respawning.
 */
using UnityEngine.UI;
using DG.Tweening;
using SkillEditor;
using UnityEngine;

namespace Battle.BattleMain
{
    /// <summary>
    /// ペアリスポーン状態.
    /// </summary>
    public class PlayerPairRespawnState : BattleObjectState<PlayerPair>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Battle.BattleMain.PlayerPairRespawnState"/> class.
        /// </summary>
        public PlayerPairRespawnState()
        {

        }

        /// <summary>
        /// Copied from HomePosition on entry, so a later change to HomePosition does not redirect
        /// this walk.
        /// </summary>
        Vector2 TargetPos;

        /// <summary>
        /// [オーバーライド]ステートに入った際の初期化をする。
        /// </summary>
        /// <param name="entity">Entity.</param>
        public override void Enter(PlayerPair entity)
        {
            base.Enter(entity);

            TargetPos = entity.HomePosition;
            //目標を代入する.
            ExtraMessage extra = new ExtraMessage();
            extra.TargetPos = TargetPos;
            // Replaces any earlier command target with the cell the pair currently occupies.
            entity.targetGameX = entity.currentGameX;
            entity.targetGameY = entity.currentGameY;
            MessageDispatcher.SendMessage(entity, entity.CharaFront, TelegramType.PlayerCharaGoAhead, extra); 
            MessageDispatcher.SendMessage(entity, entity.CharaBack, TelegramType.PlayerCharaGoAhead, extra); 
        }

        /// <summary>
        /// [オーバーライド]毎フレームの実行動作を記述する。
        /// </summary>
        /// <param name="entity">Entity.</param>
        public override void Execute(PlayerPair entity)
        {
            // Set on every frame, not only on entry; this class never clears it.
            entity.isRespawnMove = true;
            // The fourth argument is true, as in the ready state; STOP_ONLY and the sidestep
            // results end the walk just as SUCCESS does.
            if (entity.GoAheadPerFrame(TargetPos, false, false, true, 0f) != MoveResultType.MOVING)
            {
                //移動が終わったらスタートスポットを再チェック.
                BattleGridManager.PositionSet positionSet = BattleGridManager.Instance.GetPositionSet(entity.currentGameX, entity.currentGameY);
                //敵か他のペアがいたら、戦略を立て直す.
                if ((positionSet.IsEnemy) || (positionSet.ExistPairId >= 0))
                {
                    //戦略を立て直す.
                    entity.Fsm.ChangeState(new PlayerPairStayState());
                    // The state change comes before ReSerche, so ReSerche runs for a pair already
                    // in the stay state.
                    BattleGridManager.Instance.ReSerche(entity.PairId, entity.currentGameX, entity.currentGameY);
                }
                else
                {
                    // Both branches end in stay; this one differs only in skipping the re-search.
                    Debug.LogWarning("Respawn Stay");
                    entity.Fsm.ChangeState(new PlayerPairStayState());
                }
            }
        }
        /// <summary>
        /// [オーバーライド]誰かから通知を受け取った際の動作を記述する。
        /// </summary>
        /// <returns><c>true</c>, if message was ised, <c>false</c> otherwise.</returns>
        /// <param name="entity">Entity.</param>
        /// <param name="telegram">Telegram.</param>
        public override bool OnMessage(PlayerPair entity, BattleObjectTelegram telegram)
        {
            // Returns false for every telegram.
            return false;
        }
    }
}
