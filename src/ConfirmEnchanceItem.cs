/*
 * Fills a confirmation modal for using enhancement items on a card: item name and thumbnail, the
 * amount to use, the current and remaining quantity, and the coin cost worked out by
 * LogicUtil.CalcRequiredEnhacementMoney from the amount, card and item.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Utils;
using Y3.Card.Enhancement;
using Y3.Data;

public class ConfirmEnchanceItem : MonoBehaviour, ModalBase
{
	[SerializeField]
	private RectTransform itemSlot;

	[SerializeField]
	private Text itemLabel;

	[SerializeField]
	private Text itemRequiredLabel;

	[SerializeField]
	private Text itemCurrentLabel;

	[SerializeField]
	private Text itemLeftLabel;

	[SerializeField]
	private PaymentInfoView consumeCoinDisplay;

	public void SetupData (CardData targetCard, EnhancementItemData i, int useItem)
	{
		var t = EnhancementItemThumbnail.Create (itemSlot, false);
		var data = i.MasterData ();
		itemLabel.text = data.name;

		itemRequiredLabel.text = useItem.ToString ();
		itemCurrentLabel.text = i.GetDisplayQuantity().ToString();
		// The remaining count is quantity minus useItem, passed through GetDisplayQuantity;
		// holding 10 and using 3 shows the display form of 7.
		itemLeftLabel.text = i.GetDisplayQuantity(i.quantity - useItem).ToString();

		t.SetData (data);

		var consume = LogicUtil.CalcRequiredEnhacementMoney (useItem, targetCard, i);
		// The payment view is reset before the new cost is set.
		consumeCoinDisplay.Reset ();
		consumeCoinDisplay.SetData (consume);
	}
}
