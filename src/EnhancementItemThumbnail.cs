/*
 * Builds enhancement item thumbnails: Create instantiates the prefab from Resources under a
 * parent, and SetData sets the icon sprite and selects frame and background variants from the
 * master data.
 */
using UnityEngine;
using Y3.Data;
using Y3.Utils;
using UnityEngine.UI;
using Y3.View.Thumb;
using DRAVILOR.View.Thumb;

public class EnhancementItemThumbnail : BaseThumb<MasterEnhancementItemData>
{
	public const string prefabPath = "Layouts/Prefabs/Item/EnhancementItemThumbnail";

	public ImageSwapper frame;
	public ImageSwapper bg;
	public Image icon;

	public static EnhancementItemThumbnail Create(Transform parent, bool worldPositionStays = false) {
		// The prefab is loaded from Resources on every call, and each call returns a new instance.
		var origin = Resources.Load<EnhancementItemThumbnail>(prefabPath);
		return Instantiate(origin, parent, worldPositionStays);
	}

	public override void SetData(MasterEnhancementItemData data)
	{
		icon.sprite = ResourceUtil.GetItemSprite(data.image_id);
		frame.SetIndex(data.GetFrameIndex());
		bg.SetIndex(data.GetBgIndex());
	}
}
