/*
 * Opening battle state: on Enter it locks touch effects and the back key, starts the start
 * transition, sets up managers, gestures and normal music, and resets the wave clock. After more
 * than two seconds in the state, Execute loads the wave timeline, boss list, loop time and tree HP
 * into the global state. It then fills the battle UI from those values and hands over to the
 * resource loading state.
 */
using biscuit.Utils;
using Y3.Data;
using System.Linq;
using UnityEngine;

namespace Battle.BattleMain
{
    public class GameControllerInitializeState : BattleObjectState<BattleMainSceneController>
    {
        public GameControllerInitializeState()
        {
        }

        public override void Enter(BattleMainSceneController entity)
        {
            if (SingletonMonoBehaviour<Y3.TouchEffect>.Instance != null)
            {
                SingletonMonoBehaviour<Y3.TouchEffect>.Instance.isActive = false;
            }
            SingletonMonoBehaviour<Y3.Utils.BackKeyManager>.Instance.BlockBackKey = true;
            entity.OnBeginBattleStartTransition();
            Debug.Log("<color=green>GameControllerInitializeState</color>");
            base.Enter(entity);
            entity.InitializeManagers();
            entity.SetUpGesture();
            BattleUtil.PlayBgm(entity.masterQuestData.battle_bgm_normal, 500);
            GameTime.BattleWaveTime = 0f;
        }

        public override void Execute(BattleMainSceneController entity)
        {
            // Once the timeline is loaded this state does nothing more, so the setup and state
            // change run only once.
            if (entity.GlobalState.Timeline != null) return;

            if (Elapsed > 2f)
            {
                // Order matters: SetupUIInfo reads BossWave and KikiHp, which SetupWaveTimeLine
                // fills.
                SetupWaveTimeLine(entity);
                SetupUIInfo(entity);
                entity.Fsm.ChangeState(new GameControllerResourceLoadState());
            }
        }

        private void SetupUIInfo(BattleMainSceneController entity)
        {
            EnemyBossData boss = entity.GlobalState.BossWave.FirstOrDefault();
            // The notice counter starts from the first boss's pop_value rounded down, for example
            // 5.8 shows 5; the boss list must not be empty.
            entity.battleUI.UpdateBossNoticeCount(Mathf.FloorToInt(boss.pop_value));
            entity.battleUI.UpdateTimer(entity.battleInfo.score_speed_expedition_second);
            entity.battleUI.UpdateTreasureBoxSilver(0);
            entity.battleUI.UpdateTreasureBoxGold(0);
            entity.battleUI.InitializeTreeHP(entity.GlobalState.KikiHp);
            entity.battleUI.ClaerSAInfo();
        }

        private void SetupWaveTimeLine(BattleMainSceneController entity)
        {
            Debug.Log("<color=red>SetupWaveTimeLine</color>");
            entity.GlobalState.Timeline = WaveTimelineAdapter.GetWaveTimeline(true);
            entity.GlobalState.BossWave = WaveTimelineAdapter.GetBossDatas(false);
            entity.GlobalState.LoopTime = WaveTimelineAdapter.GetLoopTime(false);
            entity.GlobalState.KikiHp = WaveTimelineAdapter.GetKikiHp(false);
            EnemyCharaInfoAdapter.Reload();
            // WaveCount is taken from the timeline just loaded, one entry per wave.
            entity.GlobalState.WaveCount = entity.GlobalState.Timeline.Count;
        }

        public override bool OnMessage(BattleMainSceneController entity, BattleObjectTelegram telegram)
        {
            return false;
        }
    }
}
