/*
 * Result variant of the card panel. The stored cardData is the old card, so the new status is
 * coloured and outlined against it. The old values fill separate before labels. The slot that
 * evolution unlocked animates open, and the reached evolution icon flashes.
 */
using Y3.Data;
using biscuit.Scenario.Effect;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Y3.Card.Evolution
{
    public class ResultCardInfoDisplay : CardInfoDisplay
    {
        [SerializeField] protected Text beforeLvLabel;
        [SerializeField] protected Text beforeHpLabel;
        [SerializeField] protected Text beforeAtkLabel;
        [SerializeField] protected Text beforeWeightLabel;
        [SerializeField] protected Text beforeAglLabel;
        [SerializeField] protected Text beforeCrtLabel;
        [SerializeField] protected UnlockEffect[] unlockEffects;
        [SerializeField] protected Animator[] evoIconFlash;
        [SerializeField] TimelineCallbacker timelineCallback;

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Reset()
        {
            base.Reset();
        }

        /// <summary>
        /// cardData must be the old card before SetStatus so that comparisons use pre-evolution
        /// values.
        /// </summary>
        public void SetData(Y3.Data.CardData card, Y3.Data.CardData oldCard)
        {
            Reset();
            cardData = oldCard;
            SetStatus(card, card.MasterData());
            SetOldStatus(oldCard);
            // The accessory comes from the evolved card's own master.
            SetAccessory<ResultAccessoryInfoDisplay>(card, card.MasterData());
            SetBraveCoin(oldCard.MasterData());

            CommonProcess(card);
            SetImage(card.MasterData());
        }

        protected void SetOldStatus(Y3.Data.CardData card)
        {
            // No master is passed and card is the stored card, so the max level always shows in
            // the default colour.
            beforeLvLabel.text = GetLevel(card);
            beforeHpLabel.text = card.hit_point.ToString();
            beforeAtkLabel.text = card.attack.ToString();
            beforeWeightLabel.text = card.WeightDisplayName();
            beforeAglLabel.text = card.AgilityDisplayName();
            beforeCrtLabel.text = card.CriticalDisplayName();
        }

        protected override void SetEvolIcon(Y3.Data.CardData data)
        {
            base.SetEvolIcon(data);
            // Flashes the icon of the step just reached, so evolution_level 3 uses index 1.
            evoIconFlash[data.evolution_level - 2].gameObject.SetActive(true);
        }

        protected override void SetSlot(Y3.Data.CardData data)
        {
            // The base layout is drawn from the old card, so the newly unlocked slot still looks
            // locked until its effect runs. The SP label is then overwritten with the new value.
            base.SetSlot(cardData);
            supportSlotDisplay.SpLabel.text = data.support_point.ToString();
            supportSlotDisplay.SpLabel.color = data.support_point > cardData.support_point ? Y3.Data.ColorPreset.Green : Y3.Data.ColorPreset.Brown;
            // For example, evolution_level 3 targets effect index 1, which is an accessory slot.
            // Index 0 is the unit slot.
            var tartgetIndex = data.evolution_level - 2;
            var slots = supportSlotDisplay.SlotContainer.GetComponentsInChildren<UnlockEffect>(true).ToList();

            if (tartgetIndex < slots.Count)
            {
                var unlockEff = slots[tartgetIndex];
                // The effect is activated when the timeline fires. Handlers are appended with +=,
                // so each call adds another one.
                timelineCallback.callback += () =>
                {
                    unlockEff.gameObject.SetActive(true);
                };

                unlockEff.UnlockAction += () =>
                {
                    // On unlock, the parent slot image swaps to the unlocked sprite of the
                    // matching kind.
                    unlockEff.GetComponentInParent<Image>().sprite = tartgetIndex <= 0 ? supportSlotDisplay.UnitSlotSprite[1] : supportSlotDisplay.AccessorySlotSprite[1];
                };

                unlockEff.NextAction += () =>
                {
                };
            }
        }
    }
}
