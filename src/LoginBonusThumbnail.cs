/*
 * Reward thumbnail for one login bonus item. Create instantiates the prefab under a parent.
 * SetData writes the amount and builds the item image inside thumb through ResourceUtil, with
 * item_category_id cast straight to ItemCategory.
 */
using System;
using Y3.View.Thumb;
using Y3.Utils;
using Y3.Constants;
using UnityEngine;
using Y3.Data;
using UnityEngine.UI;
using Object = UnityEngine.Object;
/// <summary>
/// ログインボーナス報酬サムネイル.
/// </summary>
public class LoginBonusThumbnail : MonoBehaviour
{
	#region define

	public const string prefabPath = "Layouts/Prefabs/LoginBonus/LoginBonusThumbnail";

	#endregion

	#region serialize field

	[SerializeField] private Text stackText = null;

    [SerializeField] private RectTransform thumb = null;

    #endregion

    #region static

    public static LoginBonusThumbnail Create(Transform parent, bool worldPositionStays = false)
    {
        var res = Resources.Load<LoginBonusThumbnail>(prefabPath);
        return (LoginBonusThumbnail)UnityEngine.Object.Instantiate(res, parent, worldPositionStays);
    }

    #endregion

    public void SetData(LoginBonusData.BonusItem data)
    {
        stackText.text = data.amount.ToString();

        var category = (ItemCategory)data.item_category_id;
        ResourceUtil.CreateThumbnail(category, data.master_id, thumb);

        switch (category)
        {
            case ItemCategory.Card:
            case ItemCategory.Accessory:
                // Card and Accessory thumbnails are shifted 16 units down inside the frame.
                thumb.transform.localPosition = new Vector3(0f, -16f, 0f);
                break;
        }
    }
}
