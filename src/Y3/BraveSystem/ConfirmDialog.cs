/*
 * Shows the enhancement confirmation for one brave component and then its result in the same
 * dialog by switching between a confirm view and a result view. SetData fills the confirm view
 * with the current and next level, the coin and material cost, and what the user holds.
 * RecieveResult is called once the enhancement completes; it plays a sound, spawns a happy SD
 * character and passes the new data to the result view. The submit button is public so that the
 * opener can attach the enhancement request to it.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using static DRAVILOR.UI.RecycleScrollView;
using UniRx;
using Y3.Scene;
using Y3.Entities;
using UniRx.Triggers;
using Y3.Utils;
using Y3.Sound;
using Battle.BattleMain;
using DRAVILOR.Sound;

namespace Y3.BraveSystem
{
    public class ConfirmDialog : MonoBehaviour
    {
        [SerializeField, Header("詳細名"), DisableAttribute]
        private Text nameTxt;

        [SerializeField, Header("概要文"), DisableAttribute]
        private Text datailTxt;

        [SerializeField, Header("現レベル"), DisableAttribute]
        private Text levelTxt;

        [SerializeField, Header("次概要文"), DisableAttribute]
        private Text nextDatailTxt;

        [SerializeField, Header("次レベル"), DisableAttribute]
        private Text nextlevelTxt;

        [SerializeField, Header("所有勇気レベル"), DisableAttribute]
        private Text maxBraveCoinTxt;

        [SerializeField, Header("素材所有数"), DisableAttribute]
        private Text maxResourceTxt;
        
		[SerializeField, Header("強化するボタン")]
		public Button submitButton;

		[SerializeField, Header("ブレイブアイコン"), DisableAttribute]
		private Image iconImg;

		[SerializeField, Header("勇気レベル"), DisableAttribute]
		private ResourceView braveCoinView;

		[SerializeField, Header("素材数"), DisableAttribute]
		private ResourceView itemView;

		[SerializeField]
		private RectTransform charaTarget;

		// 2種のビュー--------
		[SerializeField, Header("")]
		private Transform confirmView; 
		[SerializeField, Header("")]
		private ResultView resultView;
		// 2種のビュー--------
			
		/// <summary>
		/// ダイアログのセットアップ
		/// </summary>
		public void SetData(BraveSystemEnhamcementRequireData require,BraveSystemComponentData data, Sprite icon, int hasItemQuantity)
		{
            // Resetting both views here makes the dialog start on the confirmation side even if it
            // was last showing a result.
            confirmView.gameObject.SetActive(true);
            resultView.gameObject.SetActive(false);

			MasterBraveSystemComponentData master = data.MasterData ();

			nameTxt.text = master.name;
			levelTxt.text = string.Format ("Lv {0}", data.level);
			datailTxt.text = master.GetDescription (data.level);

			nextlevelTxt.text = string.Format ("Lv {0}",(data.level+1));
			nextDatailTxt.text = master.GetDescription ((data.level+1));

			// If no icon is found for the image id, the sprite already set on the prefab stays.
			iconImg.sprite = ResourceUtil.GetBraveIcon(master.image_id) ?? iconImg.sprite;
			itemView.SetIcon (icon);
			itemView.Quantity = require.itemQuantity;
			// The material cost is hidden when the requirement names no material type.
			itemView.gameObject.SetActive (require.itemIdType != EvolutionItemData.IDType.None);

			braveCoinView.Quantity = require.cost;

			// The held amount is shown after a slash next to the required amount. The coin figure
			// comes from the user data's display value.
			maxBraveCoinTxt.text =  string.Format ("/{0}", UserManager.IData.GetDisplayBraveCoinPoint());
			// The caller supplies the held count of the required material. ListView takes it from
			// its capped resource view.
			maxResourceTxt.text = string.Format ("/{0}", hasItemQuantity);
		}

		/// <summary>
		/// 強化結果をセット
		/// </summary>
		/// <param name="data">Data.</param>
		public void RecieveResult(BraveSystemComponentData data){
            Conductor.PlaySE(SEList.system_se_005);
			SDCharacterController sD = EffectCreator.CreateSDCharacter (charaTarget, false);
			sD.SetHappy ();
			confirmView.gameObject.SetActive (false);
            resultView.gameObject.SetActive(true);

			resultView.SetData (data);
		}
    }
}
