/*
 * Shows one master-data record as an icon with a title and an optional stack count, built from a
 * prefab under Resources. Create instantiates the prefab under a parent. SetData then checks the
 * runtime type of the record, copies its name into both the title label and the stored name, and
 * picks the icon source for that type. SetStack and HideTextItem toggle the count label separately
 * from SetData, and the getters return whatever SetData and SetStack last stored.
 */
using Y3;
using Y3.View.Thumb;
using Y3.Utils;
using Y3.Constants;
using UnityEngine;
using Y3.Data;
using biscuit.Utils;
using UnityEngine.UI;
using DRAVILOR.View.Thumb;


public class ItemThumbnail : BaseThumb<object>
{
	#region define

	public const string prefabPath = "Layouts/Prefabs/Item/ItemThumbnail";

	#endregion

	#region serialize field

	[SerializeField]
	private Image mainImage = null;

	[SerializeField]
	private Text titleText = null;

	[SerializeField]
	private Text stackText = null;

	#endregion

	#region field

	private string itemName;
	private string itemDesc;
	private int itemStack;

	#endregion

	#region static

	/// <summary>
	/// Loads the prefab from prefabPath on each call and instantiates it; with worldPositionStays
	/// false the copy keeps its local transform values under the parent.
	/// </summary>
	public static ItemThumbnail Create(Transform parent, bool worldPositionStays = false)
	{
		var res = Resources.Load<ItemThumbnail>(prefabPath);
		return (ItemThumbnail)MonoBehaviour.Instantiate(res, parent, worldPositionStays);
	}

	#endregion

	#region property

	public string GetName()
	{
		return this.itemName;
	}

	public int GetStack()
	{
		return this.itemStack;
	}

	public string GetDesc()
	{
		return this.itemDesc;
	}

	#endregion

	public override void Reset()
	{

	}

	/// <summary>
	/// Writes the label and stores the count together, and reactivates the label in case
	/// HideTextItem hid it earlier.
	/// </summary>
	public void SetStack(int stack)
	{
		stackText.text = stack.ToString();
		stackText.gameObject.SetActive(true);
		this.itemStack = stack;
	}

	public void SetImage(Sprite sp)
	{
		this.mainImage.sprite = sp;
	}

	public override void SetData(object m)
	{
		// A null record only logs and swaps in the not-found sprite; the title, name, description
		// and stack keep their previous values.
		if (m == null)
		{
			Debug.LogWarning("no data!!");
			mainImage.sprite = ResourceUtil.GetNotFoundTexture();
			return;
		}
		// Only card data carries a description; every other matched type clears it to an empty
		// string. A record of any unlisted type matches no branch and changes nothing.
		if (m is MasterCardData)
		{
			var data = m as MasterCardData;
			titleText.text = this.itemName = data.name;
			this.itemDesc = data.description;

			mainImage.sprite = GameResourceManager.Instance.GetCardIcon(data.image_id);
		}
		else if (m is MasterAccessoryData)
		{
			var data = m as MasterAccessoryData;
			titleText.text = this.itemName = data.name;
			this.itemDesc = string.Empty;
			// Unlike the other branches, the accessory icon is built by passing the image's
			// RectTransform rather than by assigning a sprite here.
			GameResourceManager.Instance.GetAccessoryIcon(data.unique_id, mainImage.transform as RectTransform);
		}
		else if (m is MasterBraveSystemComponentData)
		{
			var data = m as MasterBraveSystemComponentData;
			long id = data.image_id;
			titleText.text = this.itemName = data.name;
			this.itemDesc = string.Empty;
			mainImage.sprite = ResourceUtil.GetBraveIcon(id);
		}
		else if (m is MasterAdventureData)
		{
			var data = m as MasterAdventureData;
			int id = 0;
			titleText.text = this.itemName = data.name;
			this.itemDesc = string.Empty;
			mainImage.sprite = ResourceUtil.GetAdventureIcon(id);
		}
		else if (m is MasterBundleAdventureData)
		{
			var data = m as MasterBundleAdventureData;
			int id = 0;
			titleText.text = this.itemName = data.name;
			this.itemDesc = string.Empty;
			mainImage.sprite = ResourceUtil.GetAdventureIcon(id);
		}
		else if (m is MasterItemData)
		{
			var data = m as MasterItemData;
			long id = data.image_id;
			titleText.text = this.itemName = data.name;
			this.itemDesc = string.Empty;
			mainImage.sprite = ResourceUtil.GetItemSprite(id);
		}
		
	}

	public override void HideTextItem()
	{
		stackText.gameObject.SetActive(false);
	}
}
