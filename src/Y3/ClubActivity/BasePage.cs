/*
 * Shared base for the club activity list pages. Awake wires the filter and order buttons. While
 * the page is shown, the two tab labels are subscribed to the root controller's count strings.
 * Subclasses also get navigation helpers and a reward dialog. Subclasses supply SetCell, which
 * receives requestData after each filter or order change, and they can call Filtering to show or
 * hide their cells by challenge state. OnAppearWindow must run before OnDissapearWindow, because
 * the latter disposes the subscriptions the former creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using Y3.Data;
using Y3.Scene;
using Y3.UI;
using Y3.Utils;
using DRAVILOR.ClubActivity;

namespace Y3.ClubActivity
{
    public class BasePage : Y3.View.BaseView, IEventSystemHandler, Y3.View.IPageViewOnAppear, Y3.View.IPageViewOnDissapear
    {
      [SerializeField]
      protected BasePage nextPage;
      [SerializeField]
      protected BaseScrollRect scrollRect;
      [SerializeField]
      protected CompleteView completePrefab;

      protected IDisposable tap;

      [SerializeField]
      public Transform tab1;

      [SerializeField]
      public Transform tab2;

      [SerializeField]
      protected Y3.View.Thumb.MenuButton filterBtn;
      [SerializeField]
      protected Y3.View.Thumb.MenuButton orderBtn;

      [SerializeField]
      protected Y3.View.Thumb.SettingView settingViewPrebfab;

      [HideInInspector]
      protected ModalObject settingView;

      [SerializeField]
      protected Text charSerif;

      /// <summary>
      /// Latest list handed to SetCell after a filter or order change; TapOrderButton reverses it
      /// in place, and it is null until assigned.
      /// </summary>
      protected List<object> requestData;

      private IDisposable tab1Disp;
      private IDisposable tab2Disp;


      #region 絞り込み・並び順

      /// <summary>
      /// Maps each filter to the label shown on filterBtn and passed to the setting view; every
      /// FilterType value has an entry, so the indexer lookups below cannot miss.
      /// </summary>
      Dictionary<FilterType, TextData.IDs> filterLabels = new Dictionary<FilterType, TextData.IDs>() {
      { FilterType.Complete, TextData.IDs.Cl_Complete},
      { FilterType.UnComplete, TextData.IDs.Cl_UnComplete},
      { FilterType.All, TextData.IDs.All}
    };

      public enum FilterType
      {
        All,
        Complete,
        UnComplete
      }

      protected FilterType filterType;

      public enum OrderType
      {
        Ascending,
        Descending
      }

      /// <summary>
      /// Starts at Descending, and each tap of the order button flips it.
      /// </summary>
      protected OrderType orderType = OrderType.Descending;


      #endregion

      private ClubActivityRootController _controller;

      /// <summary>
      /// Looks up the scene's root controller on first use and caches it for later calls.
      /// </summary>
      protected ClubActivityRootController Controller
      {
        get
        {
          if (_controller == null)
          {
            _controller = SceneTransfer.GetSceneRootController<ClubActivityRootController>(gameObject.scene);
          }
          return _controller;
        }
      }

      /// <summary>
      /// Kills the shared sequence so its tween stops with the page.
      /// </summary>
      void OnDestroy()
      {
        if (ticker != null)
        {
          ticker.Kill();
        }
      }

      #region ユニークシーケンス

      // 時限式で動くシーケンスは共通化
      protected Sequence ticker;

      #endregion

      #region 表示

      void TapSortButton()
      {
        // The filter in force when the popup opens; it is restored on cancel because the selection
        // callback below writes filterType as soon as an item is picked.
        var currentFilter = filterType;
        var modal = new ModalObject(settingViewPrebfab.GetComponent<ModalComponent>());
        modal
          .OnInit((component, OnSuccess, OnFailure) =>
            {
              var settingView = component["base"].FetchComponent<Y3.View.Thumb.SettingView>();
              settingView.Clear();
              // The item count comes from the enum, three entries for All, Complete and
              // UnComplete, and the picked value is written straight to filterType.
              settingView.InsertSortItem("絞り込み", 360f, Enum.GetNames(typeof(FilterType)).Length,
                t =>
                {
                  filterType = t;
                }, currentFilter, filterLabels);
            })
            .OnSuccess(componet =>
              {
                // On confirm, the list is redrawn under the new filter and the button label
                // follows it.
                SetCell(requestData);

                filterBtn.SetTextDataId(filterLabels[filterType]);
              })
            .OnCancel(() =>
              {
                filterType = currentFilter;
              })
            .PushPopup();
      }

      void TapOrderButton()
      {
        // Flips the order and updates the label before any data is touched, so the button changes
        // even when no list has loaded; for example, Descending becomes Ascending.
        orderType = (orderType == OrderType.Descending) ? OrderType.Ascending : OrderType.Descending;
        ChangeOrderButton(orderType);
        if (requestData == null)
        {
          return;
        }
        // Switching direction reverses the current list in place instead of sorting it, so the
        // result relies on the list having been in the previous order.
        requestData.Reverse();
        SetCell(requestData);
      }

      void ChangeOrderButton(OrderType type)
      {
        var label = type == BasePage.OrderType.Ascending ? TextData.IDs.Order_Ascending : TextData.IDs.Order_Deascending;
        orderBtn.SetTextDataId(label);
      }

      protected virtual void SetCell(List<object> list)
      {
      }

      /// <summary>
      /// Hides cells rather than removing them. All activates every cell, Complete keeps only cells
      /// whose state is End, and UnComplete keeps the rest. Those last two branches cast every cell
      /// to ActivityBaseCell, so any other cell type throws there.
      /// </summary>
      protected void Filtering(BaseScrollRect scrollRect)
      {

        if (filterType == FilterType.All)
        {
          scrollRect.Cells.ForEach(i =>
            {
              i.gameObject.SetActive(true);
            });
        }
        else if (filterType == FilterType.Complete)
        {
          // All is used only to visit each cell; the lambda returns true, so enumeration never
          // stops early.
          scrollRect.Cells.Select(arg => (ActivityBaseCell)arg).All(arg =>
          {
            arg.gameObject.SetActive(arg.State == ClubActivityConstants.ChallengeState.End);
            return true;
          });
        }
        else if (filterType == FilterType.UnComplete)
        {
          scrollRect.Cells.Select(arg => (ActivityBaseCell)arg).All(arg =>
          {
            arg.gameObject.SetActive(!(arg.State == ClubActivityConstants.ChallengeState.End));
            return true;
          });
        }
      }

      #endregion

      #region PageView表示制御

      public virtual void OnAppearWindow(object data)
      {
        // Each tab label follows its controller count string, such as "2/3"; AddTo also ends the
        // subscription when this GameObject is destroyed.
        tab1Disp = Controller.RecievedTabCount.AsObservable()
          .Subscribe(SetTab1)
          .AddTo(gameObject);

        tab2Disp = Controller.SendedTabCount.AsObservable()
          .Subscribe(SetTab2)
          .AddTo(gameObject);

        ChangeOrderButton(orderType);
      }

      protected virtual void Awake()
      {
        // Listeners are cleared before adding, so each button ends with one runtime handler.
        filterBtn.button.onClick.RemoveAllListeners();
        orderBtn.button.onClick.RemoveAllListeners();

        filterBtn.button.onClick.AddListener(() => TapSortButton());
        orderBtn.button.onClick.AddListener(() => TapOrderButton());

        ChangeOrderButton(orderType);
        // Labels are set up front so they match Descending and All, the default value of
        // filterType, before the page is shown.
        filterBtn.SetTextDataId(filterLabels[filterType]);
      }

      public virtual void OnDissapearWindow()
      {
        // These fields are set only in OnAppearWindow, so calling this first throws on null.
        tab1Disp.Dispose();
        tab2Disp.Dispose();
      }

      #endregion

      #region private method

      void SetTab1(string param)
      {
        // All visits every ExText under the tab; the text id is set before Format receives the
        // count string.
        tab1.GetComponentsInChildren<ExText>().All(i =>
        {
          i.TextDataId = TextData.IDs.Cl_Activity_TabRecive;
          i.Format(param);
          return true;
        });
      }

      void SetTab2(string param)
      {
      	tab2.GetComponentsInChildren<ExText>().All(i =>
          {
            i.TextDataId = TextData.IDs.Cl_Activity_TabSend;
            i.Format(param);
            return true;
          });
      }

      #endregion

      #region publicmethod

      public void SetIsIntialView(bool boo)
      {
        IsInitialView = boo;
      }

      protected void GotoBackPage(object data = null)
      {
        var root = SceneTransfer.GetSceneRootController(gameObject.scene);
        root.PopWindow();
      }

      protected void GotoNextPage(object data = null)
      {
        Controller.SwitchWindow(nextPage.WindowId, Controller.GetCurrentActiveWindow(), data);
      }

      /// <summary>
      /// Passes -1 for both character ids, which takes the branch that hides the two icons.
      /// </summary>
      protected void ShowCompleteDialog(string owner, string challenger, ResultData result)
      {
        ShowCompleteDialog(owner, challenger, result, -1, -1);
      }

      protected void ShowCompleteDialog(string owner, string challenger, ResultData result, long leftCharaId, long rightCharaId)
      {
        // Builds the reward dialog from an empty modal. The CompleteView prefab is instantiated
        // into the modal's base area and filled from the result. The base area is then resized to
        // the prefab's size, and the modal's own title and description are hidden.
        var popComponent = new ModalObject("Layouts/Prefabs/Modal/EmptyRewardDialog");
        popComponent.OnInit((component, OnSuccess, OnFailure) =>
          {
            var expansionSpace = component["base"].FetchComponent<RectTransform>();
            var cmpItem = (CompleteView)Instantiate(completePrefab, expansionSpace, false);

            cmpItem.clientNameTxt.text = owner;
            cmpItem.contNameTxt.text = challenger;
            // Reward line from item name and quantity; for example, item_name "Coin" and quantity
            // 5 give "Coinx5" followed by the fixed message.
            cmpItem.rewardDescTxt.text = string.Format("{0}x{1}を受け取りました", result.item_name, result.quantity);
            cmpItem.descTxt.gameObject.SetActive(result.giftbox != false);
            // Exactly one of the two hit labels is shown, chosen by big_hit.
            cmpItem.bigHitTxt.gameObject.SetActive(result.big_hit);
            cmpItem.normalHitTxt.gameObject.SetActive(!result.big_hit);
            expansionSpace.sizeDelta = cmpItem.GetComponent<RectTransform>().sizeDelta;

            component["title"].gameObject.SetActive(false);
            component["desc"].gameObject.SetActive(false);

            // Only leftCharaId is checked; when it is positive, both icons are loaded, with
            // rightCharaId used as given.
            if (leftCharaId > 0)
            {
              cmpItem.leftIconImg.sprite = GameResourceManager.Instance.GetSDCharacterImage(leftCharaId);
              cmpItem.rightIconImg.sprite = GameResourceManager.Instance.GetSDCharacterImage(rightCharaId);
            }
            else
            {
              cmpItem.leftIconImg.gameObject.SetActive(false);
              cmpItem.rightIconImg.gameObject.SetActive(false);
            }
          })
          .ShowPopup();
      }

      #endregion
    }
}
