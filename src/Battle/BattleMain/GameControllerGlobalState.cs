/*
 * Runs for the whole battle alongside the scene controller's other states and holds the data they
 * share: wave timeline, boss list, tree HP, the wave counter and per-pair counters for deaths,
 * experience and destroyed enemies. Each frame Execute advances the battle clock and delivers
 * delayed messages. Unless the battle is cleared, it also counts down the revival timers of dead
 * pairs and rebuilds a pair once its timer runs out. OnMessage adds a timer when a pair dies and
 * adds up experience per pair.
 */
using Y3.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Battle.BattleMain
{
    public class GameControllerGlobalState : BattleObjectState<BattleMainSceneController>
    {
        private const int REBORN_GAME_X = 10;

        /// <summary>
        /// Resets the shared battle clock to zero when the state is built, so revival times are
        /// measured from this battle's start.
        /// </summary>
        public GameControllerGlobalState()
        {
            GameTime.BattleTime = 0f;
            NoInjury = true;
            DestroyedEnemyIds = new List<string>();
            DestroyedEnemyCounts = new Dictionary<long, int>();
            DeadPlayerCharaCounts = new Dictionary<long, int>();
            GetExpCounts = new Dictionary<long, int>();
        }

        public int BossSpawnCount { get; set; }

        public int KikiHp { get; set; }

        public int CurrentWave { get; set; }

        public int WaveCount { get; set; }

        public List<List<WaveTimelinesData>> Timeline { get; set; }

        public List<EnemyBossData> BossWave { get; set; }

        public float LoopTime { get; set; }

        /// <summary>
        /// Dead pairs waiting to revive; stays null until the first death message.
        /// </summary>
        public List<RebornPlayerPair> rebornPairs { get; set; }

        public bool NoInjury { get; set; }

        public List<string> DestroyedEnemyIds { get; set; }

        /// <summary>
        /// Per-id counters that other code reads; the indexers in OnMessage need the id to be a key
        /// already.
        /// </summary>
        public Dictionary<long, int> DestroyedEnemyCounts { get; set; }

        public Dictionary<long, int> GetExpCounts { get; set; }

        public Dictionary<long, int> DeadPlayerCharaCounts { get; set; }

        public override void Enter(BattleMainSceneController entity)
        {
        }

        public override void Execute(BattleMainSceneController entity)
        {
            if (PlayerManager.Instance == null) return;

            // The clock advances and delayed messages go out even after clear; only the revival
            // handling below stops.
            GameTime.BattleTime += Time.deltaTime;
            MessageDispatcher.DispatchDelayedMessage();
            if (BattleMainSceneController.GameController.IsCleared()) return;

            if (rebornPairs == null) return;

            // At most one pair revives per frame, because the loop breaks right after removing it.
            // Pairs listed after it get no respawn display update until the next frame.
            foreach (var reborn in rebornPairs)
            {
                float remainTime = reborn.rebornTime - GameTime.BattleTime;
                if (remainTime < 0f)
                {
                    // Removing during foreach would break the enumerator on its next step, so the
                    // break at the end of this branch is required.
                    rebornPairs.Remove(reborn);
                    int gameX = 9;
                    int gameY = reborn.gameY;
                    // The last pending revival switches the music from the pinch track, started on
                    // death, back to the chance track.
                    if (rebornPairs.Count == 0)
                    {
                        BattleUtil.PlayBgm(entity.masterQuestData.battle_bgm_chance, 500);
                    }
                    PlayerCreator creator = new PlayerCreator();
                    // The pair is rebuilt at column 9 in its old row, with its old pair id, owner
                    // and character data.
                    PlayerPair pair = creator.CreatePlayerPair(reborn.charaInfos, gameX, gameY, 500, reborn.pairId, reborn.ownerId, true);
                    pair.id = reborn.id;
                    // Replays level-ups from 1, for example battleLevel 4 gives three LevelUp
                    // calls, so the new pair reaches the level the dead one had.
                    for (int level = 1; level < reborn.battleLevel; level++)
                    {
                        pair.LevelUp(false, false);
                    }
                    pair.CharaFront.AbilityCheck(PassiveSkillInfo.PassiveTrigerType.ALWAYS);
                    pair.CharaFront.AbilityCheck(PassiveSkillInfo.PassiveTrigerType.ZONE);
                    pair.CharaFront.AbilityCheck(PassiveSkillInfo.PassiveTrigerType.BATTLE_AREA);
                    pair.CharaFront.InitHpParSet();
                    if (pair.CharaBack != null)
                    {
                        pair.CharaBack.AbilityCheck(PassiveSkillInfo.PassiveTrigerType.ALWAYS);
                        pair.CharaBack.AbilityCheck(PassiveSkillInfo.PassiveTrigerType.ZONE);
                        pair.CharaBack.AbilityCheck(PassiveSkillInfo.PassiveTrigerType.BATTLE_AREA);
                        pair.CharaBack.InitHpParSet();
                    }
                    // The skill button goes ready only if the current skill points cover the front
                    // character's active skill cost.
                    if (pair.CharaFront.activeSkill.info.cost <= entity.SkillPoint)
                    {
                        entity.battleUI.SAButtonCtr.OnReady(reborn.pairId);
                    }
                    else
                    {
                        entity.battleUI.SAButtonCtr.OnIdel(reborn.pairId);
                    }
                    break;
                }
                // The displayed remaining time is capped at the full wait, so the timer never
                // shows more than requireRebornTime.
                entity.battleUI.SAButtonCtr.UpdateRespawnInfo(reborn.pairId, Mathf.Min(remainTime, reborn.requireRebornTime), reborn.requireRebornTime);
            }
        }

        public override bool OnMessage(BattleMainSceneController entity, BattleObjectTelegram telegram)
        {
            switch (telegram.msgType)
            {
                case TelegramType.GameControllerPairDead:
                    {
                        PlayerPair pair = telegram.sender as PlayerPair;
                        // Deaths after clear start no revival timer.
                        if (BattleMainSceneController.GameController.IsCleared()) return true;
                        if (pair != null)
                        {
                            if (rebornPairs == null)
                            {
                                rebornPairs = new List<RebornPlayerPair>();
                            }
                            Dictionary<long, int> deadCounts = BattleMainSceneController.GameController.GlobalState.DeadPlayerCharaCounts;
                            // Reads the death count before the increment: the first death waits 20
                            // s, the second 30 s, the third 40 s.
                            float rebornWait = 20f + 10f * deadCounts[pair.id];
                            deadCounts[pair.id]++;
                            rebornPairs.Add(RebornPlayerPair.Create(pair, rebornWait));
                            BattleUtil.PlayBgm(entity.masterQuestData.battle_bgm_pinch, 500);
                        }
                        return true;
                    }
                case TelegramType.PlayerPairGetExp:
                    {
                        PlayerPair pair = telegram.sender as PlayerPair;
                        int exp = telegram.extraMsg.enemyExp;
                        // Adds the enemy's experience to the sender pair's total; the pair id must
                        // already be in the dictionary.
                        GetExpCounts[pair.id] += exp;
                        return true;
                    }
                default:
                    return false;
            }
        }
    }
}
