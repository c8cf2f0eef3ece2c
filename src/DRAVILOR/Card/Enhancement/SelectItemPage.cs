/*
 * Lists the held enhancement items for the chosen card and opens the item setting page when one is
 * picked. OnAppearWindow resolves the card, keeping its ID in a static across visits, and works
 * out whether its level and skill level are at their caps. It then asks the scene controller to
 * refresh items, which calls ShowItems back. ShowItems rebuilds the recycled grid and wires each
 * cell's toggle: picking an item the card can no longer use shows a warning, otherwise it records
 * the item ID and moves on. A capacity subscription keeps the held/capacity counter current, and
 * during the tutorial the shop button is hidden and one item is highlighted.
 */
using System;
using biscuit;
using biscuit.Utils;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using DRAVILOR.Data;
using Y3.Entities;
using DRAVILOR.UI;
using Y3.Utils;
using DRAVILOR.Shop;
using Y3.Scene;
using DRAVILOR.View;
using DRAVILOR.Sound;
using Y3.Tutorial;
using Y3.Card;
using Y3.Card.Enhancement;
using Y3.Data;
using Y3.Itemlist;
using Y3.Sound;

namespace DRAVILOR.Card.Enhancement {
  public class SelectItemPage : BasePage {
    [SerializeField]
    private CardThumbnail card = null;
    [SerializeField]
    private RecycleScrollView scrollRect = null;
    [SerializeField]
    private EnhancementItemView enhanceItmPrefab = null;
    [SerializeField]
    private ToggleGroup tabby = null;
    [SerializeField]
    private CardInfoView cardInfo = null;

    [SerializeField]
    private Text itemCounter = null;
    [SerializeField]
    private Button payButton = null;
    private CardData cardData = null;

    /// <summary>
    /// These are static so they outlive the page instance: lastCardId is reused when OnAppearWindow
    /// gets null data, and lastItemId is written on selection.
    /// </summary>
    private static long lastCardId = 0;
    private static long lastItemId = 0;

    private bool isLevelMax = false;
    private bool isSkillLevelMax = false;

    private CardEnhancementSceneRootController controller;

    private List<RecycleScrollView.BaseItem<EnhancementItemData>> items;

    protected void Awake() {
      // The counter is rebuilt whenever capacity changes; for example, 37 held with a capacity of
      // 200 shows "37/200". The subscription ends with this object.
      UserManager.IData.BoxCapacity
        .Subscribe(capacity => {
          itemCounter.text = string.Format("{0}/{1}",
              DataStore.DisplaySumEnhancementItem,
              capacity);
        }).AddTo(this);
    }

    public override void OnAppearWindow(System.Object data)
    {
      //お引渡しデータはカードのIDです
      if (data != null) {
        // This is an unboxing cast, so data must be a boxed long card ID.
        lastCardId = (long)data;
      }

      // With null data on the first visit, lastCardId is still 0 and the lookup uses key 0.
      cardData = DataStore.CardData[lastCardId];
      //カードのサムネ
      card.SetData(cardData);
      card.SetDisplayMode(CardThumbnail.DisplayMode.Enhancement);
      cardInfo.SetData(cardData);
      scrollRect.gameObject.SetActive(true);
      isLevelMax = cardData.level >= cardData.MasterData().max_level;
      // The skill cap is a fixed 20 here.
      isSkillLevelMax = cardData.active_skill_level >= 20; //20はmaxレベル

      controller = GetSceneRootController<CardEnhancementSceneRootController>();
      // ShowItems is passed as the callback that builds the grid.
      controller.UpdateEnhancementItems(ShowItems, true);

      // Removing before adding leaves exactly one ShowShopPopup listener however often the page
      // appears.
      payButton.onClick.RemoveListener(ShowShopPopup);
      payButton.onClick.AddListener(ShowShopPopup);
    }

    private void ShowItems() {

      var sampleCellRect = enhanceItmPrefab.GetComponent<RectTransform>();
      var cellSize = sampleCellRect.sizeDelta;

      // The cell rect is centred on its pivot, offset half the prefab width left and half its
      // height up.
      scrollRect.SetLayout(
          offset: 1,
          col: 10,
          row: 2,
          cellRect: new Rect(-cellSize.x / 2, cellSize.y / 2, cellSize.x, cellSize.y),
          spacing: scrollRect.Spacing,
          padding: scrollRect.Padding);

      // itemList
      var data = DataStore.EnhancementItemData.Values.ToList();
      // Old cells are cleared first, so the grid holds only cells for the current data.
      scrollRect.RemoveAllItems();
      items = scrollRect.Setup(data, enhanceItmPrefab);

      var index = 0;
      items.ForEach(
          obj => {
            var item = (EnhancementItemView)obj;
            // DataIndex points into data, the same list that was passed to Setup.
            var itemData = data[item.DataIndex];
            // lvMaxならば強化できない表示
            if(itemData.active_skill_level_potential == 0) {
              item.dummyButton.interactable = !isLevelMax;
            }
            else {
              item.dummyButton.interactable = !isSkillLevelMax;
            }
            // 破棄時にトグルグループから外す
            item.toggle
              .OnDestroyAsObservable()
              .Subscribe(_ => {
                  // When a cell is destroyed, its toggle is removed from the group.
                  tabby.UnregisterToggle(item.toggle);
                  });
            item.toggle
              .OnValueChangedAsObservable()
              .Subscribe(enable => {
                  // Only the switch-on event acts; switch-off events, including those from the
                  // loop below, return here.
                  if (!enable) {
                  return;
                  }
                  var selected = data[item.DataIndex];

                  // lvMaxならば強化できない表示
                  if(isLevelMax && selected.active_skill_level_potential == 0) {
                    ShowLevelMax();
                    return;
                  }
                  // lvMaxならば強化できない表示
                  if(isSkillLevelMax && selected.active_skill_level_potential > 0) {
                    ShowLevelMax();
                    return;
                  }

                  Conductor.PlaySE(SEList.system_se_common_button);
                  lastItemId = selected.ID();
                  GotoNextPage(new ItemSettingPage.Model {
                    cardData = cardData,
                    itemData = selected});

                  // Every other cell's toggle is turned off by hand; each of those changes reaches
                  // this handler with false and returns early.
                  foreach (var other in items) {
                  if (other.DataIndex == item.DataIndex) {
                  continue;
                  }
                  ((EnhancementItemView)other).toggle.isOn = false;
                  }
                  }).AddTo(obj.gameObject);
            index++;
          });

      // When both caps are reached no item can be used, so the warning appears as soon as the grid
      // is built.
      if(isLevelMax && isSkillLevelMax) {
        ShowLevelMax();
      }

      // <*				* チュートリアル				* 	*>
      if (TutorialRootController.Tutee) {
        SetTutorial();
      }
      // <*				* /チュートリアル				* 	*>
    }

    private void ShowLevelMax() {
      ModalObject.Popup(
          "Layouts/Prefabs/Modal/GenericMsgBoxOk",
          ConvertUtil.ConvertToString(TextData.IDs.Card_Enh_Warning),
          ConvertUtil.ConvertToString(TextData.IDs.Card_Enh_lvmax_msg),
          ConvertUtil.ConvertToString(TextData.IDs.Ok),
          null, null, null, true,
          new ModalObject.ExtraButtonData[0]);
    }

    /// <summary>
    /// Loads the shop additively, opening at its box capacity purchase screen.
    /// </summary>
    private void ShowShopPopup(){
      SceneTransfer.LoadSceneAdditive(
          "App/Scenes/Shop/ShopScene",
          null,
          "App/Scenes/Shop/ShopAccountingItemScene:BuyBoxCapacity",
          false, true, true);
    }
    // <*				* チュートリアル				* 	*>
    bool is_opened = false;
    private void SetTutorial() {
      payButton.gameObject.SetActive(false);
      // is_opened limits the tutorial dialog to one showing per page instance even if ShowItems
      // runs again, while the shop button is hidden every time.
      if(is_opened) {
        return;
      }
      is_opened = true;
      var data = DataStore.EnhancementItemData.Values.ToList();
      // Picks the cell whose item has master_id 1; First throws if no such item is listed.
      var target = items.Where(arg => data[arg.DataIndex].master_id == 1).First();
      controller.ItemPageDialog(target.gameObject);
    }
    // <*				* /チュートリアル				* 	*>
  }
}
