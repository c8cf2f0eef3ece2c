/*
 * Fills the reward popup for one login bonus entry. The title text id comes from idDictionary by
 * bonus category. The first item with aquired_status 1 supplies the icon and the item name, and
 * for Continue and StartDash entries it also sets the title text.
 */
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Y3.Constants;
using Y3.Utils;
using System;
using Y3.UI;
using Y3.Data;

public class RewardDialog : MonoBehaviour, ModalBase
{
	[Serializable]
	public class StringColorDictionary : SerializableDictionaryBase<BonusCategory, Color> { }
	[Serializable]
	public class StringIDDictionary : SerializableDictionaryBase<BonusCategory, TextData.IDs> { }

	#region SerializeField
	[SerializeField]
	private ExText title = null;
	[SerializeField]
	private Text description = null;
	[SerializeField]
	private Text itemName = null;
	[SerializeField]
	private RectTransform iconSlot = null;
	[SerializeField] 
	private StringColorDictionary colorDictionary = null;
	[SerializeField] 
	private StringIDDictionary idDictionary = null;
	#endregion
    
	// Converter Property
	public StringReactiveProperty FormatConnector { get; set; }

	public void Setup(LoginBonusData basedata)
	{
		BonusCategory category = ConvertUtil.ToEnum(basedata.bonus_category_id, BonusCategory.None);
		TextData.IDs id;
		// Categories missing from the inspector dictionary use LoginBonus_Default.
		if (!idDictionary.TryGetValue(category, out id))
		{
			id = TextData.IDs.LoginBonus_Default;
		}

		title.TextDataId = id;

		if (category.Equals(BonusCategory.Custom))
		{
			// FormatConnector must be assigned before Setup is called for a Custom entry.
			FormatConnector.Value = "???";
		}

		LoginBonusData.BonusItem data = null;
		int index = 0;
		// 取得された報酬を探索.
		foreach (var item in basedata.items)
		{
			if (item.aquired_status == 1)
			{
				data = item;
				break;
			}
			index++;

		}
		// Without a received item, the dialog keeps only the title set above.
		if (data == null)
		{
			return;
		}
		LoginBonusThumbnail.Create(iconSlot, false).SetData(data);

		if (category == BonusCategory.Continue)
		{
			// Continue titles take the item's days as the format argument; StartDash overwrites
			// the title with the entry name.
			title.Format(new object[] { data.days });
		}
		if (category == BonusCategory.StartDash)
		{
			title.text = basedata.name;
		}


		var master = ResourceUtil.ConvertToMasterData(data.item_category_id, data.master_id);
		itemName.text = ResourceUtil.GetItemName(master);
	}
}
