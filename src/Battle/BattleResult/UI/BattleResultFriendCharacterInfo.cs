/*
 * Shows one character of a friend on the friend panel: the level, the potential bonus when it is
 * above zero, and a card thumbnail with evolution icons. Play only returns when the row is
 * disabled and otherwise does nothing.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Y3;
using Y3.Data;
using Y3.Sound;
using Y3.Utils;
using BitmapFontRenderer;

namespace Battle.BattleResult.UI
{
	public class BattleResultFriendCharacterInfo : MonoBehaviour
	{
		[SerializeField]
		private FormatText levelText;
		[SerializeField]
		private FormatText addPointText;

		CardThumbnail cardThumbnail;

		[SerializeField]
		private CardThumbnail cardThumbnailPrefab;

		[SerializeField]
		private GameObject carcThumbnailRoot;
		private BattleResultFriendPanelParameter.FriendInfo p = null;

		/// <summary>
		/// Only Disable sets this; Setup leaves it as it is.
		/// </summary>
		private bool isDisable = true;

		public void Show(bool flg)
		{
			this.gameObject.SetActive(flg);
		}

		public void Disable()
		{
			isDisable = true;
			this.Show(false);
		}

		public void Play()
		{
			if (isDisable)
			{
				return;
			}
		}

		public void Setup(BattleResultFriendPanelParameter.FriendInfo p)
		{
			this.p = p;
			this.levelText.Format(p.level);
			this.addPointText.Format(p.potential);
			// A potential of 0 or less hides the bonus text.
			this.addPointText.gameObject.SetActive(0 < p.potential);
			ChangeCharaImage(p);
		}

		/// <summary>キャラクターイラストを変更する</summary>
		private void ChangeCharaImage(BattleResultFriendPanelParameter.FriendInfo p)
		{
			cardThumbnail = Instantiate(cardThumbnailPrefab);
			cardThumbnail.transform.SetParent(carcThumbnailRoot.transform);
			cardThumbnail.transform.localScale = Vector3.one;
			cardThumbnail.transform.localPosition = Vector3.zero;

			var charaData = MasterDataStore.GetCardData(p.charaId);
			if (charaData != null)
			{
				cardThumbnail.SetData(charaData);
				// Example: evolution 3 gives 2 icons, and evolution 0 or 1 gives 0 because Max
				// clamps the result at zero.
				var evolutionCnt = Mathf.Max(0, p.evolution - 1); //*friend
				cardThumbnail.SetEvolutionIcons(evolutionCnt); //*friend
				cardThumbnail.gameObject.SetActive(true);
			}
			else
			{
				// For an unknown charaId, the thumbnail is still instantiated but hidden.
				cardThumbnail.gameObject.SetActive(false);
			}
		}
	}
}
