using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Y3.Data;

namespace Y3.BraveSystem
{
	/// <summary>
	/// 表示するリソースビュー
	/// </summary>
	public class ResourceView : MonoBehaviour
	{
		[SerializeField]
		private Image icon;
		[SerializeField]
		private Text quantity;

		private bool enableFormat = false;
		[HideInInspector]
		public int displayQuantityLimit = 999;

		private int _quantity;

		/// <summary>
		/// 3桁ごとの表示を有効にする
		/// </summary>
		/// <value><c>true</c> if enable format; otherwise, <c>false</c>.</value>
		public bool EnableFormat
		{
			set
			{
				enableFormat = value;
				// Redraws the current value right away; "N0" gives group separators, e.g. 12345 as
				// "12,345" in an en-US culture.
				quantity.text = !enableFormat ? _quantity.ToString () : _quantity.ToString ("N0");
			}
			get { return enableFormat; }
		}

		/// <summary>
		/// リソースの個数
		/// </summary>
		/// <value>The quantity.</value>
		public int Quantity
		{
			set
			{
				// Values above displayQuantityLimit are stored clamped, so reading Quantity back
				// gives the capped value, not the real count.
				_quantity = Mathf.Min (displayQuantityLimit, value);
				quantity.text = !enableFormat ? _quantity.ToString () : _quantity.ToString ("N0");
			}
			get { return _quantity; }
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		private void Awake(){
			
		}

		/// <summary>
		/// データのセットアップ
		/// </summary>
		/// <param name="item">Item.</param>
		public void SetData(EvolutionItemData item)
		{
			SetData (item.master_id, item.quantity);
		}
		/// <summary>
		/// アイテムIDからアイテム個数をセットアップ
		/// </summary>
		/// <param name="itemIdType">Item identifier type.</param>
		public void SetData(EvolutionItemData.IDType itemIdType)
		{
			// A missing item shows 0; the limit is set before Quantity so the item cap applies.
			EvolutionItemData item = DataStore.EvolutionItemData.Values.FirstOrDefault (i => i.master_id == (int)itemIdType);
			displayQuantityLimit = DisplayMaxCount.EvolutionItem;
			Quantity = item == null ? 0 : item.quantity;
		}
			
		/// <summary>
		/// データのセットアップ
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="quantity">Quantity.</param>
		private void SetData(long itemId, int quantity)
		{
			Quantity = quantity;
		}

		/// <summary>
		/// 表示するスプライトをセットする
		/// </summary>
		/// <param name="sprite">Sprite.</param>
		public void SetIcon(Sprite sprite){
			icon.sprite = sprite;
		}
	}
}
