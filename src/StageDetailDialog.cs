/*
 * Fills the stage detail modal from a stage's data and master records: chapter and episode names,
 * stamina cost with normal or event styling, difficulty rating, three score rewards marked by
 * stars earned, enemy element icons, star progress and the score speed time.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Y3.Data;
using Y3.Utils;
using Y3.Entities;
using Y3.Sound;
using Y3.View;
using Y3.Constants;

/// <summary>
/// ステージ詳細ダイアログ.
/// </summary>
public class StageDetailDialog : MonoBehaviour, ModalBase
{
    /// <summary>
    /// 章.
    /// </summary>
    [SerializeField]
    private Text questStageNumber;

    /// <summary>
    /// クエスト名.
    /// </summary>
    [SerializeField]
    private Text questLabel;

    /// <summary>
    /// 報酬アイテム.
    /// </summary>
    [SerializeField]
    private RewardItem[] rewardItems;

    /// <summary>
    /// スタミナ消費数.
    /// </summary>
    [SerializeField]
    private Text staminaUse;

    /// <summary>
    /// スタミナtext画像.
    /// </summary>
    [SerializeField]
    private Text staminaType;

    /// <summary>
    /// スタミナアイコン（通常）.
    /// </summary> 
    [SerializeField]
    private GameObject normalStaminaIcon;

    /// <summary>
    /// スタミナアイコン（イベント）.
    /// </summary>
    [SerializeField]
    private GameObject eventStaminaIcon;

    /// <summary>
    /// 難易度.
    /// </summary>
    [SerializeField]
    private Text difficulty;

    /// <summary>
    /// 敵属性.
    /// </summary>
    [SerializeField]
    private ImageSwapper[] enemyElements;

    /// <summary>
    /// クエスト進行度(0:コイン(星0), 1:銀(星1), 2:金(星2), 3:クリア(星3)).
    /// </summary>
    [SerializeField]
    private ImageSwapper[] starsOverall;

    /// <summary>
    ///クエストクリア時間 
    /// </summary>
    [SerializeField]
    private Text clearTimer;

    /// <summary>
    /// ステージ情報の設定.
    /// </summary>
    /// <param name="data">ステージデータ.</param>
    /// <param name="pagenum">ページ番号.</param>
    public void SetupDialog(StageData data, int pagenum, Y3.Data.MasterChapterData masterChapterData)
    {
        Y3.Data.AbstractMasterStageData stage = data.MasterData();

        ConvertUtil.SetText(this.questStageNumber, masterChapterData.name);

        // event_type 1 switches to the event stamina label and icon; any other value uses the
        // normal ones.
        if (masterChapterData.event_type == 1)
        {
            ConvertUtil.SetText(this.staminaType, ConvertUtil.ConvertToString(TextData.IDs.EventStamina));
            eventStaminaIcon.SetActive(true);
            normalStaminaIcon.SetActive(false);
        }
        else
        {
            ConvertUtil.SetText(this.staminaType, ConvertUtil.ConvertToString(TextData.IDs.Stamina));
            eventStaminaIcon.SetActive(false);
            normalStaminaIcon.SetActive(true);
        }

        var episode = MasterDataStore.GetEpisodeData(stage.episode_id, data.clientEventFlag);
        ConvertUtil.SetText(this.questLabel, episode.name);
        ConvertUtil.SetText(this.staminaUse, stage.stamina_usage.ToString());
        ConvertUtil.SetText(this.difficulty, stage.difficulty_rating.ToString());
        // Reward k counts as received once more than k-1 stars are earned, e.g. 2 stars mark the
        // first two rewards.
        this.rewardItems[0].SetupData(stage.score_reward_1_content_id, stage.score_reward_1_item_category_id, stage.score_reward_1_quantity, data.StarCount() > 0);
        this.rewardItems[1].SetupData(stage.score_reward_2_content_id, stage.score_reward_2_item_category_id, stage.score_reward_2_quantity, data.StarCount() > 1);
        this.rewardItems[2].SetupData(stage.score_reward_3_content_id, stage.score_reward_3_item_category_id, stage.score_reward_3_quantity, data.StarCount() > 2);

        // Indexes 0 to 2 are used here, so enemyElements and rewardItems need at least three
        // entries.
        var element = new int[] { stage.element_1, stage.element_2, stage.element_3 };
        for (int i = 0; i < 3; i++)
        {
            // A negative element hides its icon; zero or above goes straight to the swapper as its
            // image index.
            ConvertUtil.SetActiveExt(this.enemyElements[i].gameObject, (element[i]) >= 0);
            if (element[i] >= 0)
            {
                this.enemyElements[i].SetIndex(element[i]); // 値は数値をそのまま渡すMasterData.といてるので
            }
        }

        // Entries below the star count get image 1 and the rest get 0, e.g. 2 stars over four
        // entries gives 1, 1, 0, 0.
        int starCount = data.StarCount();
        for (int i = 0; i < starsOverall.Length; i++)
        {
            starsOverall[i].SetIndex(i >= starCount ? 0 : 1);
        }

        // The master time is in seconds, and Hours leaves out whole days: 3725 shows as 01:02:05,
        // and 90061 shows as 01:01:01.
        TimeSpan time = TimeSpan.FromSeconds(MasterDataStore.GetScoreSpeedExpeditionTime(data.master_id, data.clientEventFlag));
        clearTimer.text = String.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
    }
}
