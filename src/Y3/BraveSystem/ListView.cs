/*
 * Builds the brave component list screen. Setup keys the components by id, loads the three
 * material counts and the coin balance into resource views, works out each component's enhancement
 * requirement and whether the user can afford it, and fills the recycled scroll view with ItemView
 * rows. A row's button opens a confirm dialog whose submit asks the root controller to run the
 * enhancement. On completion the dialog shows the result, the stored component is replaced and the
 * whole list is rebuilt. Start wires the close button to unload through the root controller.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;
using Y3.Data;
using static DRAVILOR.UI.RecycleScrollView;
using UniRx;
using Y3.Scene;
using Y3.Utils;
using DRAVILOR.UI;

namespace Y3.BraveSystem
{
	/// <summary>
	/// 勇気レベルの一覧
	/// </summary>
	public class ListView : MonoBehaviour 
	{
		[SerializeField, Header("リストビュー")]
		private RecycleScrollView scrollview;
		[SerializeField, Header("アイテムのモデル")]
		private ItemView itemPrefab;
		[SerializeField, Header("リストを閉じるボタン")]
		private Button closeButton;

		[SerializeField, Header("素材1所持数"), DisableAttribute]
		private ResourceView item1View;
		[SerializeField, Header("素材2所持数"), DisableAttribute]
		private ResourceView item2View;
		[SerializeField, Header("素材3所持数"), DisableAttribute]
		private ResourceView item3View;
		[SerializeField, Header("所持勇気ポイント"), DisableAttribute]
		private ResourceView braveCoinView;

		[SerializeField, Header("確認ダイアログのプレファブ")]
		private ModalComponent confirmDialogPrebfab;
		[SerializeField, Header("確認ダイアログ"), DisableAttribute]
		private ConfirmDialog confirmDialog;

		/// <summary>
		/// 画面遷移管理者
		/// </summary>
		private RootController controller;
		private Dictionary<EvolutionItemData.IDType, ResourceView> itemStat;
		/// <summary>
		/// 取得したコンポーネントたち
		/// </summary>
		private Dictionary<long, BraveSystemComponentData> components;

		/// <summary>
		/// スタート時
		/// </summary>
		void Start () 
		{
			
			// 画面遷移管理者を取得
			controller = SceneTransfer.GetSceneRootController<RootController> (gameObject.scene);
			// ×ボタンを押したときの処理
			closeButton.onClick.AddListener (() => {
				controller.Unload();
			});	
		}
			
		/// <summary>
		/// リストのセットアップ
		/// </summary>
		/// <param name="data">Data.</param>
		public void Setup(List<BraveSystemComponentData> data)
		{
			// ToDictionary throws if two components share an id.
			Setup(data.ToDictionary(arg => arg.id, arg => arg));
		}

		/// <summary>
		/// リストのセットアップ
		/// </summary>
		/// <param name="comp">Comp.</param>
		private void Setup(Dictionary<Int64, BraveSystemComponentData> comp)
		{
			components = comp;
			item1View.SetData(EvolutionItemData.IDType.Brave_Resource_1);
			item2View.SetData(EvolutionItemData.IDType.Brave_Resource_2);
			item3View.SetData(EvolutionItemData.IDType.Brave_Resource_3);
			// None maps to a new ResourceView whose Quantity stays 0. Requirements without a
			// material still find an entry, and they pass the material check only when their
			// itemQuantity is 0.
			itemStat = new Dictionary<EvolutionItemData.IDType, ResourceView> () {
				{EvolutionItemData.IDType.None,new ResourceView()},
				{EvolutionItemData.IDType.Brave_Resource_1,item1View},
				{EvolutionItemData.IDType.Brave_Resource_2,item2View},
				{EvolutionItemData.IDType.Brave_Resource_3,item3View},

			};
			List<ItemView.Model> models = new List<ItemView.Model> ();
			// All is used as a loop. The lambda always returns true, so every component gets a
			// model.
			comp.Values.All (arg => {
				BraveSystemEnhamcementRequireData require = LogicUtil.GetBraveSystemEnhacementRequire(arg);
				if(require != null){
					// Example: level 3 of max 5, cost 100, balance 250, and 4 of material 2 needed
					// while holding 3. Because 4 > 3, canEnhance is false. The held count is the
					// resource view's value after it is capped at DisplayMaxCount.EvolutionItem.
					require.canEnhance = arg.level < arg.max_level && require.cost <= UserManager.IData.BraveCoinPoint.Value && !(require.itemQuantity>itemStat[require.itemIdType].Quantity);
				}else{
					// When no requirement is found, the row gets default costs and cannot be
					// enhanced.
					require = new BraveSystemEnhamcementRequireData(){
						canEnhance = false
					};
				}
				models.Add (new ItemView.Model () {
					component = arg,
					require = require
				});
				return true;
			});
			// Setup runs again after every enhancement, so the old rows are cleared before new
			// ones are created.
			scrollview.RemoveAllItems ();
			List<BaseItem<ItemView.Model>> items = scrollview.Setup<ItemView.Model> (models, itemPrefab);
			items.Select (t => (ItemView)t).All (t => {
				// AddTo ties each click subscription to this list's GameObject, so they are
				// disposed when that object is destroyed.
				t.button.OnClickAsObservable().Subscribe(_ => ShowDetail(t)).AddTo(gameObject);
				return true;
			});
			// The limit is set before Quantity because the setter caps the value at the current
			// limit. EnableFormat then redraws the number with thousands separators.
			braveCoinView.displayQuantityLimit = DisplayMaxCount.BraveCoinPoint;
			braveCoinView.Quantity = UserManager.IData.BraveCoinPoint.Value;
			braveCoinView.EnableFormat = true;
		}
			
		/// <summary>
		/// 強化ダイアログ表示
		/// </summary>
		/// <param name="item">Item.</param>
		private void ShowDetail(ItemView item){
			new ModalObject (confirmDialogPrebfab).OnInit (delegate(Dictionary<string, ModalComponent> component, UnityEngine.Events.UnityAction OnSuccess, UnityEngine.Events.UnityAction OnFailure) {
				// The dialog's ConfirmDialog is taken from the component registered as "base" and
				// kept in a field, so that OnCompleteEnhacement can show the result in it.
				confirmDialog = component ["base"].FetchComponent<ConfirmDialog> ();
				// The held count passed in is the list's count for the requirement's material
				// type.
				confirmDialog.SetData(item.RequireData,item.ComponentData,item.GetSprite(item.RequireData.itemIdType),itemStat[item.RequireData.itemIdType].Quantity);
				confirmDialog.submitButton.OnClickAsObservable().Subscribe(_ => 
					controller.ProcessEnhancement(item.ComponentData,item.RequireData,OnCompleteEnhacement)
				).AddTo(gameObject);
			}).ShowPopup (0);
		}

		/// <summary>
		/// 強化完了後の処理
		/// </summary>
		/// <param name="data">Data.</param>
		private void OnCompleteEnhacement(BraveSystemComponentData data){
			// The result goes to the most recently opened confirm dialog before the list behind it
			// is rebuilt.
			confirmDialog.RecieveResult (data);
			components [data.id] = data;
            // Rebuilding reads the material counts and coin balance again, so costs and canEnhance
            // are worked out afresh for every row.
            Setup(components);
        }
	}
}
