using UnityEngine.UI;
using DG.Tweening;
using SkillEditor;
using UnityEngine;

namespace Battle.BattleMain
{
    /// <summary>
    /// ペア準備状態.
    /// </summary>
    public class PlayerPairReadyState : BattleObjectState<PlayerPair>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Battle.BattleMain.PlayerPairReadyState"/> class.
        /// </summary>
        public PlayerPairReadyState()
        {
            
        }

        /// <summary>
        /// Captured on entry, so home changes later in the state do not redirect the walk.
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
            MessageDispatcher.SendMessage(entity, entity.CharaFront, TelegramType.PlayerCharaGoAhead, extra); 
            MessageDispatcher.SendMessage(entity, entity.CharaBack, TelegramType.PlayerCharaGoAhead, extra); 
        }

        /// <summary>
        /// [オーバーライド]毎フレームの実行動作を記述する。
        /// </summary>
        /// <param name="entity">Entity.</param>
        public override void Execute(PlayerPair entity)
        {
            // Any result other than MOVING counts as done, including blocked ones.
            if (entity.GoAheadPerFrame(TargetPos, false, false, true, 0f) != MoveResultType.MOVING){
                //移動が終わったらステイに戻る.
                entity.Fsm.ChangeState(new PlayerPairStayState());
                return;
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
            // Ready ignores all messages until it returns to stay.
            return false;
        }
    }
}
