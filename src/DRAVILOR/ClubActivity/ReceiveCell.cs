/*
 * Implements a list cell that shows either a pending request or a running slot. SetData(object)
 * picks a private overload by runtime type. Request data fills the text and enters Idle with the
 * cards hidden. Slot data shows two card thumbnails, stores the termination time, enters Run and
 * calls CountDown. SetReward moves a slot cell to End. Awake must run first, because it creates
 * the thumbnails.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;
using UniRx.Triggers;
using Y3.Entities;
using Y3.Utils;
using DRAVILOR.Data;
using Y3.ClubActivity;
using Y3.Data;

namespace DRAVILOR.ClubActivity
{
    /// <summary>
    /// 受注のセル
    /// </summary>
    public class ReceiveCell : ActivityBaseCell
    {
        [SerializeField]
        Text ownerNameText;

        [SerializeField]
        CardThumbnail cardThumbPrefab;

        [SerializeField]
        Transform cardContainer;

        CardThumbnail primaryCard;
        CardThumbnail secondaryCard;

        [SerializeField]
        public Graphic challengeButton;
        [SerializeField]
        public Graphic quickCompleteButton;

        void Awake()
        {
            // Both thumbnails are built once from the same prefab under cardContainer and stay
            // hidden until SetCardData activates them.
            primaryCard = Instantiate<CardThumbnail>(cardThumbPrefab, cardContainer, false);
            secondaryCard = Instantiate<CardThumbnail>(cardThumbPrefab, cardContainer, false);
            primaryCard.gameObject.SetActive(false);
            secondaryCard.gameObject.SetActive(false);

            // With scale 0.65 and x at -65 and 65, the two cards sit side by side, 130 units
            // apart, centered on the container.
            primaryCard.transform.localScale = secondaryCard.transform.localScale = new Vector3(0.65f, 0.65f);

            primaryCard.transform.localPosition = new Vector3(-65, 1);
            secondaryCard.transform.localPosition = new Vector3(65, 1);
        }

        public void SetCardData(CardData primary, CardData secondary)
        {
            primaryCard.gameObject.SetActive(true);
            secondaryCard.gameObject.SetActive(true);

            primaryCard.SetData(primary);
            secondaryCard.SetData(secondary);
        }

        /// <summary>
        /// 依頼データからチャレンジ待ちのセルを作る
        /// </summary>
        /// <param name="d"></param>
        void SetData(ClubActivityRequestData d)
        {
            ownerNameText.text = d.owner_name;
            titleText.text = d.title;
            durationTimeTxt.text = TimeUtil.ConvertRemainingTime(d.time, "HH:mm");
            deadTimeTxt.text = TimeUtil.ConvertDiffDays(d.expired_at, "日");

            // Through the SetChallengeState override, Idle hides cardContainer, so no card
            // thumbnails show for request data.
            SetChallengeState(ClubActivityConstants.ChallengeState.Idle);
            icon.sprite = ResourceUtil.GetItemSprite(d.MasterData().image_id);
        }

        /// <summary>
        /// スロットデータから結果待ちのセルを作る
        /// </summary>
        /// <param name="d"></param>
        void SetData(ClubActivityData d)
        {
            base.SetData(d);
            ownerNameText.text = d.owner_name;
            titleText.text = d.title;
            // Looks up both card ids in DataStore.CardData; state Run keeps cardContainer visible.
            SetCardData(DataStore.CardData[d.primary_user_card_id], DataStore.CardData[d.secondary_user_card_id]);

            this.terminationTime = d.termination_time;

            SetChallengeState(ClubActivityConstants.ChallengeState.Run);

            CountDown();
            icon.sprite = ResourceUtil.GetItemSprite(d.MasterData().image_id);
        }

        /// <summary>
        /// スロットデータから結果待ちのセルを作る
        /// </summary>
        /// <param name="d"></param>
        public void SetReward(ClubActivityData d)
        {
            // Unlike SetData, this neither calls base.SetData nor sets the owner name; End still
            // keeps the cards visible, and completeButton is hidden.
            titleText.text = d.title;
            SetCardData(DataStore.CardData[d.primary_user_card_id], DataStore.CardData[d.secondary_user_card_id]);

            SetChallengeState(ClubActivityConstants.ChallengeState.End);
            completeButton.gameObject.SetActive(false);
        }

        public override void SetData(object d)
        {
            base.SetData(d);
            // The typed locals make SetData(rd) and SetData(ad) bind to the private overloads,
            // since passing d itself would call this method again. If d is null or of neither
            // type, only base.SetData runs.
            ClubActivityRequestData rd = d as ClubActivityRequestData;
            ClubActivityData ad = d as ClubActivityData;

            if (rd != null)
            {
                SetData(rd);
            }
            else if (ad != null)
            {
                SetData(ad);
            }
        }

        public override void SetChallengeState(ClubActivityConstants.ChallengeState state)
        {
            // The base state handling runs first; this override only adds card visibility, shown
            // for every state except Idle.
            base.SetChallengeState(state);
            // idleの時は隠す
            bool isShowCard = state != ClubActivityConstants.ChallengeState.Idle;
            cardContainer.gameObject.SetActive(isShowCard);
        }
    }
}
