/*
 * Shop button for an in-app billing product: it fills the name, point count and real-money price
 * from a billing item entry, uses the billing point icon when no sprite is set, and always reports
 * zero owned.
 */
using UnityEngine;
using UnityEngine.UI;
using DRAVILOR.Data;
using DRAVILOR.Shop;
using Y3.Utils;

public class BuyIABItemButton : BaseBuyItemButton
{
    protected override void Awake()
    {
        base.Awake();

        if (imgItemIcon.sprite == null)
        {
            imgItemIcon.sprite = ResourceUtil.GetBillingPointIcon();
        }
    }

    public void ShowItemDetail(BillingItemListEntity.IABItem data)
    {
        this.txtName.text = ConvertUtil.ConvertToString(TextData.IDs.BillingItem);
        this.txtNumber.text = TextData.Format(TextData.IDs.Shop_BuyConfirmIABItemNumber, data.point);
        this.txtPrice.text = TextData.Format(TextData.IDs.Shop_BuyConfirmRealMoney, data.price);
    }

    public override int GetHadCount()
    {
        return 0;
    }

    public override void UpdateQuantity()
    {
    }
}
