/*
 * Fills one recycled list row for an enhancement item: the name, the displayed count, the
 * description, the control states and a thumbnail.
 */
using static DRAVILOR.UI.RecycleScrollView;
using Y3.Data;
using UnityEngine.UI;
using UnityEngine;
using UniRx;

namespace Y3.Itemlist
{
	public class EnhancementItemView : BaseItem<EnhancementItemData>
	{
		[SerializeField]
		private Text title;
		[SerializeField]
		private Text countTxt;
		[SerializeField]
		private Text descTxt;
		[SerializeField]
		public Button button;
		[SerializeField]
		public Button dummyButton;
		[SerializeField]
		private RectTransform thumbTarget;
		[SerializeField]
		public Toggle toggle;
		EnhancementItemThumbnail thumb;

		public override void SetData(EnhancementItemData d)
		{
			MasterEnhancementItemData item = d.MasterData();

			title.text = item.name;
			countTxt.text = d.GetDisplayQuantity().ToString();
			descTxt.text = d.MasterData().description;

			if(button) {
				// Controls accept input only while at least one item is held; button and toggle
				// may be absent, but dummyButton must be assigned.
				button.interactable = d.quantity > 0;
			}
			if(toggle)
			{
				toggle.interactable = d.quantity > 0;
			}
			dummyButton.interactable = d.quantity > 0;

			// The thumbnail is created once under thumbTarget and reused when the row receives new
			// data.
			if(thumb != null) {
				thumb.SetData(item);
			} else {
				thumb = EnhancementItemThumbnail.Create(thumbTarget);
				thumb.SetData(item);
			}
		}
	}
}
