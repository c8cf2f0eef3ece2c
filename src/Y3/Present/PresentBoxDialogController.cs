/*
 * Shows a two-tab modal listing pending presents and present history, and lets the player receive
 * presents one at a time or all at once. ShowPopup builds the modal. Turning on the left tab runs
 * ShowPresent and then ReloadPresent, and the right tab runs ShowHistory and then ReloadHistory;
 * each clears the scroll view, fetches from the server and passes the list to SetPresentNode.
 * After a receive, StoreData updates local caches, AppearRecieves shows result modals, the home
 * badge is refreshed and the list is reloaded. The callbacks share doubleTabDialog, which is set
 * inside the modal's init callback, so the other methods depend on Init having built the dialog
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Y3.Entities;
using Y3.Data;
using Y3.Home;
using Y3.UI;
using Y3.Utils;

namespace Y3.Present
{
    public class PresentBoxDialogController : Y3.View.BaseView
    {
        /// <summary>
        /// Loaded in Init and used as the node template that the recycle scroll view builds each
        /// row from.
        /// </summary>
        private const string NodePrefabPath = "Layouts/Prefabs/PresentBox/PresentBoxNode";
        private const string EmptyTextContainerPrefabName = "Layouts/Prefabs/PresentBox/EmptyTextContainer";
        [SerializeField]
        private HomeSceneRootController home;
        /// <summary>
        /// The first tab-change event after Init plays no sound; Init resets this to true every
        /// time the dialog opens.
        /// </summary>
        private bool isFirstSE = true;
        private PresentBoxNodeView presentBoxNode;
        private DoubleTabDialog doubleTabDialog;
        /// <summary>
        /// Presents held back because receiving them would exceed box capacity; rebuilt by
        /// PrepareRequest, replaced with an empty list by the bulk path, and read by
        /// AppearRecieves.
        /// </summary>
        private List<PresentData> notReceiveList;
        /// <summary>
        /// Set to null when the modal closes, so the API error handlers only dismiss it while it is
        /// still open.
        /// </summary>
        private ModalObject presentModal;

        public PresentBoxDialogController()
        {
        }

        public void ShowPopup()
        {
            this.Init();
        }

        private void PlayButtonSE()
        {
            if (!this.isFirstSE)
            {
                Y3.Sound.Conductor.PlaySE(DRAVILOR.Sound.SEList.system_se_common_button, null);
            }
            this.isFirstSE = false;
        }

        /// <summary>
        /// Resets the sound flag, loads the node prefab, then creates the modal; the init callback
        /// wires the tabs and configures the scroll view.
        /// </summary>
        private void Init()
        {
            this.isFirstSE = true;
            this.presentBoxNode = UnityEngine.Resources.Load<PresentBoxNodeView>(NodePrefabPath);
            this.presentModal = new ModalObject("Layouts/Prefabs/Modal/DoubleTabDialog");
            this.presentModal.OnInit((component, OnSuccess, OnFailure) =>
            {
                this.doubleTabDialog = component["base"].FetchComponent<DoubleTabDialog>();
                this.doubleTabDialog.title.TextDataId = TextData.IDs.Present;
                this.doubleTabDialog.okButton.GetComponentInChildren<Text>().text = ConvertUtil.ConvertToString(TextData.IDs.Present_All_Receive);
                // Set to None on the ok ("receive all") button before it is shown.
                this.doubleTabDialog.okButton.GetComponent<ModalComponent>().ComponentDismiss = ModalComponent.ComponentDissmissEnum.None;
                this.doubleTabDialog.okButton.gameObject.SetActive(true);
                this.doubleTabDialog.cancelButton.GetComponentInChildren<ExText>().TextDataId = TextData.IDs.Close;
                this.doubleTabDialog.emptyCautionLabel.text = TextData.Get(TextData.IDs.Present_List_Message_Nothing).text;
                this.doubleTabDialog.cautionLabel.text = TextData.Get(TextData.IDs.Present_List_Message).text;

                // Where(x == true) reacts only to the toggle turning on, so switching tabs
                // triggers one reload rather than also firing for the tab turning off.
                this.doubleTabDialog.leftButton.OnValueChangedAsObservable().Where(x => x == true).Subscribe(x =>
                {
                    this.PlayButtonSE();
                    this.ShowPresent();
                });
                this.doubleTabDialog.rightButton.OnValueChangedAsObservable().Where(x => x == true).Subscribe(x =>
                {
                    this.PlayButtonSE();
                    this.ShowHistory();
                });

                var scrollview = this.doubleTabDialog.GetRecycleScrollView();
                this.doubleTabDialog.SetUp(ConvertUtil.ConvertToString(TextData.IDs.Present_List), ConvertUtil.ConvertToString(TextData.IDs.Present_History), scrollview.transform);
                // Fixed layout for the present rows, keeping the scroll view's existing spacing.
                scrollview.SetLayout(1, 10, 2, new Rect(-754f, 104f, 1508f, 208f), scrollview.Spacing, new RectOffset(25, 25, 0, 0));

            }).OnClose(() =>
            {
                // Cleared so that ApiErrorCallback and ApiTimeoutCallback skip dismissing a modal
                // that is already closed.
                this.presentModal = null;

            }).ShowPopup();
        }

        private void ShowPresent()
        {
            this.doubleTabDialog.emptyCautionLabel.text = TextData.Get(TextData.IDs.Present_List_Message_Nothing).text;
            // Kept hidden until the fetch completes; SetPresentNode then shows it only when the
            // list is empty.
            this.doubleTabDialog.emptyCautionLabel.gameObject.SetActive(false);
            this.doubleTabDialog.cautionLabel.text = TextData.Get(TextData.IDs.Present_List_Message).text;
            this.doubleTabDialog.okButton.gameObject.SetActive(true);

            this.ReloadPresent();
        }

        private void ShowHistory()
        {
            this.doubleTabDialog.emptyCautionLabel.text = TextData.Get(TextData.IDs.Present_History_Message_Nothing).text;
            this.doubleTabDialog.emptyCautionLabel.gameObject.SetActive(false);
            this.doubleTabDialog.cautionLabel.text = TextData.Get(TextData.IDs.Present_History_Message).text;
            // History entries cannot be received, so the bulk-receive button is hidden on this
            // tab.
            this.doubleTabDialog.okButton.gameObject.SetActive(false);

            this.ReloadHistory();
        }

        private void ReloadPresent()
        {
            this.doubleTabDialog.GetRecycleScrollView().RemoveAllItems();
            // Removing old listeners first means each reload leaves exactly one bulk-receive
            // handler, instead of stacking one per reload.
            this.doubleTabDialog.okButton.onClick.RemoveAllListeners();
            this.doubleTabDialog.loading.SetLoading(true);
            BaseEntity<PresentsEntity>.Get(response =>
            {
                this.doubleTabDialog.loading.SetLoading(false);
                var gifts = response.gifts;
                this.SetPresentNode(gifts);
                // Card gifts are excluded, so the button is enabled only when at least one
                // non-card gift exists; for example, a list of three card gifts leaves it
                // disabled.
                var enableGifts = gifts.FindAll(x => x.item_category_id != ItemCategory.Card);
                this.doubleTabDialog.okButton.interactable = enableGifts.Count > 0;
                this.doubleTabDialog.okButton.onClick.AddListener(() =>
                {
                    Y3.Sound.Conductor.PlaySE(DRAVILOR.Sound.SEList.system_se_common_button, null);
                    // Disabled right after the tap to block a second post; the ReloadPresent that
                    // follows the response sets it again from the new list.
                    this.doubleTabDialog.okButton.interactable = false;

                    BaseEntity<PresentBulkEntity>.Post(new EntityRequest(), result =>
                    {
                        Debug.Log("here");
                        var rev = result.gifts;
                        // The bulk path skips PrepareRequest's capacity check, so the held-back
                        // list is reset to empty and AppearRecieves treats every returned gift as
                        // received.
                        this.notReceiveList = new List<PresentData>();

                        // Deferred to the next frame, then runs in a fixed order: update caches,
                        // show result modals, refresh the badge, reload the list.
                        Observable.NextFrame().Subscribe(_ =>
                        {
                            this.StoreData(rev);
                            this.AppearRecieves(rev);
                            this.home.ShowBadge();
                            this.ReloadPresent();
                        });
                    }, Y3.Utils.APICallBack.Error, Y3.Utils.APICallBack.Timeout);
                });
            }, this.ApiErrorCallback, this.ApiTimeoutCallback);
        }

        private void ReloadHistory()
        {
            this.doubleTabDialog.GetRecycleScrollView().RemoveAllItems();
            this.doubleTabDialog.loading.SetLoading(true);
            BaseEntity<PresentsHistoryEntity>.Get(response =>
            {
                // Each history entry is marked as History before the entries are bound to nodes.
                response.gifts.ForEach(x => { x.type = PresentType.History; });
                this.doubleTabDialog.loading.SetLoading(false);
                this.SetPresentNode(response.gifts);
            }, this.ApiErrorCallback, this.ApiTimeoutCallback);
        }

        /// <summary>
        /// The caller has already cleared the scroll view, so an empty list only shows the empty
        /// label and returns.
        /// </summary>
        private void SetPresentNode(List<PresentData> gifts)
        {
            bool hasNodes = gifts.Count > 0;
            this.doubleTabDialog.emptyCautionLabel.gameObject.SetActive(!hasNodes);
            if (!hasNodes)
            {
                return;
            }
            var items = this.doubleTabDialog.GetRecycleScrollView().Setup(gifts, this.presentBoxNode);
            items.ForEach(obj =>
            {
                // The item is cast through object to reach the PresentBoxNodeView type of the
                // prefab.
                var node = (PresentBoxNodeView)(object)obj;
                node.ReceiveBtn.OnClickAsObservable().Subscribe(_ =>
                {
                    // Disabled on tap so the same present is not requested twice while the request
                    // runs.
                    node.ReceiveBtn.interactable = false;
                    // The gift is looked up when the button is tapped, using the node's DataIndex
                    // into the gifts list captured by this call.
                    List<PresentData> prep = new List<PresentData>()
                    {
                       gifts[node.DataIndex]
                    };

                    // PrepareRequest may leave out the gift, adding it to notReceiveList instead,
                    // when its quantity would overflow the enhancement box.
                    var request = this.PrepareRequest(prep);
                    var recieves = new List<PresentData>();
                    Observable.WhenAll(request.ToArray()).Subscribe(x =>
                    {
                        // Results whose body is null are skipped, so recieves holds only the gifts
                        // the server returned.
                        foreach(var r in x)
                        {
                            var body = r.result;
                            if (body != null)
                            {
                                recieves.Add(body.gift);
                            }
                        }
                        this.StoreData(recieves);

                        this.AppearRecieves(recieves);
                        this.home.ShowBadge();
                        this.ReloadPresent();
                    });
                });
            });

        }

        ///<summary>
        /// 要求するリクエストを生成
        /// </summary>
        private List<IObservable<BaseEntity<UpdatePresentEntity>.RxResult>> PrepareRequest(List<PresentData> presents)
        {
            // Builds one PUT observable per present that passes the capacity check; the requests
            // are sent when the caller subscribes through WhenAll.
            var request = new List<IObservable<BaseEntity<UpdatePresentEntity>.RxResult>>();
            // Enhancement quantity already queued in this call, counted against capacity along
            // with what is stored. Example: stored 90, capacity 100, presents of 5 and 8: 5+90=95
            // passes and tmpCount becomes 5; 8+95=103 fails, so the second present is held back.
            var tmpCount = 0;
            this.notReceiveList = new List<PresentData>();
            foreach (var i in presents)
            {
                bool canReceive = true;
                // The category goes through its name string; a value with no matching name falls
                // back to ItemCategory.None and is not capacity-checked.
                ItemCategory category = ConvertUtil.ToEnum(((ItemCategory)i.item_category_id).ToString(), ItemCategory.None);
                switch (category)
                {
                    case ItemCategory.EnhancementItem:
                        var num = DataStore.SumEnhancementItem + tmpCount;
                        canReceive = (i.quantity + num <= UserManager.IData.BoxCapacity.Value);
                        break;
                    default:
                        break;
                }
                if (canReceive)
                {
                    var rev = new UpdatePresentEntity.Request()
                    {
                        gift_id = i.id
                    };

                    if (i.item_category_id == ItemCategory.EnhancementItem)
                    {
                        tmpCount += i.quantity;
                    }

                    request.Add(BaseEntity<UpdatePresentEntity>.ProcessAPIRx(rev, APIType.PUT, null, null, false));
                }
                else
                {
                    // Held-back presents are cloned into notReceiveList for the unreceived modal.
                    this.notReceiveList.Add(i.Clone());
                }
            }
            return request;
        }

        /// <summary>
        /// Four cases: nothing received or held back shows nothing; only held back shows the
        /// unreceived modal; only received shows the received modal; both show the received modal
        /// and open the unreceived one when it closes.
        /// </summary>
        private void AppearRecieves(List<PresentData> recieves)
        {
            if (recieves.Count == 0)
            {
                if (this.notReceiveList.Count == 0)
                {
                    return;
                }
                this.CreateModalOnUnreceived(this.notReceiveList).PushPopup();
            }
            else if (this.notReceiveList.Count == 0)
            {
                this.CreateModalOnReceived(recieves).PushPopup();
            }
            else
            {
                this.CreateModalOnReceived(recieves).OnClose(() =>
                {
                    this.CreateModalOnUnreceived(this.notReceiveList).PushPopup();
                }).PushPopup();
            }
        }

        /// <summary>
        ///　受け取った結果を表示
        /// </summary>
        /// <returns>The modal showing the received items.</returns>
        private ModalObject CreateModalOnReceived(List<PresentData> receivedList)
        {
            // Duplicate items are merged first, so each item appears once with its summed
            // quantity.
            var categories = this.CollateData(receivedList);

            ContentsDialogData data = new ContentsDialogData();
            Debug.Log("1 * " + data.Title);
            var modal = new ModalObject("Layouts/Prefabs/Modal/ScrollMsgBoxOk");
            modal.OnInit((component, OnSuccess, OnFailure) =>
            {
                component["title"].FetchComponent<Text>().text = Y3.Utils.TextData.Get(Y3.Utils.TextData.IDs.Present_Received_Title).text;
                component["ok"].FetchComponent<Button>().GetComponentInChildren<Text>().text = Y3.Utils.TextData.Get(Y3.Utils.TextData.IDs.Ok).text;
                var text = component["label"].FetchComponent<Text>().gameObject;
                this.SetTextComponent(categories, text);
            });
            return modal;
        }

        /// <summary>
        /// Lists the held-back presents, with an ok button that leads to buying box capacity and a
        /// cancel button that just closes.
        /// </summary>
        private ModalObject CreateModalOnUnreceived(List<PresentData> unreceivedList)
        {
            var categories = this.CollateData(unreceivedList);

            ContentsDialogData data = new ContentsDialogData();
            Debug.Log("1 * " + data.Title);
            var modal = new ModalObject("Layouts/Prefabs/Modal/ScrollMsgBoxOkCancel");
            modal.OnInit((component, OnSuccess, OnFailure) =>
            {
                component["title"].FetchComponent<Text>().text = Y3.Utils.TextData.Get(Y3.Utils.TextData.IDs.Present_Unreceived_Title).text;
                component["ok"].FetchComponent<Button>().GetComponentInChildren<Text>().text = Y3.Utils.TextData.Get(Y3.Utils.TextData.IDs.Shop_BuyBoxUpperLimit).text;
                component["cancel"].FetchComponent<Button>().GetComponentInChildren<Text>().text = Y3.Utils.TextData.Get(Y3.Utils.TextData.IDs.Close).text;
                var text = component["label"].FetchComponent<Text>().gameObject;
                this.SetTextComponent(categories, text);
                var content = text.GetComponent<Text>();
                // The description is prepended to the item lines that SetTextComponent has just
                // written.
                content.text = Y3.Utils.TextData.Get(Y3.Utils.TextData.IDs.Present_Unreceived_Description).text + content.text;

            }).OnSuccess((component) =>
            {
                // The present dialog is closed before the shop scene loads additively.
                this.presentModal.DismissPopup(true);
                Y3.Scene.SceneTransfer.LoadSceneAdditive(
                    "App/Scenes/Shop/ShopScene",
                    null,
                    "App/Scenes/Shop/ShopAccountingItemScene:BuyBoxCapacity",
                    false,
                    true,
                    true
                );
            });
            return modal;
        }

        /// <summary>
        /// Groups gifts by category and then by item_id. A repeated item adds its quantity onto the
        /// first entry stored, so two entries of item 7 with quantities 2 and 3 become one entry
        /// with 5. That first PresentData object is changed in place, so the caller's list sees the
        /// summed quantity.
        /// </summary>
        private Dictionary<ItemCategory, Dictionary<int, PresentData>> CollateData(List<PresentData> recieves)
        {
            var categories = new Dictionary<ItemCategory, Dictionary<int, PresentData>>();
            recieves.ForEach(x =>
            {
                ItemCategory category = (ItemCategory)x.item_category_id;
                int id = (int)x.item_id;
                if (categories.ContainsKey(category))
                {
                    PresentData tmp = new PresentData();
                    var isContainsKey = categories[category].TryGetValue(id, out tmp);
                    if (isContainsKey)
                    {
                        categories[category][id].quantity += x.quantity;
                    }
                    else
                    {
                        categories[category].Add(id, x);
                    }
                }
                else
                {
                    categories[category] = new Dictionary<int, PresentData>();
                    categories[category].Add(id, x);
                }
            });
            return categories;
        }

        /// <summary>
        /// Replaces the label text with one line per item, "name xN", where the quantity is wrapped
        /// in a rich-text color tag using the pink preset. A leading newline comes first, and items
        /// are listed in dictionary enumeration order.
        /// </summary>
        private void SetTextComponent(Dictionary<ItemCategory, Dictionary<int, PresentData>> categories, GameObject textContainer)
        {
            // 文字を設定
            var text = textContainer.transform.GetOrAddComponent<Text>();
            text.alignment = TextAnchor.MiddleCenter;
            text.text = string.Empty;
            var fontSize = text.fontSize;
            int Width = fontSize;
            int Height = fontSize;
            int maxLength = 0;
            string PINK_STR = ColorUtility.ToHtmlStringRGB(ColorPreset.Pink);
            string format = "{0} <color=#{2}>x{1}</color>\n";
            StringBuilder builder = new StringBuilder();
            builder.Append("\n");
            categories.Values.ToList().ForEach(items =>
            {
                items.Values.ToList().ForEach(i =>
                {
                    maxLength = Mathf.Max((i.name.Length + i.quantity.ToString().Length), maxLength);
                    builder.Append(string.Format(format, i.name, i.quantity, PINK_STR));
                    Height += fontSize;
                });
            });
            Width += maxLength * fontSize;

            text.text = builder.ToString();
        }

        /// <summary>
        /// Writes received cards straight into DataStore and records, per category, whether a
        /// server refetch is needed; after the loop, each flagged category is refetched once,
        /// however many gifts it had.
        /// </summary>
        private void StoreData(List<PresentData> received)
        {
            bool IsCurrencyChange = false;
            bool IsAccessoryChange = false;
            bool IsEvolutionItemChange = false;
            bool IsStaminaItemChange = false;
            bool IsEnhancementItemChange = false;

            // Accumulates across the loop, so each card's SetData/Appear call passes every card
            // processed so far.
            var autoCombineCards = new Dictionary<long, CompositionCardData>();
            foreach (var x in received)
            {
                CardData card;
                switch ((ItemCategory)x.item_category_id)
                {
                    case ItemCategory.Card:
                        Debug.Log(x.update_cards);
                        // Only the first updated card of each gift is used.
                        card = x.update_cards[0];
                        autoCombineCards[card.id] = new CompositionCardData()
                        {
                            before = !DataStore.CardData.ContainsKey(card.id) ? new CardData(card.id, card.master_id, -1) : DataStore.CardData[card.id],
                            after = card
                        };
                        DataStore.CardData[card.id] = card;

                        CardAutoCombineController.SetData(autoCombineCards);
                        CardAutoCombineController.Appear();
                        break;
                    case ItemCategory.GameCoinPoint:
                    case ItemCategory.FriendPoint:
                    case ItemCategory.BillingPoint:
                    case ItemCategory.BraveCoin:
                        IsCurrencyChange = true;
                        break;
                    case ItemCategory.Accessory:
                        IsAccessoryChange = true;
                        break;
                    case ItemCategory.EvolutionItem:
                        IsEvolutionItemChange = true;
                        break;
                    case ItemCategory.StaminaItem:
                        IsStaminaItemChange = true;
                        break;
                    case ItemCategory.EnhancementItem:
                        IsEnhancementItemChange = true;
                        break;
                    case ItemCategory.MiscItem:
                    case ItemCategory.RoomItem:
                    case ItemCategory.CharacterScenario:
                    case ItemCategory.CharacterExtraScenario:
                    case ItemCategory.MainScenario:
                    case ItemCategory.MainScenarioQuest:
                    case ItemCategory.SubScenario:
                    case ItemCategory.Familiarity:
                    case ItemCategory.CardBackground:
                    case ItemCategory.GachaTicket:
                    case ItemCategory.ClubActivityRequest:
                    case ItemCategory.AdventureBook:
                    default:
                        break;
                }
            }

            // A currency change reloads the header data; the other flags fetch their item lists
            // and pass the results to DataStore update methods.
            if (IsCurrencyChange) HeaderManager.Instance.LoadData(null);
            if (IsAccessoryChange) BaseEntity<AccessoryListEntity>.Get(DataStore.UpdateAccessoryData, this.home.ApiErrorCallback, this.home.ApiTimeoutCallback);
            if (IsEvolutionItemChange) BaseEntity<EvolutionItemsEntity>.Get(DataStore.UpdateEvolutionItems, this.home.ApiErrorCallback, this.home.ApiTimeoutCallback);
            if (IsStaminaItemChange) BaseEntity<StaminaItemsEntity>.Get(DataStore.UpdateStaminaItemData, this.home.ApiErrorCallback, this.home.ApiTimeoutCallback);
            if (IsEnhancementItemChange) BaseEntity<EnhancementItemsEntity>.Get(DataStore.UpdateEnhancementItems, this.home.ApiErrorCallback, this.home.ApiTimeoutCallback);
        }

        ///<summary>
        /// API通信失敗時のハンドリング
        ///</summary>
        public void ApiErrorCallback(biscuit.Network.APIClient.ErrorInfo error)
        {
            // Closes the present dialog if it is still open, then passes handling on to the home
            // controller.
            if (this.presentModal != null) this.presentModal.DismissPopup(true);
            this.home.ApiErrorCallback(error);
        }

        ///<summary>
        /// API通信タイムアウト時のハンドリング
        ///</summary>
        public void ApiTimeoutCallback(Action retry)
        {
            // Same as the error path: the open dialog is dismissed before the home controller
            // handles the timeout and its retry action.
            if (this.presentModal != null) this.presentModal.DismissPopup(true);
            this.home.ApiTimeoutCallback(retry);
        }
    }
}
