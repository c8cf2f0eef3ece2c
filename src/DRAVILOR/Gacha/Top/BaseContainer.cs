/*
 * Builds one gacha tab's banner and draw buttons from the product that the scene controller holds
 * for this container's kind. It then runs the draw flow: an optional ticket picker, a confirmation
 * dialog, an expiry check, and finally the controller's transaction request. Subclasses set `kind`
 * before Initialize runs, and the controller is looked up lazily from the scene root. The ticket
 * popup is kept in a field so that a confirmed draw can close it and so that the ticket list can
 * be filled in when the controller's asynchronous ticket fetch returns.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using biscuit.Utils;
using DRAVILOR.Data;
using DRAVILOR.UI;
using Y3.Utils;
using System.Collections.Generic;
using System;
using Y3;
using Y3.Tutorial;
using Y3.UI;

namespace DRAVILOR.Gacha.Top
{
    public class BaseContainer : MonoBehaviour
    {
        public List<GachaPlayButtonView> Buttons { get { return buttons; } }
        protected List<GachaPlayButtonView> buttons = new List<GachaPlayButtonView>();

        [SerializeField]
        protected Image mainImage; //!< ガチャバナー画像
        [SerializeField]
        protected Transform buttonContainer;  //!< ガチャ回すボタン配置場所
        [SerializeField]
        protected GachaPlayButtonView buttonsPrefabs;  //!< ガチャ回すボタンプレハブ
        [SerializeField]
        protected GachaTicketView ticketPrefab;  //!< チケット欄

        protected Kind kind = default(Kind);
        protected GachaProductData gacha; //!< ガチャ全体の情報
        protected ModalObject ticketPopup;
        GachaTopController _controller; //!< コントローラ
        protected GachaTopController controller
        {
            get
            {
                // Resolved on first use and then cached, so every access after the first reuses
                // the same scene root controller.
                if (_controller == null)
                {
                    _controller = Y3.Scene.SceneTransfer.GetSceneRootController<GachaTopController>(gameObject.scene);
                }
                return _controller;
            }
        }

        public virtual void Initialize()
        {
            gacha = controller.Gachas.Find(g => g.kind == kind);  //!< 種類ごとのガチャ
            // If the controller has no product of this kind, the method stops here, leaving the
            // existing buttons and banner unchanged.
            if (gacha == null) return;

            // Removes the buttons from any earlier call before new ones are instantiated.
            foreach (Transform trans in buttonContainer)
            {
                Destroy(trans.gameObject);
            }
            bool ticketBtnExist = false;

            // The lineup picked for the single ticket button is the first single or multi ticket
            // lineup that is currently consumable.
            Lineup consumableTicketLineup = gacha.lineups.Find(i => (i.consumption_resource_id == ConsumptionResourceId.TicketSingle || i.consumption_resource_id == ConsumptionResourceId.TicketMulti) && i.consumable);
            gacha.lineups.ForEach(i => {
                // All ticket lineups collapse into one button. For example, with an unconsumable
                // single-ticket lineup followed by a consumable multi-ticket lineup, one button is
                // created when the single lineup is reached, and it is bound to the multi lineup.
                if (i.consumption_resource_id == ConsumptionResourceId.TicketSingle || i.consumption_resource_id == ConsumptionResourceId.TicketMulti)
                {
                    if (!ticketBtnExist)
                    {
                        ticketBtnExist = true;
                        GachaPlayButtonView button = Instantiate(buttonsPrefabs, buttonContainer, false);
                        // If no ticket lineup is consumable, the button falls back to the first
                        // ticket lineup encountered.
                        var targetLineup = consumableTicketLineup == null ? i : consumableTicketLineup;
                        button.SetTicketData(targetLineup, UnixTime.FromUnixTime(gacha.end_at), TapTicketButton);
                        buttons.Add(button);
                    }
                }
                else
                {
                    // Every lineup that is not a ticket lineup gets its own button, in lineup
                    // order.
                    GachaPlayButtonView button = Instantiate(buttonsPrefabs, buttonContainer, false);
                    button.SetData(i, kind, TapButton);
                    buttons.Add(button);
                }
            });

            mainImage.sprite = SingletonMonoBehaviour<GameResourceManager>.Instance.GetGachaBannerImage(gacha.banner_id);
        }

        protected virtual void TapTicketButton() // チケット使用選択モーダル
        {
            // Opens a scroll dialog in its loading state and asks the controller for the user's
            // tickets. ShowTicket fills the list when the controller returns them.
            ticketPopup = new ModalObject("Layouts/Prefabs/Modal/ScrollViewDialog").OnInit((comps, onSuccess, onFailure) =>
            {
                var dialog = comps["base"].FetchComponent<ScrollViewDialog>();
                dialog.GetComponent<RectTransform>().sizeDelta = new Vector2(1260, 800f);
                dialog.okButton.gameObject.SetActive(false);
                dialog.cancelButton.GetComponentInChildren<ExText>().TextDataId = TextData.IDs.Close;
                dialog.attentionButton.gameObject.SetActive(false);
                dialog.scrollView.SetLayout(1, 6, 2, new Rect(-460, 110, 920, 220), new Vector2(0, 20), new RectOffset(140, 0, 20, 20));

                dialog.scrollView.SetLoading(true);

                controller.ProcessGachaTicket(ShowTicket);
            }).OnClose(() =>
            {
                // Clearing the field on close tells TapButton that there is no ticket popup left
                // to dismiss.
                ticketPopup = null;
            }).ShowPopup();
        }

        void ShowTicket(List<GachaTicketData> tickets)
        {
            // Only tickets of this container's kind are listed, and they are grouped by master_id
            // so that each ticket type appears once.
            var same = tickets.FindAll(x => x.kind_id == kind);
            var hash = new Dictionary<int, GachaTicketView.ViewModel>();
            same.ForEach(i =>
            {
                if (!hash.Keys.Contains(i.master_id))
                {
                    hash[i.master_id] = new GachaTicketView.ViewModel() { data = i, sameQuantity = 1 };
                }
                else
                {
                    // Duplicates raise the count and keep the ticket that expires earliest. For
                    // example, three tickets of master 5 expiring at 100, 50 and 200 give
                    // sameQuantity 3, with the entry expiring at 50 displayed.
                    hash[i.master_id].sameQuantity += 1;
                    if (i.expired_at < hash[i.master_id].data.expired_at)
                    {
                        hash[i.master_id].data = i;
                    }
                }
            });

            var data = hash.Values.ToList();
            var comp = ticketPopup.Components["base"].FetchComponent<ScrollViewDialog>();
            var items = comp.scrollView.Setup(data, ticketPrefab);

            items.ForEach((item) =>
            {
                // The index is copied out of the item so that each click handler maps back to its
                // own grouped entry in data.
                var i = item.DataIndex;
                var prefab = item as GachaTicketView;
                prefab.button.OnClickAsObservable().Subscribe(_ =>
                {
                    TapButton(data[i].data);
                }).AddTo(comp.gameObject);
            });

            comp.scrollView.SetLoading(false);

        }

        protected virtual void TapButton(GachaTicketData data)
        {
            // A ticket is matched to the first lineup of this product that consumes the same
            // resource, and the normal confirmation flow then runs for that lineup.
            Lineup targetLineup = gacha.lineups.Find(l => l.consumption_resource_id == data.consumption_resource_id);
            TapButton(targetLineup);
        }

        string GetConfirmMessage(Lineup data)
        {
            // Resource types not listed in the switch keep the billing confirmation text.
            TextData.IDs id = TextData.IDs.Gh_Confirm_Billing;
            switch (data.consumption_resource_id)
            {
                case ConsumptionResourceId.BillingPoint: id = TextData.IDs.Gh_Confirm_Billing; break;
                case ConsumptionResourceId.DailyBillingPoint: id = TextData.IDs.Gh_Confirm_Billing_Pay; break;
                case ConsumptionResourceId.TicketSingle: id = TextData.IDs.Gh_Confirm_Ticket_Single; break;
                case ConsumptionResourceId.TicketMulti: id = TextData.IDs.Gh_Confirm_Ticket_Multi; break;
                case ConsumptionResourceId.FriendPoint: id = TextData.IDs.Gh_Confirm_Friend; break;
            }
            // The chosen text is formatted with the cost and the number of draws.
            return TextData.Format(id, data.consumption_amount, data.lot_count);
        }

        protected virtual void TapButton(Lineup data) //!< ガチャを引くボタン使用選択モーダル
        {
            // An expired gacha shows its own notice instead of the confirmation dialog.
            if (IsGachaEndAndShowPopup()) return;

            ModalObject popup = new ModalObject("Layouts/Prefabs/Modal/GenericMsgBoxOkCancel");
            popup.OnInit((comp, OnSuccess, OnFailure) =>
            {
                comp["title"].FetchComponent<Text>().text = TextData.Get(TextData.IDs.Confirm).text;
                comp["label"].FetchComponent<Text>().text = GetConfirmMessage(data);
                comp["ok"].GetComponentInChildren<Text>().text = TextData.Get(TextData.IDs.Yes).text;
                comp["cancel"].GetComponentInChildren<Text>().text = TextData.Get(TextData.IDs.No).text;

                //チュートリアル中のみ効果のある処理
                if (TutorialRootController.Tutee)
                {
                    // During the tutorial, the controller is handed the OK button.
                    controller.SetupModalButton(comp["ok"].FetchComponent<Button>());
                }
            }).OnSuccess((comps) =>
            {
                // A draw started from the ticket picker closes that picker before the transaction
                // request is sent.
                if (ticketPopup != null)
                {
                    ticketPopup.DismissPopup();
                }
                controller.ProcessTransactionCreate(gacha.id, data);
            }).PushPopup();
        }

        bool IsGachaEndAndShowPopup()
        {
            // Draws are refused once less than one second remains before end_at.
            if (TimeUtil.GetDiffTime(gacha.end_at).TotalSeconds < 1)
            {
                var popup = new ModalObject("Layouts/Prefabs/Modal/GenericMsgBoxOk");
                popup.OnInit((comp, onSuccess, onFailure) =>
                {
                    comp["title"].FetchComponent<Text>().text = ConvertUtil.ConvertToString(TextData.IDs.Confirm);
                    comp["label"].FetchComponent<Text>().text = ConvertUtil.ConvertToString(TextData.IDs.Gh_Expire);
                }).OnSuccess((comps) =>
                {
                    // Closing the expiry notice asks the controller to fetch this kind's gacha
                    // again.
                    controller.ProcessGetGacha(kind);
                }).PushPopup();
                return true;
            }
            return false;
        }

        bool CheckCanDraw(Lineup data) //!<　足りている限りガチャ使用料金を消化できるようになっているか
        {
            int resourceValue = 0;
            UserManager.UserData userData = SingletonMonoBehaviour<UserManager>.Instance.Data;
            switch (data.consumption_resource_id)
            {
                case ConsumptionResourceId.BillingPoint: resourceValue = userData.BillingPoint.Value; break;
                // The daily billing lineup is compared against the same billing point balance as
                // the normal billing lineup.
                case ConsumptionResourceId.DailyBillingPoint: resourceValue = userData.BillingPoint.Value; break;
                // Ticket lineups leave resourceValue at 0, so they pass only when
                // consumption_amount is 0 or less.
                case ConsumptionResourceId.TicketSingle: break;
                case ConsumptionResourceId.TicketMulti: break;
                case ConsumptionResourceId.FriendPoint: resourceValue = userData.FriendPoint.Value; break;
                case ConsumptionResourceId.GameCoinPoint: resourceValue = userData.GameCoinPoint.Value; break;
            }

            if (resourceValue < data.consumption_amount)
            {
                ModalObject.Popup("Layouts/Prefabs/Modal/GenericMsgBoxOk",
                                  "リソース不足",
                                  "ガチャを回すのに必要なリソースが不足しています。",
                                  "閉じる");
                return false;
            }
            return true;
        }

        public void SetActive(bool boo)
        {
            gameObject.SetActive(boo);
        }
    }
}
