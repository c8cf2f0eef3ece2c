/*
 * Abstract base for shop item buttons. SetData stores a shop item, picks a background sprite by
 * the paying resource, derives the remaining purchase count, toggles availability and writes the
 * formatted price. Clicking the buy button invokes onSelect, which the list owner assigns.
 * Subclasses supply the owned count and the quantity display.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DRAVILOR.Data;
using Y3.Utils;

namespace DRAVILOR.Shop
{
    public abstract class BaseBuyItemButton : MonoBehaviour
    {

        [SerializeField] protected Text txtName;
        [SerializeField] protected Button btnBuy;

        [SerializeField] protected Image imgItemIcon;
        [SerializeField] protected Image bgImg;
        [SerializeField] protected Text txtPrice;

        [SerializeField] protected Text txtNumber;

        const string materialPath = "Materials/UIHSV";
        static Material _soldout;
        /// <summary>
        /// Built on first access and then shared by all instances: a copy of the UIHSV material
        /// with _Sat set to 0, so the loaded base material itself is not altered.
        /// </summary>
        protected static Material SoldOutMaterial
        {
            get
            {
                if (_soldout == null) 
                {
                    Material base_mat = Resources.Load<Material>(materialPath);
                    _soldout = new Material(base_mat);
                    _soldout.SetFloat("_Sat", 0);
                }
                return _soldout;
            }
        }

        [SerializeField] protected GameObject soldOutMark;

        public Action onSelect;

        bool available;
        public bool Available
        {
            get { return available; }
            // Setting this enables the buy button and hides the sold-out mark together, so both
            // always match the stored flag.
            set
            {
                this.btnBuy.interactable = value;
                this.soldOutMark.gameObject.SetActive(!value);
                available = value;
            }
        }

        protected virtual void Awake()
        {
            soldOutMark.SetActive(false);
            
        }

        protected virtual void Start()
        {
			btnBuy.onClick.AddListener(() => 
            {
                if (this.onSelect != null)
                {
                    this.onSelect();
                }
            });
        }

        public ShopEntity.ShopItem ShopItem { get; set; }

        public virtual void SetData(ShopEntity.ShopItem itemData)
        {
            ShopItem = itemData;

            if (bgImg != null)
            {
                // Resource ids other than the three listed leave the background sprite as it was.
                switch (itemData.consumption_resource_id)
                {
                    // 有償バトルポイント購入
                    case ConsumptionResourceId.BillingPoint:
                        bgImg.sprite = ResourceUtil.GetBillingShopItemBg();
                        break;
                    // ゲームコイン購入
                    case ConsumptionResourceId.GameCoinPoint:
                        bgImg.sprite = ResourceUtil.GetGameCoinShopItemBg();
                        break;
					// 無償バトルポイント購入
                    case Data.ConsumptionResourceId.BraveCoinPoint:
                        bgImg.sprite = ResourceUtil.GetBraveCoinShopItemBg();
                        break;
                }
            }

            // For example a limit of 5 with 2 bought gives Remain 3 and Available true; 5 of 5
            // gives Remain 0 and shows the sold-out mark.
            Remain = itemData.purchase_limit_quantity - itemData.purchased_quantity;

            this.Available = itemData.purchased_quantity < itemData.purchase_limit_quantity;


            txtPrice.text = itemData.CurrentPrice().ToString("N0");
        }

        public abstract int GetHadCount();
        public abstract void UpdateQuantity();

        public virtual int Remain {
            get;
            protected set;
        }
    }
}
