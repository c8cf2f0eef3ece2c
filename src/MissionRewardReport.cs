/*
 * Shows one reward row. A thumbnail is built under the icon, whose own Image is disabled, and the
 * label is the name returned by CreateThumbnail followed by "x" and the quantity.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.Utils;


public class MissionRewardReport : MonoBehaviour {

	[SerializeField]
	Image iconReward = null;
	[SerializeField]
	Text txtReward = null;

	public void Show(MissionUpdateEntity.MissionReward data) {
		SetItemData (data);

	}

	void SetItemData(MissionUpdateEntity.MissionReward data) {
		var itemid = data.item_master_id;

		iconReward.enabled = false;
		var tuple = ResourceUtil.CreateThumbnail( data.item_category, itemid, iconReward.transform as RectTransform);
		txtReward.text = String.Format("{0}x{1}",tuple.Item2,data.quantity);

	}


}
