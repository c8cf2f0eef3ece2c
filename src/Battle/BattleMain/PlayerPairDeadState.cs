/*
 * Handles a pair's death. On entry it puts each existing character into its dead state and removes
 * the pair's id from every pair's passive-always target lists. It then grants skill points scaled
 * by BattleLevel and reports the death to the game controller. Each frame, once Elapsed passes 2.5
 * seconds, it destroys the characters and then the pair, unless the game controller reports the
 * battle cleared. Every telegram is absorbed.
 */
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;

namespace Battle.BattleMain
{
    /// <summary>
    /// ペア死亡状態.
    /// </summary>
    public class PlayerPairDeadState : BattleObjectState<PlayerPair>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Battle.BattleMain.PlayerPairDeadState"/> class.
        /// </summary>
        public PlayerPairDeadState()
        {
        }

        /// <summary>
        /// [オーバーライド]ステートに入った際の初期化をする。
        /// </summary>
        /// <param name="entity">Entity.</param>
        public override void Enter(PlayerPair entity)
        {
            // The base Enter runs first, before the characters are switched to their dead states.
            base.Enter(entity);
            if (entity.CharaFront != null)
            {
                entity.CharaFront.Fsm.ChangeState(new Battle.BattleMain.PlayerCharaDeadState());
            }
            if (entity.CharaBack != null)
            {
                entity.CharaBack.Fsm.ChangeState(new Battle.BattleMain.PlayerCharaDeadState());
            }

            //各キャラクターの持オート選スキルの対象から外す.
            foreach (int pairId in PlayerManager.Instance.Pairs.Keys)
            {
                // Every pair in the manager is visited, the dying pair included.
                PlayerPair oldPair = PlayerManager.Instance.Pairs[pairId];
                oldPair.CharaFront.RemovePassiveAlwaysTargets(entity.PairId);
				// Only the back character is null-checked in this loop.
				if (oldPair.CharaBack != null) {
					oldPair.CharaBack.RemovePassiveAlwaysTargets (entity.PairId);
				}
            }

            //キャラが死亡したら、スキルゲージもアップ.
            entity.AddSkillPointAndAnime((float)entity.BattleLevel * 3.0f);

            //戦闘失敗をチェック.
            MessageDispatcher.SendMessage(entity, BattleMainSceneController.GameController, TelegramType.GameControllerPairDead);
        }

        /// <summary>
        /// [オーバーライド]毎フレームの実行動作を記述する。
        /// </summary>
        /// <param name="entity">Entity.</param>
        public override void Execute(PlayerPair entity)
        {
            // Once the battle is cleared, destruction is skipped on every later frame, so the dead
            // pair remains.
            if (BattleMainSceneController.GameController.IsCleared())
            {
                return;
            }

            //ちょっと待たないと死なない.
            if (Elapsed > 2.5f)
            {

                //死亡処理.
                if (entity.CharaFront != null)
                {
                    // Elapsed comes from the base state. The characters are destroyed before the
                    // pair that references them.
                    entity.CharaFront.Destroy();
                }
                if (entity.CharaBack != null)
                {
                    entity.CharaBack.Destroy();
                }
                entity.Destroy();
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
            // Reports every telegram as handled without acting on it.
            return true;
        }
    }
}
