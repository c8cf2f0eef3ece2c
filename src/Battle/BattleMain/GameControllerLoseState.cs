/*
 * Handles a lost battle. Entering it shows a loading overlay and plays the leader's game-over
 * voice. It then sends a defeat PUT for the current quest transaction, using the event endpoint
 * when the quest is flagged as a client event and the normal quest endpoint otherwise. When the
 * response arrives it hides the overlay and loads the lose result scene additively, and
 * ShowResultEnd makes that scene active.
 */
using Y3.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using Y3.Entities;
using UniRx;
using Y3.Data;
using Y3.Scene;
namespace Battle.BattleMain
{
    public class GameControllerLoseState : BattleObjectState<BattleMainSceneController>
    {
        private const string LoseResultScene = "App/Scenes/Battle/BattleResultLoseScene";

        private BattleMainSceneController ctrl;

        public GameControllerLoseState()
        {
        }

        public override void Enter(BattleMainSceneController entity)
        {
            // The entity is kept so the subscription callbacks can hide the loading overlay later.
            ctrl = entity;
            ctrl.ShowLoading();
            PlayerPair leader = entity.playerManager.GetLeaderPair();
            if (leader != null)
            {
                // The voice key uses the leader front character's type as two digits, for example
                // type 3 gives "gameover_03".
                BattleUtil.PlayVoice(string.Format("gameover_{0:00}", (int)leader.CharaFront.charaType), false);
            }

            if (DataStore.TheBattleData.quest.clientEventFlag)
            {
                var request = new EventTransactionDefeatEntity.Request();
                request.quest_id = DataStore.TheBattleData.quest.master_id;
                request.transaction_id = DataStore.TheBattleData.transactionId;
                // Both branches build the same quest id and transaction id request; only the
                // endpoint type differs.
                BaseEntity<EventTransactionDefeatEntity>.ProcessAPIRx(request, APIType.PUT, null, null, false)
                    .Subscribe(_ =>
                    {
                        ctrl.HideLoading();
                        SceneTransfer.LoadSceneAdditive(LoseResultScene, ShowResultEnd, null, false, false, true);
                    });
            }
            else
            {
                var request = new QuestTransactionDefeatEntity.Request();
                request.quest_id = DataStore.TheBattleData.quest.master_id;
                request.transaction_id = DataStore.TheBattleData.transactionId;
                BaseEntity<QuestTransactionDefeatEntity>.ProcessAPIRx(request, APIType.PUT, null, null, false)
                    .Subscribe(_ =>
                    {
                        ctrl.HideLoading();
                        SceneTransfer.LoadSceneAdditive(LoseResultScene, ShowResultEnd, null, false, false, true);
                    });
            }
        }

        public void ShowResultEnd(Scene scene)
        {
            // Makes the newly loaded result scene the active scene once the additive load
            // finishes.
            SceneManager.SetActiveScene(scene);
        }

        public override void Execute(BattleMainSceneController entity)
        {
        }
    }
}
