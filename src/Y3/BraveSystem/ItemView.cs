/*
 * Draws one row of the brave component list. SetData takes a Model that pairs a component with its
 * enhancement requirement, shows its name, description and level, and shows the material and coin
 * costs. The enhance button can be pressed only when the requirement says it can be enhanced.
 * ListView reads the stored component and requirement back through the two properties when the
 * row's button is clicked. GetSprite maps a material type to one of the three icons set on the
 * prefab.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using static DRAVILOR.UI.RecycleScrollView;
using UniRx;
using Y3.Scene;
using Y3.Entities;
using UniRx.Triggers;
using Y3.Utils;

namespace Y3.BraveSystem
{
	/// <summary>
	/// アイテムビュー
	/// </summary>
	public class ItemView : BaseItem<ItemView.Model>
	{
		[SerializeField, Header("詳細名"), DisableAttribute]
		private Text nameTxt;
		[SerializeField, Header("概要文"), DisableAttribute]
		private Text datailTxt;
		[SerializeField, Header("現レベル"), DisableAttribute]
		private Text levelTxt;

		[SerializeField]
		public Button button;
		[SerializeField, Header("ブレイブアイコン"), DisableAttribute]
		private Image iconImg;
		[SerializeField, Header(""), DisableAttribute]
		private ResourceView braveCoinView;
		[SerializeField, Header("素材数"), DisableAttribute]
		private ResourceView itemView;
		[SerializeField, Header("素材アイコン"), DisableAttribute]
		private Sprite[] icons;

		/// <summary>
		/// 要件
		/// </summary>
		private BraveSystemEnhamcementRequireData require;
		public BraveSystemEnhamcementRequireData RequireData {
			get {
				return require;
			}
		}

		/// <summary>
		///  コンポーネント
		/// </summary>
		private BraveSystemComponentData comp;
		public BraveSystemComponentData ComponentData{
			get{
				return comp;
			}
		}

		/// <summary>
		/// データ設定
		/// </summary>
		/// <param name="model">Model.</param>
		public override void SetData (ItemView.Model model)
		{
			comp = model.component;
			MasterBraveSystemComponentData master = comp.MasterData ();

			nameTxt.text = master.name;
			datailTxt.text = master.GetDescription (comp.level);

			// The rich-text size tag shrinks the max level. For example, level 3 of 10 reads "Lv 3
			// / 10" with the " / 10" part smaller.
			levelTxt.text = string.Format ("Lv {0}<size=24> / {1}</size>", comp.level, comp.max_level);
			iconImg.sprite = ResourceUtil.GetBraveIcon(master.image_id) ?? iconImg.sprite;

			// The button is shown only while the level is below the master data's max level.
			button.gameObject.SetActive (comp.level < master.max_level);

			if (comp.level >= comp.max_level) {
				button.interactable = false;
				itemView.gameObject.SetActive (false);
				braveCoinView.gameObject.SetActive (false);
			}

			require = model.require;
			itemView.SetIcon (GetSprite(require.itemIdType));
			itemView.Quantity = require.itemQuantity;
			itemView.gameObject.SetActive (require.itemIdType != EvolutionItemData.IDType.None);

			braveCoinView.Quantity = require.cost;
			braveCoinView.gameObject.SetActive (comp.level < comp.max_level);

			// The final interactable state comes from canEnhance, and ListView sets that to false
			// whenever the level has reached max_level.
			button.interactable = require.canEnhance;
		}

		/// <summary>
		/// 該当アイテムのスプライトを取得
		/// </summary>
		/// <param name="idtype">Idtype.</param>
		public Sprite GetSprite(EvolutionItemData.IDType idtype){
			switch (idtype) {
			case EvolutionItemData.IDType.Brave_Resource_1:
				return icons [0];
			case EvolutionItemData.IDType.Brave_Resource_2:
				return icons [1];
			case EvolutionItemData.IDType.Brave_Resource_3:
				return icons [2];
			// Any other type, including None, falls back to the first icon. For None the material
			// view is hidden anyway.
			default:
				return icons [0];
			}
		}

		/// <summary>
		/// モデル
		/// </summary>
		public class Model
		{
			public BraveSystemComponentData component;
			public BraveSystemEnhamcementRequireData require; 
		}
	}
}
