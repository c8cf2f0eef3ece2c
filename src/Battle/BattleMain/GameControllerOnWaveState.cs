/*
 * Runs one wave of a battle. Enter takes this wave's spawn timeline from the global state, moves
 * the global wave counter on and shuffles the three lanes. It also chooses how the boss countdown
 * works and selects the first pair's skill button. Each frame Execute checks the tree HP for
 * defeat, updates lane warnings, moves to the clear state when the wave is flagged, announces the
 * boss and spawns timeline enemies and the boss. OnMessage sets the defeat, clear and
 * skill-selection changes that Execute and the other states act on.
 */
using Y3.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Battle.BattleMain
{
    public class GameControllerOnWaveState : BattleObjectState<BattleMainSceneController>
    {
        private bool ClearFlg;
        /// <summary>
        /// 2 means the boss appears after a countdown of seconds; 0 means it uses the global spawn
        /// count.
        /// </summary>
        private int bossSpawnType;
        /// <summary>
        /// Seconds of wave timeline that have passed; stops growing while spawning is blocked.
        /// </summary>
        private float enemyPopTimeCounter;
        private float prevEnemyPopGameTime;
        private Enemy bossEnemy;
        private bool bossAnnounceFlg;
        private List<AttributeType> bossAtts;
        /// <summary>
        /// One flag per lane telling whether the enemy-emergence animation is shown; created on
        /// first Execute.
        /// </summary>
        private List<bool> emergenceFlgs;
        private EnemyCreator enemyCreator = new EnemyCreator();
        /// <summary>
        /// Enter replaces this with the global list itself, not a copy, so removing a spawned boss
        /// also removes it from GlobalState.BossWave.
        /// </summary>
        private List<EnemyBossData> BossWave = new List<EnemyBossData>();

        public GameControllerOnWaveState()
        {
            Debug.Log("new GameControllerOnWaveState");
        }

        private List<List<WaveTimelinesData>> Timeline { get; set; }

        private List<WaveTimelinesData> CurrentWave { get; set; }

        private float loopTime { get; set; }

        /// <summary>
        /// Index of the next timeline event in CurrentWave to spawn.
        /// </summary>
        private int NextEventPointer { get; set; }

        private PlayerChara skillReadyChara { get; set; }

        /// <summary>
        /// Maps a timeline lane number 0 to 2 to the lane actually used in this wave.
        /// </summary>
        private int[] shuffleLines { get; set; }

        private float bossSpawnTime { get; set; }

        public bool IsClearedWave
        {
            get { return ClearFlg; }
        }

        public override void Enter(BattleMainSceneController entity)
        {
            if (Timeline == null)
            {
                Debug.Log("Timeline is null");
                Timeline = entity.GlobalState.Timeline;
                BossWave = entity.GlobalState.BossWave;
                loopTime = entity.GlobalState.LoopTime;
            }
            Debug.Log("GameControllerOnWaveState:Enter wave=" + entity.GlobalState.CurrentWave);
            base.Enter(entity);
            ClearFlg = false;
            // The global counter is the zero-based index before the increment and the number of
            // waves entered after it, so a value of 1 below means the first wave.
            CurrentWave = Timeline[entity.GlobalState.CurrentWave];
            entity.GlobalState.CurrentWave++;
            entity.GlobalState.WaveCount = Timeline.Count;
            entity.RoundStartEffect();

            List<int> lines = new List<int>();
            // Inserting each i at a random position from 0 to i gives a random order of 0, 1, 2.
            // For example, i=0 gives [0], inserting 1 at 0 gives [1,0], inserting 2 at 1 gives
            // [1,2,0].
            for (int i = 0; i < 3; i++)
            {
                lines.Insert(Random.Range(0, i + 1), i);
            }
            shuffleLines = lines.ToArray();

            if (entity.GlobalState.CurrentWave == 1)
            {
                // Only the first wave tells every player pair it is ready.
                foreach (var pair in PlayerManager.Instance.Pairs)
                {
                    MessageDispatcher.SendMessage(entity, pair.Value, TelegramType.PlayerPairReady, null, 0f);
                }
            }

            // Needs at least one boss entry.
            EnemyBossData boss = BossWave[0];
            switch (boss.pop_type)
            {
                case 2:
                    bossSpawnType = 2;
                    bossSpawnTime = boss.pop_value;
                    // Time-based boss: the count shows seconds rounded up, for example 12.3 shows
                    // 13.
                    BattleMainSceneController.GameController.GlobalState.BossSpawnCount = Mathf.CeilToInt(boss.pop_value);
                    break;
                default:
                    bossSpawnType = 0;
                    // Count-based boss: pop_value rounded down, for example 5.8 gives 5.
                    BattleMainSceneController.GameController.GlobalState.BossSpawnCount = Mathf.FloorToInt(boss.pop_value);
                    break;
            }
            Debug.Log("GameControllerOnWaveState Enter End:bossType=" + boss.pop_type + " value=" + boss.pop_value);

            // Selects the pair keyed 0 and shows its front character's active skill details.
            PlayerPair firstPair = entity.playerManager.Pairs[0];
            PlayerChara front = firstPair.CharaFront;
            entity.battleUI.SAButtonCtr.SelectButton(firstPair.PairId);
            entity.battleUI.SetSAInfo(front.activeSkill.info.type, front.activeSkill.info.name, front.activeSkill.info.skillLevel, front.activeSkill.info.detail);
            entity.OnEndBattleStartTransition();
        }

        public override void Execute(BattleMainSceneController entity)
        {
            if (entity.IsGiveUp) return;

            // The wave clock and boss countdown stay paused while the round start effect plays.
            if (!entity.IsWaitStartEffect)
            {
                GameTime.BattleWaveTime += Time.deltaTime;
                if (bossSpawnType == 2 && bossSpawnTime > 0f)
                {
                    // Clamped at zero, for example 0.4 s left with a 0.5 s frame gives 0. The
                    // count then becomes 0, and ExecuteEnemyBossWave spawns the boss.
                    bossSpawnTime = Mathf.Max(0f, bossSpawnTime - Time.deltaTime);
                    entity.GlobalState.BossSpawnCount = Mathf.CeilToInt(bossSpawnTime);
                }
            }
            entity.battleUI.UpdateTreeHP(entity.GlobalState.KikiHp);

            // Defeat: every enemy, every player character and this controller get a lose message.
            // The controller's own message is handled in OnMessage and moves to the lose state.
            // Returning skips all spawning this frame.
            if (entity.GlobalState.KikiHp <= 0)
            {
                entity.battleUI.HideEnemyEmergenceAll();
                entity.battleUI.StopPinchBlink();
                foreach (Enemy enemy in EnemyManager.Instance.Enemys.Values)
                {
                    MessageDispatcher.SendMessage(entity, enemy, TelegramType.GameControllerLose, null, 0f);
                }
                foreach (PlayerChara chara in PlayerManager.Instance.Charas.Values)
                {
                    MessageDispatcher.SendMessage(entity, chara, TelegramType.GameControllerLose, null, 0f);
                }
                MessageDispatcher.SendMessage(entity, entity, TelegramType.GameControllerLose, null, 0f);
                return;
            }

            for (int line = 0; line < 3; line++)
            {
                if (emergenceFlgs == null)
                {
                    emergenceFlgs = new List<bool>();
                    emergenceFlgs.Add(false);
                    emergenceFlgs.Add(false);
                    emergenceFlgs.Add(false);
                }
                // Column 2 of each lane is watched. The warning shows once any enemy there has its
                // notice flag set, and hides when the column is empty.
                BattleGridManager.PositionSet positionSet = BattleGridManager.Instance.GetPositionSet(2, line);
                if (positionSet.ExistEnemyId.Count > 0)
                {
                    bool noticed = false;
                    foreach (int enemyId in positionSet.ExistEnemyId)
                    {
                        if (EnemyManager.Instance.Enemys.ContainsKey(enemyId) && EnemyManager.Instance.Enemys[enemyId].notice)
                        {
                            noticed = true;
                            break;
                        }
                    }
                    if (!emergenceFlgs[line] && noticed)
                    {
                        // The flag stores what Show and Hide return, so the animation is not
                        // restarted while it is shown.
                        emergenceFlgs[line] = entity.battleUI.ShowEnemyEmergenceAnime(line);
                    }
                }
                else if (emergenceFlgs[line])
                {
                    emergenceFlgs[line] = entity.battleUI.HideEnemyEmergenceAnime(line);
                }
            }

            // The clear flag comes from the wave-clear message. All lane warnings are hidden
            // before moving to the clear state.
            if (IsClearedWave)
            {
                for (int line = 0; line < 3; line++)
                {
                    emergenceFlgs[line] = entity.battleUI.HideEnemyEmergenceAnime(line);
                }
                entity.Fsm.ChangeState(new GameControllerClearState());
                return;
            }

            // The boss is announced once, when it reaches column 2 or beyond. bossAnnounceFlg is
            // reset each time a boss spawns.
            if (!bossAnnounceFlg && bossEnemy != null && bossEnemy.currentGameX >= 2)
            {
                BattleUtil.PlayBgm(entity.masterQuestData.battle_bgm_boss, 500);
                if (bossEnemy.vertex)
                {
                    BattleMainSceneController.GameController.AnnounceCutInBossVertexBattle.SetActive(true);
                }
                else
                {
                    BattleMainSceneController.GameController.AnnounceCutInBossBattle.SetActive(true);
                }
                bossAnnounceFlg = true;
                int questKind = entity.masterQuestData.kind;
                // Quest kind 1 and 2 each get their own sound; other kinds play none.
                if (questKind == 1)
                {
                    BattleUtil.PlaySound(DRAVILOR.Sound.SEList.battle_se_081, null);
                }
                else if (questKind == 2)
                {
                    BattleUtil.PlaySound(DRAVILOR.Sound.SEList.battle_se_082, null);
                }
                BattleMainSceneController.GameController.battleUI.BossHpInit(bossEnemy, bossAtts);
                entity.battleUI.warningCtr.Hide();
            }

            // Shows the seconds left from the expedition time limit minus the wave time played.
            entity.battleUI.UpdateTimer(entity.battleInfo.score_speed_expedition_second - GameTime.BattleWaveTime);
            ExecuteEnemyWave(entity);
            ExecuteEnemyBossWave(entity);

            bool pinch = false;
            // Pinch means an enemy stands in column 10 of any lane.
            for (int line = 0; line < 3; line++)
            {
                BattleGridManager.PositionSet positionSet = BattleGridManager.Instance.GetPositionSet(10, line);
                if (positionSet.ExistEnemyId.Count > 0)
                {
                    pinch = true;
                    break;
                }
            }
            if (pinch)
            {
                entity.battleUI.StartPinchBlink();
            }
            else
            {
                entity.battleUI.StopPinchBlink();
            }

            if (skillReadyChara != null)
            {
                entity.battleUI.ShowSkillAreaView(skillReadyChara);
            }

            if (BattleMainSceneController.GameController.GlobalState != null)
            {
                // bossSpawnType is set on Enter from the boss pop type; type 2 shows the
                // remaining time, others show the count.
                if (bossSpawnType == 2)
                {
                    entity.battleUI.UpdateBossNoticeCount(Mathf.CeilToInt(bossSpawnTime));
                }
                else
                {
                    entity.battleUI.UpdateBossNoticeCount(BattleMainSceneController.GameController.GlobalState.BossSpawnCount);
                }
            }
        }

        private void ExecuteEnemyWave(BattleMainSceneController entity)
        {
            // After the last event the timeline loops: the clock and the pointer return to the
            // start of this wave's list.
            if (NextEventPointer >= CurrentWave.Count)
            {
                enemyPopTimeCounter = 0f;
                NextEventPointer = 0;
            }

            bool waiting = false;
            // Spawns, in list order, every event whose pop_time has been reached. The loop stops
            // at the first event still in the future, so the list must be sorted by pop_time.
            while (NextEventPointer < CurrentWave.Count)
            {
                if (CurrentWave[NextEventPointer].pop_time > enemyPopTimeCounter) break;

                // When the enemy limit is reached, the remaining events wait for a later frame.
                if (entity.battleInfo.enemy_limit <= entity.enemyManager.Enemys.Count)
                {
                    waiting = true;
                    break;
                }

                WaveTimelinesData waveData = CurrentWave[NextEventPointer];
                EnemyData enemyData;
                try
                {
                    enemyData = EnemyCharaInfoAdapter.Find(waveData.enemy_id);
                }
                catch
                {
                    // An unknown enemy id shows an error dialog and ends this frame's spawning
                    // without moving the pointer.
                    BattleMainSceneController.GameController.battleUI.errorDialog.Show("ERROR", string.Format("ExecuteEnemyWave EnemyCharaInfoAdapter enemy_id={0}", waveData.enemy_id));
                    return;
                }

                int line = CurrentWave[NextEventPointer].line_num;
                // Timeline lanes 0 to 2 are remapped through this wave's shuffle; higher lane
                // numbers are used as they are.
                if (line < shuffleLines.Length)
                {
                    line = shuffleLines[line];
                }
                line = BattleGridManager.Instance.CheckGetEnemyStartPos(line);
                // -1 means no start position is free in that lane, so spawning waits.
                if (line == -1)
                {
                    waiting = true;
                    break;
                }

                long dropBoxType = waveData.drop_box_type.Value;
                // A timeline entry whose enemy was already destroyed, for example on a loop of the
                // wave, spawns with no drop box.
                if (BattleMainSceneController.GameController.GlobalState.DestroyedEnemyIds.Contains(waveData.id))
                {
                    dropBoxType = 0L;
                }
                Enemy enemy = enemyCreator.Create(enemyData, BattleGridManager.Instance.GetEnemyStartPos(line, false), waveData.element, line, waveData.battle_level, waveData.atk_level, waveData.hp_level, false, waveData.id, dropBoxType, null);
                enemy.Fsm.ChangeState(new EnemyThinkState());
                NextEventPointer++;
            }

            // The clock only advances when nothing is blocked, so the timeline pauses while the
            // field is full. prevEnemyPopGameTime always moves on, so the paused time is not added
            // later. For example, with counter 5 an event at 5.0 spawns and one at 7.0 waits.
            if (!waiting)
            {
                enemyPopTimeCounter += GameTime.BattleTime - prevEnemyPopGameTime;
            }
            prevEnemyPopGameTime = GameTime.BattleTime;
        }

        private void ExecuteEnemyBossWave(BattleMainSceneController entity)
        {
            // The boss spawns only when the count or countdown has reached zero and a boss entry
            // remains.
            if (BattleMainSceneController.GameController.GlobalState.BossSpawnCount > 0 || BossWave.Count <= 0) return;

            entity.battleUI.warningCtr.gameObject.SetActive(true);
            Debug.Log("<color=red>New</color> Boss!!!!");
            EnemyBossData bossData = BossWave[0];
            EnemyData enemyData = bossData.statuses[0].enemy;
            if (enemyData == null)
            {
                Debug.LogError("BossID Target Error: id=" + bossData.enemy_id);
                return;
            }
            // The elements of the boss statuses are stored in reverse order and passed to the boss
            // HP bar at announcement.
            bossAtts = bossData.statuses.Select(status => status.element).ToList();
            bossAtts.Reverse();
            int line = bossData.line_num;
            bossEnemy = enemyCreator.Create(enemyData, BattleGridManager.Instance.GetEnemyStartPos(line, true), bossData.statuses[0].element, line, bossData.statuses[0].battle_level, bossData.statuses[0].atk_level, bossData.statuses[0].hp_level, true, bossData.id, bossData.drop_box_type.Value, bossData.statuses);
            bossEnemy.Fsm.ChangeState(new EnemyThinkState());
            bossAnnounceFlg = false;
            // Removing the entry makes each boss entry spawn once. The list is shared, so the
            // global list shrinks too.
            BossWave.Remove(bossData);
        }

        public override void Exit(BattleMainSceneController entity)
        {
        }

        public override bool OnMessage(BattleMainSceneController entity, BattleObjectTelegram telegram)
        {
            switch (telegram.msgType)
            {
                case TelegramType.GameControllerLose:
                    entity.Fsm.ChangeState(new GameControllerLoseState());
                    return true;
                case TelegramType.GameControllerSetWaveClear:
                    // Moving the pointer to the end stops further spawns. The next Execute sees
                    // the flag and changes state before spawning. The message is ignored after
                    // giving up.
                    if (!entity.IsGiveUp)
                    {
                        NextEventPointer = CurrentWave.Count;
                        ClearFlg = true;
                    }
                    return true;
                case TelegramType.GameControllerSkillReady:
                    {
                        // A null sender cancels the current selection. With nothing selected it
                        // does nothing.
                        if (skillReadyChara != null && telegram.sender == null)
                        {
                            entity.SkillReadyCancel(skillReadyChara);
                            skillReadyChara = null;
                            return true;
                        }
                        if (telegram.sender == null) return true;

                        PlayerChara chara = telegram.sender as PlayerChara;
                        // Choosing another character cancels the previous one first. Choosing the
                        // same one again only repeats SkillReady.
                        if (chara != skillReadyChara)
                        {
                            entity.SkillReadyCancel(skillReadyChara);
                        }
                        skillReadyChara = chara;
                        entity.SkillReady(skillReadyChara);
                        return true;
                    }
                case TelegramType.GameControllerSkillUse:
                    if (skillReadyChara == null || skillReadyChara.IsDead) return true;

                    // If the selected character has no skill data, the front character of its pair
                    // is used instead.
                    if (skillReadyChara.activeSkill == null || skillReadyChara.activeSkill.info == null)
                    {
                        Debug.Log("this.skillReadyChara.Pair.PairId=" + skillReadyChara.Pair.PairId);
                        skillReadyChara = PlayerManager.Instance.Pairs[skillReadyChara.Pair.PairId].CharaFront;
                        if (skillReadyChara.activeSkill == null || skillReadyChara.activeSkill.info == null)
                        {
                            Debug.LogWarning("Active Skill is Null....");
                            return true;
                        }
                    }
                    // The skill is used only when enabled. Otherwise the selection is kept for a
                    // later use message.
                    if (skillReadyChara.EnableActiveSkill)
                    {
                        MessageDispatcher.SendMessage(null, skillReadyChara, TelegramType.PlayerCharaUseActiveSkill, null, 0f);
                        entity.SkillReadyCancel(skillReadyChara);
                        skillReadyChara = null;
                    }
                    return true;
                case TelegramType.GameControllerSkillPoint:
                    // Skill points change by the amount carried in the message.
                    entity.SkillPoint += telegram.extraMsg.skillPointDiff;
                    return true;
                default:
                    return false;
            }
        }
    }
}
