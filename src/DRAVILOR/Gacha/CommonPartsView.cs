/*
 * Fills the shared gacha header with the end time, the description and two detail buttons, and
 * shows a badge counting how many friend draws the user's friend points can pay for.
 * SetConsumeType must run for each product shown: it sets the texts and rebinds both buttons to
 * that product. The gacha detail button opens a two-tab web dialog from the product's URLs. The
 * card detail button opens the pickup card or accessory list, built from master data where it
 * exists and otherwise from the product's kind.
 */
using System;
using System.Collections.Generic;
using DRAVILOR.Data;
using DRAVILOR.UI;
using Y3.Utils;
using DRAVILOR;
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.UI;

namespace DRAVILOR.Gacha
{
    public class CommonPartsView : MonoBehaviour
    {
        [SerializeField]
        protected Text periodText; //!< 期間表示テキスト
        [SerializeField]
        protected Text description; //!< 説明文
        [SerializeField]
        protected Button gachaDetailButton; //!< ガチャ詳細ボタン
        [SerializeField]
        protected DetailView gachaDetailPrefab; //!< ガチャ詳細
        [SerializeField]
        protected Button cardDetailButton; //!< カード詳細ボタン
        [SerializeField]
        protected CounterBadge friendGachaCounter; //!< フレンドガチャ(1/200)カウンタ

        private void Start()
        {
            // Each friend draw costs 200 points, so the badge shows whole draws only: 450 points
            // gives 450 / 200 = 2.25, which floors to 2.
            friendGachaCounter.SetCount(Mathf.FloorToInt(UserManager.IData.FriendPoint.Value / 200f));
        }

        /// <summary>
        /// 金額表示、テキストを更新する
        /// </summary>
        public void SetConsumeType(GachaProductData data)
        {
            if (data != null)
            {
                description.text = data.description;
                // Shows the end time formatted as month/day hour:minute, followed by the localized
                // "until" text.
                periodText.text = UnixTime.FromUnixTime(data.end_at).ToString("MM/dd HH:mm") + ConvertUtil.ConvertToString(TextData.IDs.Until);
            }
            // Only updated when a product is given.
            if (data != null) cardDetailButton.GetComponentInChildren<ExText>().TextDataId = data.kind == Kind.First ? TextData.IDs.Gh_Top_SD_Character : TextData.IDs.Gh_Top_Accessory;
            // Clearing the listeners first keeps repeated calls from stacking handlers, so one
            // click never opens several dialogs. The handlers are still bound when data is null,
            // and both targets return early on null.
            gachaDetailButton.onClick.RemoveAllListeners();
            cardDetailButton.onClick.RemoveAllListeners();
            gachaDetailButton.onClick.AddListener(() =>
            {
                ShowDetail(data);
            });

            cardDetailButton.onClick.AddListener(() =>
            {
                ShowCardDetail(data);
            });
        }

        void ShowDetail(GachaProductData data)
        {
            // The dialog needs both tabs, so it opens only when the detail URL and the caution URL
            // are both present.
            if (data == null || String.IsNullOrEmpty(data.detail_url) || String.IsNullOrEmpty(data.caution_url))
            {
                return;
            }

            ModalObject popup = new ModalObject("Layouts/Prefabs/Modal/DoubleTabDialog");
            popup.OnInit((component, onSuccess, onFailure) =>
            {
                var dialog = component["base"].FetchComponent<DoubleTabDialog>();

                dialog.title.text = ConvertUtil.ConvertToString(TextData.IDs.Gh_UI_DetailGacha);
                dialog.cancelButton.GetComponentInChildren<ExText>().TextDataId = TextData.IDs.Close;
                dialog.cautionLabel.text = string.Empty;
                dialog.okButton.gameObject.SetActive(false);
                // The first tab loads the manual page from detail_url and the second loads the
                // notes page from caution_url, both in a 1580x600 area.
                dialog.SetUpWebview(ConvertUtil.ConvertToString(TextData.IDs.Gh_Tittle_Manual), ConvertUtil.ConvertToString(TextData.IDs.Notes), data.detail_url, data.caution_url, new Rect(0, 0, 1580, 600));

            }).ShowPopup();
        }

        /// <summary>
        /// ピックアップ対象のカード、アクセサリーの詳細を表示する
        /// </summary>
        void ShowCardDetail(GachaProductData data)
        {
            if (data == null)
            {
                return;
            }
            List<object> pickupList = null;
            MasterGachas master = MasterDataStore.GetGachas(data.id);
            // Master pickup data takes precedence. The product's own pickup_content is used only
            // when the master entry or either of its lists is missing.
            if (master != null && master.pickup_id != null && master.pickup_type != null)
            {
                // pickup_type and pickup_id are parallel lists separated by ';', and entry i of
                // each describes one item. For example, "Card;Accessory" with "101;202" yields
                // CardData(101) and then AccessoryData(202).
                string[] types = master.pickup_type.Split(';');
                string[] ids = master.pickup_id.Split(';');
                pickupList = new List<object>();
                for (int i = 0; i < types.Length; i++)
                {
                    long id = long.Parse(ids[i]);
                    if (types[i].Equals("Card"))
                    {
                        pickupList.Add(new CardData(id));
                    }
                    else if (types[i].Equals("Accessory"))
                    {
                        pickupList.Add(new AccessoryData(id));
                    }
                    else
                    {
                        // Unknown types are logged and skipped, so the list can end up shorter
                        // than the type list.
                        Debug.LogError("Not added " + types[i]);
                    }
                }

                // The first entry decides which viewer opens. The whole mixed list is passed with
                // start index 0 so the viewer can page through it. If the list is empty, nothing
                // opens.
                if (pickupList.Count > 0 && pickupList[0] is CardData)
                {
                    ModalUtil.CardOpne(pickupList[0] as CardData, pickupList, 0);
                }
                else if (pickupList.Count > 0 && pickupList[0] is AccessoryData)
                {
                    ModalUtil.AccessoryOpen(pickupList[0] as AccessoryData, false, AccessoryThumbnail.DisplayMode.List, pickupList, 0);
                }
            }
            else
            {
                // With no master pickup data, a Billing product opens a card and a Friend product
                // opens an accessory. Any other kind does nothing.
                switch (data.kind)
                {
                    case Kind.Billing:
                        ModalUtil.CardOpne(data.pickup_content.master_id);
                        break;
                    case Kind.Friend:
                        ModalUtil.AccessoryOpen(data.pickup_content.master_id);
                        break;
                }
            }
        }

        /// <summary>
        /// 詳細情報ボタンと、対象カードへのボタンをアクティブ状態かを設定する
        /// </summary>
        /// <param name="boo">アクティブかどうか</param>
        public void SetInteractive(bool boo)
        {
            // Both buttons are toggled together, so the detail links are enabled or disabled as
            // one unit.
            gachaDetailButton.interactable = boo;
            cardDetailButton.interactable = boo;
        }
    }
} //!< namespace
