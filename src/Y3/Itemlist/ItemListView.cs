/*
 * Drives the item list screen, where three toggles switch one recycled scroll list between
 * enhancement materials, element (evolution) items and miscellaneous items. Each tab clears the
 * list, sets its layout, builds its rows from DataStore, MasterDataStore and UserManager, and
 * binds press handlers that call the scene root controller. The controller's success callbacks
 * then rebuild the same tab. When the window appears, items are loaded through the controller and
 * the element tab is shown. The shared counter shows box usage only on the enhancement tab.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.Scene;
using Y3.Sound;
using static DRAVILOR.UI.RecycleScrollView;
using Y3.Utils;
using Y3.View;
using UniRx.Triggers;
using DRAVILOR.Sound;

namespace Y3.Itemlist
{
    public class ItemListView : RecycleScrollContainer, IPageViewOnAppear
    {
        [SerializeField]
        private GameObject counter;

        [SerializeField]
        private UnityEngine.UI.Button payButton;

        [SerializeField]
        private EnhancementItemView enhanceItmPrefab;

        [SerializeField]
        private EvolutionItemView evoItmPrefab;

        [SerializeField]
        private MiscItemView miscItemPrefab;

        [SerializeField]
        private Toggle elementItemButton;

        [SerializeField]
        private Toggle enhItemButton;

        [SerializeField]
        private Toggle miscItemButton;

        private ItemListSceneRootController _controller;

        /// <summary>
        /// Resolved lazily from this view's own scene on first use, then cached.
        /// </summary>
        protected ItemListSceneRootController Controller
        {
            get
            {
                if (_controller == null)
                {
                    _controller = SceneTransfer.GetSceneRootController<ItemListSceneRootController>(gameObject.scene);
                }
                return _controller;
            }
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        private void Start()
        {
            // Stays hidden until the enhancement tab turns it on.
            counter.gameObject.SetActive(false);
            recScroll.ScrollRect.SetupPlaceHolder(default(TextData.IDs?));

            // Where(x => x) passes only the switch-on event, so turning a toggle off causes no
            // rebuild.
            enhItemButton.OnValueChangedAsObservable()
                .Where(x => x)
                .Subscribe(isOn => SetEnhItem(isOn));

            elementItemButton.OnValueChangedAsObservable()
                .Where(x => x)
                .Subscribe(isOn => SetElementItem(isOn));

            miscItemButton.OnValueChangedAsObservable()
                .Where(x => x)
                .Subscribe(isOn => SetMiscItem(isOn));

            payButton.onClick.AddListener(ShowShopPopup);
        }

        /// <summary>
        /// Loads the item.
        /// </summary>
        public void OnAppearWindow(object data)
        {
            // The element tab is drawn with isOn false, so no button sound plays for the initial
            // load.
            Controller.LoadItems(() =>
            {
                SetElementItem(false);
            });
        }

        private bool isFirstSE = true;
        /// <summary>
        /// The first call only clears the flag, so the first tab switch is silent and later ones
        /// play the common button sound.
        /// </summary>
        private void PlayButtonSE()
        {
            if (!isFirstSE) Conductor.PlaySE(SEList.system_se_common_button);
            isFirstSE = false;
        }

        /// <summary>
        /// Sets the enh item.
        /// </summary>
        private void SetEnhItem()
        {
            // Parameterless form passed as the success callback after a disposal; it rebuilds the
            // tab without a sound.
            SetEnhItem(false);
        }

        private void SetEnhItem(bool isOn)
        {
            if (isOn)
            {
                PlayButtonSE();
            }

            titleTxt.text = ConvertUtil.ConvertToString(TextData.IDs.EnhanceMaterial);

            recScroll.RemoveAllItems();
            recScroll.SetLayout(
                1,
                10,
                2,
                new Rect(-488, 122, 973, 224),
                recScroll.Spacing,
                recScroll.Padding);
            // Handlers index into this same list, so it must be the one passed to Setup.
            var data = DataStore.EnhancementItemData.Values.ToList();
            var objs = recScroll.Setup(
                    data,
                    enhanceItmPrefab);
            objs.ForEach(obj =>
            {
                var view = (EnhancementItemView)obj;
                // When is_longtap is false the press was normal and opens the sale dialog; when
                // true it opens the item info. DataIndex is read at press time because rows are
                // recycled. AddTo ties the subscription to this object's lifetime.
                view.button.transform.OnLongPointerDownAsObservable().Subscribe((is_longtap) =>
                {
                    var itemData = data[view.DataIndex];
                    if (!is_longtap)
                    {
                        Controller.ProcessDisposeEnhacementItem(itemData, SetEnhItem);
                    }
                    else
                    {
                        ModalUtil.ItemOpen(itemData.MasterData().name, itemData.MasterData().description);
                    }
                }).AddTo(this.gameObject);
            });
            counter.gameObject.SetActive(true);
            // Shows the enhancement-item sum against box capacity, for example 12/50.
            SetCounter(DataStore.DisplaySumEnhancementItem, UserManager.IData.BoxCapacity.Value);
        }

        /// <summary>
        /// Sets the element item.
        /// </summary>
        private void SetElementItem(bool isOn)
        {
            if (isOn)
            {
                PlayButtonSE();
            }

            titleTxt.text = ConvertUtil.ConvertToString(TextData.IDs.ElementItem);

            recScroll.RemoveAllItems();
            recScroll.SetLayout(
                1,
                10,
                2,
                new Rect(-488, 160, 977, 320),
                recScroll.Spacing,
                recScroll.Padding);

            // With no evolution data yet, the list stays empty after the clear above.
            if (DataStore.EvolutionItemData == null)
            {
                return;
            }

            // Takes only ids below StoryStartID, because story items go to the misc tab. Sorting
            // before GroupBy keeps the groups in the order of their lowest id and the members of
            // each group in id order.
            var items = MasterDataStore.GetEvolutionItemData()
                    .Where(arg => arg.id < EvolutionItemData.StoryStartID)
                    .OrderBy(arg => arg.id)
                    .GroupBy(c => c.type_name)
                    .ToList();

            SetEvolutionItem(items);
            counter.gameObject.SetActive(false);
        }

        /// <summary>
        /// Sets the evolution item.
        /// </summary>
        /// <param name="items">Items.</param>
        private void SetEvolutionItem(List<IGrouping<string, MasterEvolutionItemData>> items)
        {
            var viewModels = new List<EvolutionItemView.ViewModel>();

            foreach (var grp in items)
            {
                var vm = new EvolutionItemView.ViewModel(grp.Key, null, null, null);
                viewModels.Add(vm);

                var itemData = grp.ToArray();
                for (int i = 0; i < itemData.Length; i++)
                {
                    var master_id = itemData[i].id;
                    // Picks the slot from the id's tens digit: 1023 % 100 = 23, then / 10 = 2,
                    // then minus 1 gives slot 1. The code expects that digit to be 1, 2 or 3, one
                    // for each slot.
                    var indexer = (int)master_id % 100 / 10 - 1;
                    var data = DataStore.EvolutionItemData.Values.FirstOrDefault(arg => arg.master_id == master_id);

                    // An item the user does not own gets a record carrying only master_id, so its
                    // slot is still drawn from master data.
                    if (data == null)
                    {
                        data = new EvolutionItemData();
                        data.master_id = master_id;
                    }

                    vm.data[indexer] = data;
                }
            }

            // UI 表示
            recScroll.Setup(viewModels, evoItmPrefab);
        }

        public override void SetCounter(int min, int max)
        {
            // For example, min 12 and max 50 display as 12/50.
            minCountTxt.text = string.Format("{0}/{1}", min, max);
        }

        private void SetMiscItem()
        {
            SetMiscItem(false);
        }

        /// <summary>
        /// Sets the misc item.
        /// </summary>
        private void SetMiscItem(bool isOn)
        {
            if (isOn)
            {
                PlayButtonSE();
            }

            titleTxt.text = ConvertUtil.ConvertToString(TextData.IDs.Misc);

            recScroll.RemoveAllItems();
            recScroll.SetLayout(
                1,
                10,
                2,
                new Rect(-488, 122, 973, 224),
                recScroll.Spacing,
                recScroll.Padding);

            // Rows go in this order: owned stamina items, then the brave coin row, then story
            // items.
            var views = new List<MiscItemView.ViewModel>();
            DataStore.StaminaItemData
                .Values
                .Where(arg => arg.quantity > 0)
                .All(arg =>
                {
                    var vm = new MiscItemView.ViewModel(MiscItemView.ViewType.StaminaItem);
                    vm.staminaItemData = arg;
                    views.Add(vm);
                    return true;
                });

            // The coin row appears only when the display balance is positive.
            if (UserManager.IData.GetDisplayBraveCoinPoint() > 0)
            {
                var bravecoin = new MiscItemView.ViewModel(MiscItemView.ViewType.BraveCoin);
                bravecoin.quantity = UserManager.IData.GetDisplayBraveCoinPoint();
                views.Add(bravecoin);
            }

            // A null evolution store yields no story rows.
            var evollist = DataStore.EvolutionItemData == null ? new List<EvolutionItemData>() : DataStore.EvolutionItemData.Values
                .Where(arg => arg.master_id >= EvolutionItemData.StoryStartID)
                .OrderBy(arg => arg.master_id)
                .ToList();

            foreach (var d in evollist)
            {
                var vm = new MiscItemView.ViewModel(MiscItemView.ViewType.StoryItem);
                vm.evolutionItemData = d;
                vm.quantity = d.quantity;
                views.Add(vm);
            }

            var objs = recScroll.Setup(views, miscItemPrefab);
            objs.ForEach(obj =>
            {
                var view = (MiscItemView)obj;

                view.button.transform.OnLongPointerDownAsObservable()
                    .Subscribe(is_longtap =>
                    {
                        var viewmodel = views[view.DataIndex];

                        // Only stamina rows react. A normal press asks to use one and rebuilds
                        // this tab on success; a long press opens its info. Brave coin and story
                        // rows ignore both.
                        if (!is_longtap)
                        {
                            if (viewmodel.type == MiscItemView.ViewType.StaminaItem)
                            {
                                ItemListSceneRootController.ProcessUseStaminaItem(viewmodel.staminaItemData, this.SetMiscItem);
                            }
                        }
                        else if (is_longtap)
                        {
                            if(viewmodel.type == MiscItemView.ViewType.StaminaItem)
                            {
                                ModalUtil.ItemOpen(viewmodel.staminaItemData.MasterData().name, viewmodel.staminaItemData.MasterData().description);
                            }
                        }
                    }).AddTo(this.gameObject);
            });
            counter.gameObject.SetActive(false);
        }

        /// <summary>
        /// ショップ画面表示
        /// </summary>
        private void ShowShopPopup()
        {
            // Opens the shop scene additively on top of this one.
            SceneTransfer.LoadSceneAdditive("App/Scenes/Shop/ShopScene", null, "App/Scenes/Shop/ShopAccountingItemScene:BuyBoxCapacity", false, true, true);
        }
    }
}
