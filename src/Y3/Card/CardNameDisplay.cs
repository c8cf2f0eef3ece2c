/*
 * Fills a card's name, rarity, element, potential and attack-range labels from its master data.
 * Optional labels switch between two layouts.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.Utils;

namespace Y3.Card
{
	public class CardNameDisplay : MonoBehaviour
	{
		[SerializeField]
		private Text cardNameLabel;

		[SerializeField]
		private Text cardNickNameLabel;

		[SerializeField]
		private Image rarityIcon;

		[SerializeField]
		private Image elementIcon;

		[SerializeField]
		private Text distanceTxt;

		[SerializeField]
		private Text potential;

		private string[] rarelity = new string[4]
		{
			"N",
			"R",
			"SR",
			"SSR"
		};

		public void SetData(CardData data, bool distanceShort = false)
		{
			MasterCardData master = data.MasterData();
			// Without a separate nickname label, nickname and name share one label, so nickname
			// "A" and name "B" give "A B".
			if (cardNickNameLabel == null)
			{
				cardNameLabel.text = string.Format("{0} {1}", master.nickname, master.name);
			}
			else
			{
				cardNickNameLabel.text = master.nickname;
				cardNameLabel.text = master.name;
				cardNickNameLabel.gameObject.SetActive(true);
				// The nickname label is turned on first and hidden again when the nickname is null
				// or empty, so a reused display resets correctly.
				if (string.IsNullOrEmpty(master.nickname))
				{
					cardNickNameLabel.gameObject.SetActive(false);
				}
			}
			rarityIcon.sprite = ResourceUtil.GetRarityIcon((CardRarity)master.rarity);
			elementIcon.sprite = ResourceUtil.GetElementIcon((Element)master.element, ResourceUtil.Size.CS);
			if (potential != null)
			{
				potential.text = data.PotentialDisplayName();
			}
			string attackName = master.GetAttackName();
			// Short mode keeps only the first character of the attack name.
			if (distanceShort)
			{
				attackName = attackName.Substring(0, 1);
			}
			distanceTxt.text = attackName;
		}
	}
}
