/*
 * Root controller of the gacha top scene. OnLoaded picks the first tab from the scene payload or a
 * restored cache. ProcessGetGacha loads the products and, during the tutorial, rewrites which
 * lineups can be played before the containers are set up. A draw posts a transaction and then puts
 * its update; only after both succeed are points reduced locally and the result applied to the
 * in-memory accessory and card stores before the animation scene loads.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using DRAVILOR.Data;
using Y3.Scene;
using Y3.Entities;
using Y3.Utils;
using Y3.Tutorial;
using Y3.Gacha;
using Y3.Data;

namespace DRAVILOR.Gacha.Top
{
    public class GachaTopController : GlobalNavSceneRootController, ICacheable
    {
        [SerializeField]
        ContainerManager rootContainer;

        public List<GachaProductData> Gachas{ get; private set;}
        GachaProductData currentProductData;
        //未チュートリアル状態で遷移してきてチュートリアルキャンセルしたあと戻るが押されたとき
        Nullable<CacheObject> restoreCache = null;

        public CacheObject Cache
        {
            get
            {
                return new CacheObject(){value = this.rootContainer.Kind};
            }
        }

        void Start()
        {
            if (this.gameObject.scene.name != "App/Scenes/Gacha/GachaScene")
            {
                SceneTransfer.LoadSceneSingle("App/Scenes/StartScene");
            }
        }

        internal override void OnLoaded(object data = null)
        {
            base.OnLoaded(data);
            if (data != null)
            {
                // The payload is matched by its string form, ignoring case: a Friend value, the
                // string "friend", or a tutorial payload whose data prints as friend opens the
                // Friend tab; anything else falls through to the cache check.
                string kind = data.ToString();
                if (data is TutorialSendData)
                {
                    kind = GetSendData(data);
                }
                if (kind.ToLower() == Kind.Friend.ToString().ToLower())
                {
                    ProcessGetGacha(Kind.Friend);
                    return;
                }
            }

            // A payload naming Friend takes precedence over the cache; with no match in either,
            // Billing opens.
            if (restoreCache != null)
            {
                if ((int)restoreCache.Value.value == (int)Kind.Friend)
                {
                    ProcessGetGacha(Kind.Friend);
                    return;
                }
            }
            ProcessGetGacha(Kind.Billing);
        }

        public void OnRestore(CacheObject cache)
        {
            restoreCache = cache;
        }

        /// <summary>
        /// ガチャ情報の取得
        /// </summary>
        internal void ProcessGetGacha(Kind kind)
        {
            // The container shows before the request; Setup, which hides loading and needs Gachas
            // assigned first, runs only when the request succeeds.
            rootContainer.Prepeare(kind);
            GachaEntity.Request req = new GachaEntity.Request();
            BaseEntity<GachaEntity>.Get(req, data =>
            {
                this.Gachas = data.gachas;
                if (TutorialRootController.Tutee)
                {
                    this.Gachas = GetTutorialData(data.gachas);
                }
                rootContainer.Setup(kind);

            }, ApiErrorCallback, ApiTimeoutCallback);
        }

        /// <summary>
        /// チケットデータ取得
        /// </summary>
        /// <param name="onSuccess"></param>
        internal void ProcessGachaTicket(Action<List<GachaTicketData>> onSuccess)
        {
            // The ticket list is forwarded as is; on error or timeout the shared handlers run and
            // onSuccess is not called.
            BaseEntity<GachaTicketEntity>.Get(obj =>
            {
                onSuccess(obj.gacha_tickets);
            }, ApiErrorCallback, ApiTimeoutCallback);
        }

        /// <summary>
        /// ガチャ実行
        /// </summary>
        internal void ProcessTransactionCreate(long gachaid, Lineup data)
        {
            // Outside the tutorial, a draw makes two requests. The POST creates a transaction from
            // the gacha id, lineup id and lot count, and the gacha_id and transaction id it
            // returns address the PUT that yields the result.
            if (!TutorialRootController.Tutee)
            {
                LoadingManager.Instance.Show();
                BaseEntity<GachaTransactionCreateEntity>.Post(new GachaTransactionCreateEntity.Request(gachaid, data.id, data.lot_count), t =>
                {
                    BaseEntity<GachaTransactionUpdateEntity>.Put(new GachaTransactionUpdateEntity.Request(t.transaction.gacha_id, data.id, t.transaction.id), d =>
                    {
                        // Hide is only reached when both requests succeed, and only then are
                        // points deducted locally.
                        LoadingManager.Instance.Hide();
                        ConsumeValue(data);
                        OnCompleteGachaDraw(d);
                    }, ApiErrorCallback, ApiTimeoutCallback);
                }, ApiErrorCallback, ApiTimeoutCallback);
            }
            else
            {
                // Tutorial draws send nothing and use a fixed result, but still deduct the
                // lineup's cost locally.
                ConsumeValue(data);
                OnCompleteGachaDraw(TutorialData.GachaResult);
            }
        }

        /// <summary>
        /// ビリングpt取得
        /// </summary>
        public void UpdateBillingPt(Action<IABItemStatsEntity> onSuccess)
        {
            BaseEntity<IABItemStatsEntity>.Get(obj =>
            {
                onSuccess(obj);
            }, ApiErrorCallback, ApiTimeoutCallback);
        }

        void OnCompleteGachaDraw(GachaTransactionUpdateEntity result)
        {
            GachaResultData data = new GachaResultData();
            data.animation = result.gacha_results.animation;
            data.items = result.gacha_results.items;
            data.kind = rootContainer.Kind;
            data.accessory_data = new Dictionary<long, AccessoryDiff>();

            foreach (var item in result.gacha_results.items)
            {
                // Items with category id 2 are merged into the in-memory accessory store, and
                // accessory_data records each one's quantity before and after this draw.
                if (item.item_category_id == 2)
                {
                    if (DataStore.AccessoryData.ContainsKey(item.id))
                    {
                        var diff = new AccessoryDiff(null, null);
                        // A repeated id reuses its diff, so before stays the pre-draw copy while
                        // after reflects every copy: owning 3 and drawing the same one twice gives
                        // before 3, after 5.
                        if (data.accessory_data.ContainsKey(item.id))
                        {
                            diff = data.accessory_data[item.id];
                        }
                        else
                        {
                            diff.before = DataStore.AccessoryData[item.id].Clone();
                        }
                        DataStore.AccessoryData[item.id].quantity += 1;
                        diff.after = DataStore.AccessoryData[item.id].Clone();
                        data.accessory_data[item.id] = diff;
                    }
                    else
                    {
                        // An accessory not yet stored is added with quantity 0, and its diff uses
                        // that zero-quantity object as both before and after. A repeat of the same
                        // id later in this result takes the branch above and raises the stored
                        // quantity by one.
                        var accessoryData = new AccessoryData(item.id, item.master_id);
                        accessoryData.quantity = 0; // これをやらないと初期値で所持数が増算されてしまう
                        DataStore.AccessoryData.Add(item.id, accessoryData.Clone());
                        data.accessory_data.Add(item.id, new AccessoryDiff(accessoryData, accessoryData));
                    }
                }
            }

            var updateCards = new Dictionary<long, CompositionCardData>();
            if (result.gacha_results.update_cards != null)
            {
                foreach (var card in result.gacha_results.update_cards)
                {
                    // For a card not held yet, before is a new CardData built with -1 as its third
                    // argument; otherwise it is the stored instance, read before the store is
                    // overwritten with the server's card.
                    updateCards[card.id] = new CompositionCardData
                    {
                        before = DataStore.CardData.ContainsKey(card.id) == false ? new CardData(card.id, card.master_id, -1) : DataStore.CardData[card.id],
                        after = card
                    };
                    DataStore.CardData[card.id] = card;  // 更新後の値をメモリに上書きしておく
                }
            }
            // Receives an empty map when the result has no update_cards.
            CardAutoCombineController.SetData(updateCards);

            SceneTransfer.LoadSceneSingle("App/Scenes/Gacha/GachaAnimation", null, data);
        }

        void ConsumeValue(Lineup data)
        {
            //データ消費
            switch (data.consumption_resource_id)
            {
                case ConsumptionResourceId.BillingPoint:
                    UserManager.Instance.Data.BillingPoint.Value -= data.consumption_amount;
                    break;
                case ConsumptionResourceId.FriendPoint:
                    UserManager.Instance.Data.FriendPoint.Value -= data.consumption_amount;
                    break;
                case ConsumptionResourceId.GameCoinPoint:
                    UserManager.Instance.Data.GameCoinPoint.Value -= data.consumption_amount;
                    break;
            }
        }

        /// <summary>
        /// チュートリアル用セットアップ(各種ボタンを強制非活性にする)
        /// </summary>
        public void SetupTutorial()
        {

            TutorialRootController.Instance.ProcessUpdateState(TutorialState.Gacha);
            rootContainer.SetTutorial();

            // One frame later, the Friend single-draw button is taken out of its grid layout and
            // given the tutorial highlight.
            Observable.TimerFrame(1).Subscribe(_ =>
            {
                var obj = rootContainer.GetSingleButton().gameObject;

                //一部シーンと配置調整が異なるのでレイアウトを切る
                obj.transform.parent.GetComponent<GridLayoutGroup>().enabled = false;

                var tutorial = this.transform.GetOrAddComponent<TutorialCommonUIObject>();
                tutorial.Show(obj);
            });
        }

        /// <summary>
        /// データをチュートリアルとして書き換える
        /// </summary>
        /// <param name="gachas"></param>
        List<GachaProductData> GetTutorialData(List<GachaProductData> gachas)
        {
            // All is used only to visit every lineup: the lambda always returns true, so it never
            // stops early. Every Billing lineup becomes non-consumable, which the play button
            // turns into the alert dialog instead of a draw.
            gachas.Where(data => data.kind == Kind.Billing).SelectMany(productData => productData.lineups).All(lineup =>
            {
                lineup.consumable = false;
                return true;
            });

            // Friend lineups with lot_count 1 become playable; other Friend lineups keep the
            // server's value.
            gachas.Where(data => data.kind == Kind.Friend).SelectMany(productData => productData.lineups).
            Where(lineup => lineup.lot_count == 1).All(lineup =>
            {
                lineup.consumable = true;
                return true;
            });

            return gachas;
        }

        public void SetupModalButton(Button button)
        {
            var tutorial = this.transform.GetOrAddComponent<TutorialCommonUIObject>();
            tutorial.SetupModalButton(button);
        }

        string GetSendData(object data)
        {
            // Stays empty when the tutorial payload has no data; that matches no kind, so OnLoaded
            // falls through to the cache or Billing.
            string result = string.Empty;
            var tutorialData = (TutorialSendData)data;
            if (tutorialData.data != null)
            {
                result = tutorialData.data.ToString();
            }
            return result;
        }

    }

}
