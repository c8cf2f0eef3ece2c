using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;

namespace Battle.BattleMain
{
    /// <summary>
    /// ペアなにも出来ない状態.
    /// </summary>
    public class PlayerPairNoActionState : BattleObjectState<PlayerPair>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Battle.BattleMain.PlayerPairNoActionState"/> class.
        /// </summary>
        public PlayerPairNoActionState()
        {
        }

        /// <summary>
        /// [オーバーライド]ステートに入った際の初期化をする。
        /// </summary>
        /// <param name="entity">Entity.</param>
        public override void Enter(PlayerPair entity)
        {
            // CharaFront is always switched; CharaBack only when present.
            entity.CharaFront.Fsm.ChangeState(new Battle.BattleMain.PlayerCharaNoActionState());
            if (entity.CharaBack != null)
            {
                entity.CharaBack.Fsm.ChangeState(new Battle.BattleMain.PlayerCharaNoActionState());
            }
        }

        /// <summary>
        /// [オーバーライド]毎フレームの実行動作を記述する。
        /// </summary>
        /// <param name="entity">Entity.</param>
        public override void Execute(PlayerPair entity)
        {

        }

        /// <summary>
        /// [オーバーライド]誰かから通知を受け取った際の動作を記述する。
        /// </summary>
        /// <returns><c>true</c>, if message was ised, <c>false</c> otherwise.</returns>
        /// <param name="entity">Entity.</param>
        /// <param name="telegram">Telegram.</param>
        public override bool OnMessage(PlayerPair entity, BattleObjectTelegram telegram)
        {
            // No message is handled, so commands have no effect in this state.
            return false;
        }
    }
}
