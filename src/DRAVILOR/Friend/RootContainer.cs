/*
 * Drives the friend screen: it switches between the friend list, incoming requests and ID search,
 * loads data through the scene's FriendRootController, and feeds it to ScrollPage. Awake wires the
 * menu tabs, the page event streams and the sort and order buttons, and Start opens the friend
 * list. TapMenu stores the chosen menu on the controller first, because SetCell, SetCautionLabel
 * and each list cell read it afterwards. The last loaded friends and fellorRequests are cached, so
 * sorting, reordering and removals can rebuild the list without reloading. Accept, reject, delete
 * and send actions all go through OpenConfirm's shared popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Y3.Entities;
using UniRx;
using DRAVILOR.Data;
using DRAVILOR.UI;
using DRAVILOR.View.Thumb;
using System.Collections.Generic;
using static DRAVILOR.Friend.FriendConstants;
using static Y3.Utils.ConvertUtil;
using Y3.Friend;
using Y3.Data;
using Y3.LocalData;
using Y3.View.Thumb;

namespace DRAVILOR.Friend
{
    using FriendCell = Y3.Friend.FriendCell;
    public class RootContainer : MonoBehaviour
    {
        [SerializeField]
        private ToggleTab menuTab = null;

        [SerializeField]
        private Text titleText = default;

        [SerializeField]
        private Text noticeText = default;

        [SerializeField]
        private GameObject friendCounter = null;

        [SerializeField]
        private ModalComponent friendProfilePage = null;

        [SerializeField]
        private ScrollPage scrollPage = null;

        [SerializeField]
        private InputPage inputPage = null;

        [SerializeField]
        private ConfirmPage confirmPage = null;

        [SerializeField]
        private FriendCell friendCell = null;

        [SerializeField]
        private Button sortButton = null;

        [SerializeField]
        private Button orderbyButton = null;

        [SerializeField]
        private Button toSerchIdButton = null;

        [SerializeField]
        private ModalComponent friendSortDialog = null;

        [SerializeField]
        private Y3.UI.ExText cautionLabel = null;

        private ModalObject _popup;

        /// <summary>
        /// Creates the confirm-contents modal on first access and returns the same instance
        /// afterwards, so every OpenConfirm call shares one ModalObject.
        /// </summary>
        public ModalObject popup
        {
            get
            {
                if (_popup == null)
                {
                    _popup = new ModalObject("Layouts/Prefabs/Modal/ConfirmContents");
                }

                return _popup;
            }
        }

        private FriendRootController _controller;

        /// <summary>
        /// Resolved lazily from the root controller of this object's scene and cached in
        /// _controller.
        /// </summary>
        private FriendRootController controller
        {
            get
            {
                if (_controller == null)
                {
                    _controller = Y3.Scene.SceneTransfer.GetSceneRootController<FriendRootController>(gameObject.scene);
                }

                return _controller;
            }
        }

        public enum Sort
        { 
            Rank,
            Last_Login
        }

        /// <summary>
        /// Maps each sort type to the text id shown on the sort button and passed to the sort
        /// dialog as item labels.
        /// </summary>
        public Dictionary<Sort, Y3.Utils.TextData.IDs> sortLabels = new Dictionary<Sort, Y3.Utils.TextData.IDs>
        {
            { Sort.Rank , Y3.Utils.TextData.IDs.Fr_User_Level},
            { Sort.Last_Login , Y3.Utils.TextData.IDs.Last_Login },
        };

        public enum Order
        { 
            Ascending,
            Descending,
        }
        /// <summary>
        /// The current sort key. The sort dialog writes it directly as the user picks, and a cancel
        /// restores the value saved when the dialog opened.
        /// </summary>
        private Sort sortType = Sort.Rank;

        /// <summary>
        /// Set to Descending in Awake. The order button flips it, and SortData passes whether it is
        /// Ascending.
        /// </summary>
        private Order orderType;

        private Dictionary<Menu, string> titleTextDict;

        /// <summary>
        /// The last friend list from LoadMyFriends; SetCell() rebuilds from it when the sort or
        /// order changes.
        /// </summary>
        private Dictionary<string, UserInfoData> friends;

        /// <summary>
        /// The last pending requests from LoadFellowRequests, used to find a request by its sender
        /// and to drop one after a rejection.
        /// </summary>
        private Dictionary<string, FellowRequestData> fellorRequests;

        /// <summary>
        /// The open profile modal, kept so that a confirmed delete can dismiss it.
        /// </summary>
        private ModalObject modalProfile;

        /// <summary>
        /// Makes PlayButtonSE skip the sound once, for the menu opened by Start.
        /// </summary>
        private bool isFirstSE = true;

        private void Awake()
        {
            // Titles are read from text data once here. SetTitle uses the dictionary indexer, so
            // every menu TapMenu can select must have an entry or the lookup throws.
            titleTextDict = new Dictionary<Menu, string>();
            titleTextDict.Add(Menu.FriendList, Y3.Utils.TextData.Get(Y3.Utils.TextData.IDs.Fr_Title_FriendList).text);
            titleTextDict.Add(Menu.FellowRequestList, Y3.Utils.TextData.Get(Y3.Utils.TextData.IDs.Fr_Title_Approval).text);
            titleTextDict.Add(Menu.SendFellowRequest, Y3.Utils.TextData.Get(Y3.Utils.TextData.IDs.Fr_Title_Invite).text);
            // メインメニューボタンのアクション
            menuTab.OnPageChangedAsObservable().Where(arg => arg.IsOn).Subscribe(obj =>
            {
                // Reached only for the tab that turned on, because of the Where filter; its page
                // number is cast to Menu.
                TapMenu((Menu)obj.PageNo);
            }).AddTo(this.gameObject);

            // スクロールページのイベントハンドラ
            scrollPage.AsProfileObserver().Subscribe(data =>
            {
                OpenProfile(data);
            });
            scrollPage.AsApprovalObserver().Subscribe(data =>
            {
                Accept(data);
            });
            scrollPage.AsRejectObserver().Subscribe(data =>
            {
                Reject(data);
            });

            // 入力ページのイベントハンドラ
            inputPage.AsSearchObserver().Subscribe(userId =>
            {
                Search(userId);
            });

            // 確認ページのイベントハンドラ
            confirmPage.AsProfileObserver().Subscribe(data =>
            {
                OpenProfile(data);
            });
            confirmPage.AsRequestObserver().Subscribe(data =>
            {
                Request(data);
            });
            // ソートボタンのアクション
			sortType = Sort.Rank;
            // currentSortType is shared by the dialog's init and cancel handlers. Init saves the
            // sort in effect when the dialog opens, each pick overwrites sortType at once, and
            // cancel writes the saved value back. For example, with Rank active, picking
            // Last_Login and then cancelling returns sortType to Rank and leaves the list
            // unchanged.
            var currentSortType = sortType;
            SetSortText(sortType);
            sortButton.OnClickAsObservable().Subscribe(_ =>
            {
                var dialog = new ModalObject(friendSortDialog);
                dialog.OnInit((component, onSuccess, onFailure) =>
                {
                    currentSortType = sortType;
                    var setting = component["base"].FetchComponent<SettingView>();
                    setting.Clear();
                    setting.InsertSortItem( "フレンド", 360f, 3,
                        (t) => sortType = t, currentSortType, sortLabels);
                })
                .OnSuccess(componet =>
                {
                    // On confirm, the button label and the list are refreshed using the sort
                    // already stored by the picks.
                    SetSortText(sortType);
                    SetCell();
                })
                .OnCancel(() =>
                {
                    sortType = currentSortType;
                })
                .PushPopup()
                ;
            });

            // オーダーボタンのアクション
            orderType = Order.Descending;
            SetOrderbyText(orderType);
            orderbyButton.OnClickAsObservable().Subscribe(_ =>
            {
                Y3.Sound.Conductor.PlaySE(Sound.SEList.system_se_common_button);
                // Each press flips the order, for example Descending becomes Ascending. The button
                // is then relabelled and the list rebuilt from cached data without a reload.
                orderType = orderType == Order.Ascending ? Order.Descending : Order.Ascending;
                SetOrderbyText(orderType);
                SetCell();
            });
            // ID検索ボタンのアクション
            toSerchIdButton.GetComponentInChildren<Text>().text = Y3.Utils.ConvertUtil.ConvertToString(Y3.Utils.TextData.IDs.Fr_ID_Search);
            // Jumps to the ID input page. SetSttingButton hides this button, and it is shown again
            // only after a search finds a user.
            toSerchIdButton.OnClickAsObservable().Subscribe(_ =>
            {
                TapMenu(Menu.SendFellowRequest);
            });
        }

        private void SetSortText(Sort sort)
        {
            // Throws if the sort has no entry in sortLabels, so any new Sort value needs a label
            // there.
            sortButton.GetComponentInChildren<Text>().text = sortLabels[sort].ConvertToString();
        }

        private void SetOrderbyText(Order order)
        {
            // Ascending shows the up text and Descending shows the down text.
            var type = order == Order.Ascending ? Y3.Utils.TextData.IDs.up : Y3.Utils.TextData.IDs.down;
            orderbyButton.GetComponentInChildren<Text>().text = type.ConvertToString();
        }

        public void Start()
        {
            // This is the first menu change, and PlayButtonSE stays silent for it because
            // isFirstSE is still true.
            TapMenu(Menu.FriendList);
        }

        private void PlayButtonSE()
        {
            // Silent on the first call only; after that the common button sound plays every time.
            if (!isFirstSE)
            {
                Y3.Sound.Conductor.PlaySE(Sound.SEList.system_se_common_button);
            }
            isFirstSE = false;
        }

        private void TapMenu(Menu menuType)
        {
            PlayButtonSE();
            // Set before anything else, because SetCautionLabel, SetCell() and each cell's
            // SetMenuType read CurrentMenuType.
            controller.CurrentMenuType = menuType;
            SetTitle(menuType);
            friendCounter.SetActive( menuType == Menu.FriendList);
            // Clears the old cells and the empty-list caution so that nothing from the previous
            // menu remains.
            scrollPage.RemoveAllItems();
            this.cautionLabel.gameObject.SetActive(false);
            switch (menuType)
            {
                case Menu.FriendList:
                    SetSttingButton(true);
                    ReloadMyFriends();
                    break;

                case Menu.FellowRequestList:
                    SetSttingButton(false);
                    ReLoadFellowRequests();
                    break;

                case Menu.SendFellowRequest:
                    SetSttingButton(false);
                    // The ID search menu loads nothing; it only switches the active window to the
                    // input page.
                    controller.SwitchWindow(inputPage.WindowId, controller.GetCurrentActiveWindow());
                    break;
            }
        }

        private void SetTitle(Menu type)
        {
            titleText.text = titleTextDict[type];
            // The notice text is visible only on the incoming request list.
            noticeText.gameObject.SetActiveExt(type == Menu.FellowRequestList);
        }

        /// <summary>
        /// The sort and order buttons follow the flag, while the search button is always hidden
        /// here; Search shows it again.
        /// </summary>
        private void SetSttingButton(bool boo)
        {
            sortButton.gameObject.SetActive(boo);
            orderbyButton.gameObject.SetActive(boo);
            toSerchIdButton.gameObject.SetActive(false);
        }

        public void SetFriendCount(int current)
        {
            // Shows the count over the capacity, with the slash and capacity in a smaller
            // rich-text size. For example, 12 and 50 give "12<size=32>/50</size>".
            friendCounter.GetComponentInChildren<Text>().text = string.Format("{0}<size=32>/{1}</size>", current, controller.FriendCapacity);
        }

        private void SetCell()
        {
            // Rebuilds the list from cached data for the current menu. The ID search menu has no
            // list and is left unchanged.
            switch (controller.CurrentMenuType)
            {
                case Menu.FriendList:
                    SetCell(friends.Values.ToList());
                    break;

                case Menu.FellowRequestList:
                    SetCell(fellorRequests.Values.Select(arg => arg.from_user).ToList());
                    break;
            }
        }

        private void SetCell(List<UserInfoData> data)
        {
            // An empty list shows the caution label, and the scroll page is still cleared and set
            // with no cells.
            SetCautionLabel(data.Count == 0);
            scrollPage.RemoveAllItems();
            // The sorted list is passed because ScrollPage maps each cell's DataIndex back into
            // this same list.
            scrollPage.SetCell(SortData(data, sortType), friendCell);
        }

        private void SetCautionLabel(bool isAppear)
        {
            // Stays Empty for a menu with no list, which is the ID search page.
            Y3.Utils.TextData.IDs id = Y3.Utils.TextData.IDs.Empty;
            switch (controller.CurrentMenuType)
            {
                case Menu.FriendList:
                    id = Y3.Utils.TextData.IDs.Fr_FriendList_Nothing;
                    break;

                case Menu.FellowRequestList:
                    id = Y3.Utils.TextData.IDs.Fr_Approval_Nothing;
                    break;
            }
            this.cautionLabel.gameObject.SetActive(isAppear);
            cautionLabel.TextDataId = id;
        }

        private List<UserInfoData> SortData(List<UserInfoData> list, Sort type)
        {
            // Rank sorts by level and Last_Login sorts by accessed_at, with the ascending flag
            // taken from orderType.
            switch (type)
            {
                case Sort.Rank:
                    list = Y3.Utils.SorterUtil.Sort(list, arg => arg.level, orderType == Order.Ascending);
                    break;

                case Sort.Last_Login:
                    list = Y3.Utils.SorterUtil.Sort(list, arg => arg.accessed_at, orderType == Order.Ascending);
                    break;
            }

            return list;
        }

        private void OpenProfile(UserInfoData userData)
        {
            // The profile is told whether the friend list is the current menu. Its delete event
            // leads to Delete, which asks for confirmation first.
            modalProfile = new ModalObject(friendProfilePage)
            .OnInit((component, OnSuccess, OnFailure) =>
            {
                var page = component["base"].FetchComponent<FriendProfile>();
                page.SetupFriendProfile(userData, controller.CurrentMenuType == Menu.FriendList);
                page.DeleteFriendAsObservable().Subscribe(_ =>
                {
                    Delete(userData);
                });
            })
            .ShowPopup();
        }

        private void ReloadMyFriends()
        {
            // Switches to the scroll page window only if it is not already the active one, then
            // loads.
            if (scrollPage != controller.GetCurrentActiveWindow().BaseView)
            {
                controller.SwitchWindow(scrollPage.WindowId, controller.GetCurrentActiveWindow());
            }

            controller.LoadMyFriends(
                reuslt =>
                {
                    // Caches the result for resorting, updates the counter from its size, and
                    // builds the cells in sorted order.
                    friends = reuslt;
                    SetFriendCount(friends.Count);
                    SetCell(reuslt.Values.ToList());
                }
            );
        }

        private void ReLoadFellowRequests()
        {
            if (scrollPage != controller.GetCurrentActiveWindow().BaseView)
            {
                controller.SwitchWindow(scrollPage.WindowId, controller.GetCurrentActiveWindow());
            }

            controller.LoadFellowRequests(
                (reuslt) =>
                {
                    // Cached for Accept, Reject and RemoveFellowRequest, which look up requests by
                    // their sender.
                    fellorRequests = reuslt;
                    SetCell(reuslt.Values.Select(arg => arg.from_user).ToList());
                }
            );
        }

        private void RemoveFellowRequest(FellowRequestData removeData)
        {
            // Removes the entry keyed by the request id as text, for example id 42 removes key
            // "42". The list is then rebuilt from the remaining requests without a reload.
            fellorRequests.Remove(removeData.id.ToString());
            var data = fellorRequests.Values.Select(arg => arg.from_user).ToList();
            SetCell(data);
        }

        private void Accept(UserInfoData data)
        {
            // Finds the pending request whose sender id matches the tapped user; the first match
            // is taken.
            var fellowRequest = fellorRequests.Values.Where(arg => arg.from_user.id == data.id).FirstOrDefault();
            controller.AcceptFellowRequest(fellowRequest.id,
                result =>
                {
                    // After acceptance succeeds, the request list is reloaded rather than edited
                    // locally, and then a notice with a do-nothing action is shown.
                    ReLoadFellowRequests();
                    OpenConfirm(Confirm.Approve, data, 
                                Y3.Utils.TextData.Get(Y3.Utils.TextData.IDs.Fr_UI_Approval).text, 
                                Y3.Utils.TextData.Get(Y3.Utils.TextData.IDs.Fr_Approval_1).text, 
                                Y3.Utils.ButtonDisplayMode.Gray, 
                                () => {});
                });
        }

        private void Reject(UserInfoData data)
        {
            // The request is looked up now, but rejection is sent only when the user confirms the
            // popup. RemoveFellowRequest is passed as its callback to drop the request locally.
            var request = fellorRequests.Values.Where(arg => arg.from_user.id == data.id).FirstOrDefault();
            OpenConfirm(Confirm.Reject, data, 
                        Y3.Utils.TextData.Get(Y3.Utils.TextData.IDs.Fr_UI_Approval).text, 
                        Y3.Utils.TextData.Get(Y3.Utils.TextData.IDs.Fr_Reject_1).text, 
                        Y3.Utils.ButtonDisplayMode.RedGray, 
                        () => { controller.RejectFellowRequest(request.id, RemoveFellowRequest); });
        }

        private void Delete(UserInfoData data)
        {
            OpenConfirm(Confirm.Reject, data, 
                        Y3.Utils.TextData.Get(Y3.Utils.TextData.IDs.Fr_UI_Delete).text, 
                        Y3.Utils.TextData.Get(Y3.Utils.TextData.IDs.Fr_Delete_Friend_1).text, 
                        Y3.Utils.ButtonDisplayMode.RedGray,
             () =>
            {
                // Deletes only after confirmation. On success, the open profile modal is dismissed
                // and the friend list is reloaded.
                controller.DeleteFriend(data.id, () =>
                {
                    modalProfile.DismissPopup(true);
                    ReloadMyFriends();
                });
            });
        }

        private void Search(string userId)
        {
            // Searching for one's own user code shows a message box and returns without sending a
            // search request.
            if (userId == UserGameData.Instance.UserCode)
            {

                ModalObject.Popup(
                  "Layouts/Prefabs/Modal/GenericMsgBoxOk",
                  (Y3.Utils.TextData.IDs.Fr_UI_Send).ConvertToString(),
                  (Y3.Utils.TextData.IDs.Fr_ID_Search_Own).ConvertToString(),
                  (Y3.Utils.TextData.IDs.Close).ConvertToString()
                );
                return;
            }
            controller.SearchUser(userId,
                (userData) =>
                {
                    // The found user, the cell prefab and the friendship flag go to the confirm
                    // page. The search button becomes visible so the user can return to ID input.
                    var isFriend = controller.IsFriend(userData.id);

                    toSerchIdButton.gameObject.SetActive(true);
                    controller.SwitchWindow(confirmPage.WindowId, controller.GetCurrentActiveWindow(), new ConfirmPageData(userData, friendCell, isFriend));
                }
            );
        }

        private void OpenConfirm(Confirm type, UserInfoData contentData, string title, string comment, Y3.Utils.ButtonDisplayMode displayMode, Action successAction)
        {
            // Fills the shared friendCell with this user, and the dialog then shows it as its
            // content.
            friendCell.SetData(contentData);
            Y3.Utils.ContentsDialogData data = new Y3.Utils.ContentsDialogData();
            data.Title = title;
            data.TopText = comment;
            data.BottomText = string.Empty;
            data.ButtonDisplayMode = displayMode;
            data.Contents = friendCell;
            // Registers init and success handlers on the shared popup on each call; on confirm,
            // successAction runs.
            popup
            .OnInit((component, _, __) =>
            {
                component["base"].FetchComponent<Y3.Utils.ConfirmContentsDialog>().SetData(data);
            })
            .OnSuccess(_ =>
            {
                successAction();
            })
            .PushPopup();
        }

        private void Request(UserInfoData data)
        {
            OpenConfirm(Confirm.Approve, data, 
                        Y3.Utils.TextData.Get(Y3.Utils.TextData.IDs.Fr_UI_Send).text, 
                        Y3.Utils.TextData.Get(Y3.Utils.TextData.IDs.Fr_Invite_1).text, 
                        Y3.Utils.ButtonDisplayMode.GreenGray, 
                        () =>
                        {
                            // After the request is sent, the input page is reopened through
                            // TapMenu for another search.
                            controller.SendFelloeRequest(data.id, () =>
                            {
                                TapMenu(Menu.SendFellowRequest);
                            });
                        });
        }
    }
}
