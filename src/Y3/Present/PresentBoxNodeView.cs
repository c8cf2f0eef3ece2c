using System;
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.Utils;

namespace Y3.Present
{
	/// <summary>
	/// One gift of the present box list: its title, what it gives and how many, and a date. A gift
	/// in the box shows the date it can be received by and the receive button; a received one
	/// shows when it was received and no button.
	/// </summary>
	public class PresentBoxNodeView : DRAVILOR.UI.RecycleScrollView.BaseItem<PresentData>
	{
		[SerializeField] private Text titleText;
		[SerializeField] private Text nameText;
		[SerializeField] private Text dateText;
		[SerializeField] private RectTransform icon;
		[SerializeField] private Button receiveBtn;

		public Button ReceiveBtn
		{
			get { return receiveBtn; }
		}

		public override void SetData(PresentData data)
		{
			titleText.text = data.title;
			nameText.text = string.Format("{0} x{1}", data.name, data.quantity);
			foreach (Transform child in icon)
			{
				Destroy(child.gameObject);
			}
			ResourceUtil.CreateThumbnail(data.item_category_id, data.item_id, icon);

			bool history = data.type == PresentType.History;
			int at = history ? data.received_at : data.receivable_at;
			dateText.text = at > 0 ? DateTimeOffset.FromUnixTimeSeconds(at).LocalDateTime.ToString("yyyy/MM/dd HH:mm") : string.Empty;
			// Cells are reused as the list scrolls, so a button disabled by a claim is turned back on.
			receiveBtn.gameObject.SetActive(!history);
			receiveBtn.interactable = true;
		}
	}
}
