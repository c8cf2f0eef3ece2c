/*
 * Drives the stage clear modal in two modes. SetupData shows item rewards: it picks one of three
 * reward sets by clear type, drops empty entries and fills the ClearRewardItem slots in order.
 * SetupDataStage instead names the newly reached stage with its difficulty. Both write the chapter
 * and episode header and switch between the clear and max-star texts.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Y3.Data;
using Y3.Utils;
using Y3.Entities;
using Y3.Sound;
using Y3;
using System.Linq;
using System.Collections.Generic;
using UniRx;
using System;
using DRAVILOR.Sound;

/// <summary>
/// ステージクリアダイアログ.
/// </summary>
public class StageClearDialog : MonoBehaviour, ModalBase
{
    /// <summary>
    /// 章.
    /// </summary>
    [SerializeField]
    private Text chapterNumber;

    /// <summary>
    /// 章名.
    /// </summary>
    [SerializeField]
    private Text chapterName;

    /// <summary>
    /// ステージ報酬.
    /// </summary>
    [SerializeField]
    private GameObject stageComponent;

    /// <summary>
    /// アイテム報酬.
    /// </summary>
    [SerializeField]
    private GameObject itemComponent;

    /// <summary>
    /// ステージのクリアテキスト.
    /// </summary>
    [SerializeField]
    private GameObject stageClearText;

    /// <summary>
    /// 最大星クリアのテキスト.
    /// </summary>
    [SerializeField]
    private GameObject maxStarClearText;

    /// <summary>
    /// 報酬.
    /// </summary>
    [SerializeField]
    private ClearRewardItem stageReward;

    /// <summary>
    /// 報酬.
    /// </summary>
    [SerializeField]
    private ClearRewardItem[] itemReward;

    /// <summary>
    /// SDキャラ用.
    /// </summary>
    [SerializeField]
    private RectTransform character;

    /// <summary>
    /// 初期化.
    /// </summary>
    public void Start()
    {
        // Runs when the dialog starts: a happy SD character is spawned in its slot and a sound
        // plays.
        var sdOBJ = EffectCreator.CreateSDCharacter(character, false);
        sdOBJ.SetHappy();
        Conductor.PlaySE(SEList.system_se_005);
    }

    /// <summary>
    /// StageClear and QuestFinished both show the clear text; MaxStarClear shows the max-star text.
    /// </summary>
    public enum ClearType
    {
        StageClear,
        MaxStarClear,
        QuestFinished,
    }

    public List<Tuple<long, ItemCategory, int>> SetupData(StageData q, ClearType cleartype)
    {
        List<Tuple<long, ItemCategory, int>> rewardData = new List<Tuple<long, ItemCategory, int>>();
        stageClearText.SetActive(cleartype == ClearType.QuestFinished || cleartype == ClearType.StageClear);
        maxStarClearText.SetActive(cleartype == ClearType.MaxStarClear);

        stageComponent.SetActive(false);
        itemComponent.SetActive(true);
        // The stage's event flag picks event or normal master tables; chapter_id must be set,
        // since .Value throws on null.
        var episode = MasterDataStore.GetEpisodeData(q.MasterData().episode_id, q.clientEventFlag);
        MasterChapterData chapter = MasterDataStore.GetChapterData(episode.chapter_id.Value, q.clientEventFlag);
        ConvertUtil.SetText(chapterNumber, chapter.name);
        ConvertUtil.SetText(chapterName, episode.name);

        var rewards = new List<Tuple<long, ItemCategory, int>>();
        // StageClear uses the stage's finished rewards, MaxStarClear uses the completion rewards
        // for this episode and difficulty, and anything else uses the stage's score rewards.
        if (cleartype == ClearType.StageClear)
        {
            var cmd = q.MasterData();
            rewards.Add(Tuple.Create(cmd.finished_reward_1_content_id, (ItemCategory)cmd.finished_reward_1_item_category_id, cmd.finished_reward_1_quantity));
            rewards.Add(Tuple.Create(cmd.finished_reward_2_content_id, (ItemCategory)cmd.finished_reward_2_item_category_id, cmd.finished_reward_2_quantity));
            rewards.Add(Tuple.Create(cmd.finished_reward_3_content_id, (ItemCategory)cmd.finished_reward_3_item_category_id, cmd.finished_reward_3_quantity));
        }
        else if (cleartype == ClearType.MaxStarClear)
        {
            var maxStarReward = MasterDataStore.GetChapterDifficult(q.MasterData().episode_id, q.MasterData().difficulty, q.clientEventFlag);

            rewards.Add(Tuple.Create(maxStarReward.score_completed_reward_1_content_id, (ItemCategory)maxStarReward.score_completed_reward_1_item_category_id, maxStarReward.score_completed_reward_1_quantity));
            rewards.Add(Tuple.Create(maxStarReward.score_completed_reward_2_content_id, (ItemCategory)maxStarReward.score_completed_reward_2_item_category_id, maxStarReward.score_completed_reward_2_quantity));
            rewards.Add(Tuple.Create(maxStarReward.score_completed_reward_3_content_id, (ItemCategory)maxStarReward.score_completed_reward_3_item_category_id, maxStarReward.score_completed_reward_3_quantity));
        }
        else
        {
            var srcRewards = q.MasterData();
            rewards.Add(Tuple.Create(srcRewards.score_reward_1_content_id, (ItemCategory)srcRewards.score_reward_1_item_category_id, srcRewards.score_reward_1_quantity));
            rewards.Add(Tuple.Create(srcRewards.score_reward_2_content_id, (ItemCategory)srcRewards.score_reward_2_item_category_id, srcRewards.score_reward_2_quantity));
            rewards.Add(Tuple.Create(srcRewards.score_reward_3_content_id, (ItemCategory)srcRewards.score_reward_3_item_category_id, srcRewards.score_reward_3_quantity));
        }

        // A zero content id marks an empty entry, e.g. ids (12, 0, 40) leave two rewards.
        rewards.RemoveAll((obj) =>
        {
            return obj.Item1 == 0;
        });

        // Slots beyond the remaining rewards get a zero-id placeholder and are hidden.
        var rs = new Queue<Tuple<long, ItemCategory, int>>(rewards);
        Tuple<long, ItemCategory, int> dummy = Tuple.Create(0L, ItemCategory.None, 0);
        for (int i = 0; i < itemReward.Length; i++)
        {
            var copy = itemReward[i];
            var r = rs.Count > 0 ? rs.Dequeue() : dummy;

            // コピー先のアクティブステータスを設定
            copy.gameObject.SetActive(r.Item1 != 0);
            if (r.Item1 == 0)
            {
                continue;
            }
            // rewards[i] is the same tuple as r here, since the queue yields the list in order.
            copy.SetupItem(rewards[i]);
            rewardData.Add(rewards[i]);
        }

        // Callers get null rather than an empty list when every entry was empty.
        return rewardData.Count <= 0 ? null : rewardData;
    }

    /// <summary>
    /// The header comes from the previous stage's episode and chapter, while the reward row names
    /// the next stage's chapter, episode and difficulty.
    /// </summary>
    public void SetupDataStage(AbstractMasterStageData prev, AbstractMasterStageData q, ClearType cleartype, bool isEvent)//前のステージ、今のステージ、クリアタイプ
    {
        stageClearText.SetActive(cleartype == ClearType.QuestFinished || cleartype == ClearType.StageClear);
        maxStarClearText.SetActive(cleartype == ClearType.MaxStarClear);

        this.stageComponent.SetActive(true);
        this.itemComponent.SetActive(false);
        var episode = MasterDataStore.GetEpisodeData(prev.episode_id, isEvent);
        var chapter = MasterDataStore.GetChapterData(episode.chapter_id.Value, isEvent);
        ConvertUtil.SetText(this.chapterNumber, chapter.name);
        ConvertUtil.SetText(this.chapterName, episode.name);
        // Difficulty 1 shows the Hard label, 2 the Extra Hard label and any other value Normal,
        // appended in parentheses after the episode name.
        var d = ConvertUtil.ConvertToString(TextData.IDs.Stage_Difficulty_Normal);
        if (q.difficulty == 1) d = ConvertUtil.ConvertToString(TextData.IDs.Stage_Difficulty_Hard);
        if (q.difficulty == 2) d = ConvertUtil.ConvertToString(TextData.IDs.Stage_Difficulty_ExtraHard);
        var se = MasterDataStore.GetEpisodeData(q.episode_id, isEvent);
        var sc = MasterDataStore.GetChapterData(se.chapter_id.Value, isEvent);
        this.stageReward.Setup(sc.name, string.Format("{0} ({1})", se.name, d));
    }
}
