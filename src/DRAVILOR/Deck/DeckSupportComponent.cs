/*
 * Shows one deck slot's contents and remembers its cost. Setup fills the slot with either a card's
 * stats, skill and cost or an accessory's cost, shows "---" for an empty slot, and stores Cost.
 * SetupFamiliarLevel then overlays a supporter's friendship bonus with the main card onto the
 * familiarity label and cost text. Setup resets the cost styling for cards, so it has to run
 * before SetupFamiliarLevel.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Utils;
using DRAVILOR.Data;
using Y3.Deck;
using Y3.Data;

namespace DRAVILOR.Deck
{
    public class DeckSupportComponent : MonoBehaviour
    {
        [SerializeField]
        DeckSlot slot;

        [SerializeField]
        Text hpText;

        [SerializeField]
        Text hpAddText;


        [SerializeField]
        Text atkText;

        [SerializeField]
        Text atkAddText;


        [SerializeField]
        Text agiText;

        [SerializeField]
        Text crtText;

        [SerializeField]
        Text avoidText;

        [SerializeField]
        Text specialAbiText;

        [SerializeField]
        Text costText;

		[SerializeField]
		Text familiarLevel;

        public DeckConstants.SlotType SlotType { get; set; }
        /// <summary>
        /// The slot's base cost from the last Setup, 0 when empty; the friendship reduction shown
        /// by SetupFamiliarLevel is not applied here.
        /// </summary>
        public int Cost { get; private set; }

        public DeckSlot Slot { get { return slot; } }

        public void Reset()
        {
        }

        public void SetLockType(DeckSlot.Status type)
        {
            slot.SetLockType(type);
        }

		public void SetupAtkHpAdd(int addAtk, int addHp)
		{
			// Shown with a leading plus, so 5 becomes "+5".
			hpAddText.SetTextAnimated("+" + addHp);
			atkAddText.SetTextAnimated("+" + addAtk);
		}

        public void SetupFamiliarLevel(long? id, long? mainId)
        {
            // Without both a supporter and a main card only the familiarity label is cleared; the
            // cost text keeps what Setup wrote.
            if (id == null || mainId == null)
            {
				familiarLevel.SetTextAnimated(string.Empty);
                return;
            }

			var card = DataStore.GetCardData(id);
            var mainCardData = DataStore.GetCardData(mainId);
            // The bonus comes from the main card for this supporter, and its
            // additional_support_point is subtracted from the displayed cost: a cost of 8 with a
            // bonus of 2 shows 6 in green with an outline, while a bonus of 0 leaves the plain
            // black cost.
            var bonus = mainCardData.ApplyFriendshipBonus(id);

			familiarLevel.SetTextAnimated(bonus.FamiliarRank.ToString());
            costText.SetTextAnimated((card.cost - bonus.additional_support_point).ToString());
            costText.GetComponent<CircleOutline>().enabled = !(bonus.additional_support_point == 0);
            costText.color = bonus.additional_support_point == 0 ? Y3.Data.ColorPreset.Black : Y3.Data.ColorPreset.Green;
        }

        public void Setup(long? id, bool isAccessory = false)
        {
			if (!isAccessory)
			{
				// Card slots start from the black style without outline, before any bonus.
				if (costText != null)
				{
					costText.GetComponent<CircleOutline>().enabled = false;
                    costText.color = Y3.Data.ColorPreset.Black;
				}
				
				var data = DataStore.GetCardData(id);

                if (slot != null)
                {
                    slot.Setup(data);
                    slot.SetId(data == null ? null : (long?)data.id);
                }

                if (data != null)
                {
                    hpText.SetTextAnimated(data.hit_point.ToString());
                    atkText.SetTextAnimated(data.attack.ToString());
                    agiText.SetTextAnimated(data.AgilityDisplayName());
                    crtText.SetTextAnimated(data.CriticalDisplayName());
                    avoidText.SetTextAnimated(data.WeightDisplayName());
                    costText.SetTextAnimated(data.cost.ToString());
					Cost = data.cost;

                    MasterActiveSkillData skillMasterData = MasterDataStore.GetActiveSkillData((long)data.active_skill_id);
                    // The skill line is the active skill's master name followed by its level,
                    // formatted through the Lv text entry.
                    specialAbiText.SetTextAnimated(string.Format("{0} {1}", skillMasterData.name, ConvertUtil.ConvertToString(TextData.IDs.Lv, data.active_skill_level.ToString())));
                }
                else
                {
                    // An empty card slot shows placeholders everywhere and sets Cost to 0.
                    hpText.SetTextAnimated("---");
                    hpAddText.SetTextAnimated("---");
                    atkText.SetTextAnimated("---");
                    atkAddText.SetTextAnimated("---");
                    agiText.SetTextAnimated("---");
                    crtText.SetTextAnimated("---");
                    avoidText.SetTextAnimated("---");
                    costText.SetTextAnimated("---");
					Cost = 0;
                    specialAbiText.SetTextAnimated("---");
                    familiarLevel.SetTextAnimated(string.Empty);
                }
			}
			else
			{
				// Accessories show only a cost; the stat texts are left as they were.
				var data = DataStore.GetAccessoryData(id);

                if(slot != null)
                {
                    slot.Setup(data);
                    slot.SetId(data == null ? null : (long?)data.id);
                }

                if (data != null)
                {
                    costText.SetTextAnimated(data.cost.ToString());
					Cost = data.cost;
                }
                else
                {
                    costText.SetTextAnimated("---");
					Cost = 0;
                }
			}
		}
    }
}
