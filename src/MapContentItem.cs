/*
 * Lays out the stage buttons of one episode at one difficulty on the stage select map and works
 * out which difficulty tabs are open. Setup walks the stage link chain through
 * SelectStagePage.FindNextQuestInLinkFirstOrDefault, creates and positions a QuestComponent per
 * stage, registers it in the caller's dictionary and moves the caller's start and last points by
 * reference. Star totals and tab flags stay on the item for StaCounter and GetDifficultyFlag to
 * read after Setup.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Y3;
using Y3.Data;
using Y3.Sound;
using Y3.Utils;
using Y3.Entities;
using DRAVILOR.Sound;

/// <summary>
/// ステージ選択画面用アイテム.
/// </summary>
public class MapContentItem : MonoBehaviour
{
    /// <summary>
    /// グリッドアイテム.
    /// </summary>
    [SerializeField] private RectTransform gridItem;

    /// <summary>
    /// テキストメッセージ.
    /// </summary>
    [SerializeField] private Text text;

    /// <summary>
    /// Stars earned and stars available across the stages placed by the last Setup; both are reset
    /// at its start.
    /// </summary>
    private int currentStar;
    private int totalStar;
    private bool[] difficultyButtonFlag = new bool[3] { false, false, false };

    /// <summary>
    /// Gives (earned, available); e.g. two battle stages with 4 stars earned give (4, 6), since
    /// each battle or boss stage adds 3 available.
    /// </summary>
    public Tuple<int, int> StaCounter
    {
        get { return Tuple.Create(currentStar, totalStar); }
    }

    /// <summary>
    /// Returns the array itself, so a caller that writes to it changes this item's flags.
    /// </summary>
    public bool[] GetDifficultyFlag()
    {
        return difficultyButtonFlag;
    }

    /// <summary>
    /// セットアップ.
    /// </summary>
    /// <param name="chapter">クエストデータ.</param>
    /// <param name="difficulty">難易度.</param>
    /// <param name="questComponentDic">配置されたステージオブジェクトのディクショナリ</param>
    /// <param name="startPoint">タップ可能なステージの開始点(ここから並びを刻める)</param>
    /// <param name="lastPoint">タップ可能なステージの最終点(せっきまで刻んだ並びの終わり)</param>
    /// <param name="buttonOnClickAction">ボタンコールバック.</param>
    public void Setup(EpisodeNode chapter, int difficulty,
        ref Dictionary<long, QuestComponent> questComponentDic,
        ref long startPoint,
        ref long lastPoint,
        System.Action<StageData> buttonOnClickAction)
    {
        var bFirst = true;
        this.currentStar = 0;
        this.totalStar = 0;

        Y3.Data.AbstractMasterEpisodeData masterEpisodeData = chapter.Data.MasterData();
        Y3.Data.AbstractMasterStageData stageMasterData = masterEpisodeData.Header;

        int maxCount = 0;

        // 解放フラグ
        var indexCheckFlag = new bool[] { true, chapter.Stages.Values.Count(arg => arg.Data.MasterData().difficulty == 2) > 0, chapter.Stages.Values.Count(arg => arg.Data.MasterData().difficulty == 3) > 0 };
        // A slot starts as set in indexCheckFlag and is cleared by any non-TreeBattle stage of
        // that index that is locked, unfinished or fails HasMaxStartCount.
        foreach (var data in chapter.Stages.Values)
        {
            var master = data.Data.MasterData();
            // 特別クエスト(TreeBattle)以外なら
            if (master.QuestType != StoryConstants.StoryType.TreeBattle)
            {
                if (data.Data.locked || !data.Data.finish || !data.Data.HasMaxStartCount())
                {
                    indexCheckFlag[master.difficulty] = false;
                }
            }
        }

        // normal
        this.difficultyButtonFlag[0] = true;

        // hard
        this.difficultyButtonFlag[1] = indexCheckFlag[0];

        // extreme
        this.difficultyButtonFlag[2] = indexCheckFlag[1];

        // When the header stage is not at the requested difficulty, the walk starts from the first
        // linked stage that is.
        if (stageMasterData.difficulty != difficulty)
        {
            stageMasterData = SelectStagePage.FindNextQuestInLinkFirstOrDefault(stageMasterData, chapter.Data.id, difficulty, masterEpisodeData.chapter_id, true);
        }
        bool lateral = false;
        bool hasStage = false;
        while (stageMasterData != null)
        {
            // Breaks on the 100th pass, skipped stages included, so a chain that links back on
            // itself cannot loop forever.
            if (++maxCount >= 100)
            {
                break;
            }
            // A closed difficulty tab places nothing, which leaves the message text visible.
            if (!this.difficultyButtonFlag[difficulty])
            {
                break;
            }

            if (stageMasterData.difficulty != difficulty)
            {
                stageMasterData = SelectStagePage.FindNextQuestInLinkFirstOrDefault(stageMasterData, chapter.Data.id, difficulty, null, false);
                if (stageMasterData == null)
                {
                    // A null here ends the loop through the while condition.
                    continue;
                }
            }

            Y3.Data.StageNode qdata = null;
            // A stage missing from this chapter's Stages is skipped by moving on to the next
            // linked stage.
            if (!chapter.Stages.TryGetValue(stageMasterData.id, out qdata))
            {
                if (qdata == null || qdata.Data == null)
                {
                    stageMasterData = SelectStagePage.FindNextQuestInLinkFirstOrDefault(stageMasterData, chapter.Data.id, difficulty, null, false);
                    continue;
                }
                stageMasterData = SelectStagePage.FindNextQuestInLinkFirstOrDefault(stageMasterData, chapter.Data.id, difficulty, null, false);
                if (stageMasterData == null)
                {
                    continue;
                }
            }

            long nodeID = stageMasterData.id;
            Y3.Data.AbstractMasterStageData qmaster = stageMasterData;
            var tmp = QuestComponent.CreateItem(this.transform as RectTransform);
            // Dictionary.Add throws if this id is already registered, so the dictionary must not
            // already hold these stages.
            questComponentDic.Add(nodeID, tmp.GetComponent<QuestComponent>());

            var bDebug = false;
            // 獲得スターカウント計算
            this.currentStar += qdata.Data.StarCount();
            // 最大獲得スター数の計算
            if (qmaster.QuestType == StoryConstants.StoryType.Boss || qmaster.QuestType == StoryConstants.StoryType.Battle)
            {
                this.totalStar += 3;
            }

            // A negative startPoint means nothing has been placed yet; the first placed stage
            // seeds both points.
            if (startPoint < 0)
            {
                startPoint = lastPoint = nodeID;
            }

            // Only the first placed stage is flagged as the starting point.
            if (!lateral)
            {
                lateral = true;
                questComponentDic[nodeID].IsStartingPoint = true;
            }
            else
            {
                questComponentDic[nodeID].IsStartingPoint = false;
            }

            // The next stage is searched by chapter, not episode, so the link id passed below can
            // point into the next episode.
            AbstractMasterStageData nextMasterData = SelectStagePage.FindNextQuestInLinkFirstOrDefault(stageMasterData, null, difficulty, masterEpisodeData.chapter_id, false);
            if (!qdata.Data.locked)
            {
                // lastPoint ends at the last unlocked stage in chain order.
                lastPoint = nodeID;
            }
            long[] linkId = nextMasterData == null ? null : new long[] { nextMasterData.id };
            tmp.GetComponent<QuestComponent>().SetupWithData(qmaster, qdata.Data, linkId, bDebug);
            var pos = stageMasterData.Position();
            tmp.localPosition = Vector3.zero;

            // Each grid unit is 37.5 UI units and grid y grows downward; e.g. position (2, 1)
            // lands at (75, -37.5) from gridItem, plus the line offset.
            tmp.anchoredPosition = new Vector2(pos.x * 37.5f + gridItem.anchoredPosition.x, -pos.y * 37.5f + gridItem.anchoredPosition.y) + SelectStagePage.StageComponentOffsetForLine;

            var quest_button = tmp.GetComponent<Button>();
            // Locked stages get no click handler; AddTo ties the subscription to the created
            // object, so it is disposed with it.
            if (!qdata.Data.locked)
            {
                quest_button
                .OnClickAsObservable()
                .Subscribe(_ =>
                {
                    Conductor.PlaySE(SEList.system_se_common_button);
                    buttonOnClickAction.Invoke(qdata.Data);
                })
                .AddTo(tmp);
            }

            // Cutting the chain at an episode boundary ends the walk after this episode's last
            // stage.
            if (nextMasterData != null && nextMasterData.episode_id != stageMasterData.episode_id)
            {
                nextMasterData = null;
            }
            stageMasterData = nextMasterData;
            hasStage |= bFirst;
        }

        // The message shows only when no stage was placed.
        this.text.gameObject.SetActive(!hasStage);

        // 表示切り替え
        if (difficulty == 2)
        {
            // 玉本だった場合
            this.text.text = TextData.Get(TextData.IDs.Stage_Episord_NoRelease).text;
        }
        else
        {
            this.text.text = TextData.Get(TextData.IDs.Stage_Episord_Unlock).text;
        }
    }
}
