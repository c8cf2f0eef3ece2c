/*
 * Fills a card detail panel with a card's image, level, stats, support slots, evolution icons and,
 * when previewing an evolution, the accessory and coin rewards. Every SetData calls Reset, stores
 * the pre-evolution card in cardData, then draws. Each comparison (text colour, outline, SP label
 * colour, darkened image) measures the shown card against that stored card, so cardData must be
 * set before any drawing step. Awake must run first, because it fills the two colour strings that
 * the text formats use.
 */
using Y3.Data;
using Y3.Entities;
using Y3.Utils;
using biscuit.Utils;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityUtils;

using DRAVILOR.Card.Evolution;

namespace Y3.Card.Evolution
{
    public class CardInfoDisplay : MonoBehaviour
    {
        [SerializeField] protected CardDetailImage cardDetailImage;
        [SerializeField] protected Text lvLabel;
        [SerializeField] Text maxLvLabel;
        [SerializeField] protected Text hpLabel;
        [SerializeField] protected Text atkLabel;
        [SerializeField] protected Text weightLabel;
        [SerializeField] protected Text aglLabel;
        [SerializeField] protected Text crtLabel;
        [SerializeField] protected SupportSlotDisplay supportSlotDisplay;
        [SerializeField] protected RectTransform evolIconContainer;
        [SerializeField] protected AccessoryInfoDisplay accessoryInfoDisplay;
        [SerializeField] protected GameObject coinDisplay;
        /// <summary>
        /// Hex RGB without '#', set in Awake and used for values that rose above the stored card's
        /// value.
        /// </summary>
        protected string attentionColor;
        /// <summary>
        /// Hex RGB of the brown preset, used for values that are unchanged or lower, and for
        /// unchanged rank names.
        /// </summary>
        protected string defalutColor;
        /// <summary>
        /// Takes current level, max level and a colour hex, so level 30, max 40 and colour c give
        /// "30/&lt;color=#c&gt;40&lt;/color&gt;".
        /// </summary>
        protected string levelTextFormat = "{0}/<color=#{2}>{1}</color>"; // cur/after
        protected string statusTextFormat = "<color=#{1}>{0}</color>";

        /// <summary>
        /// The card before evolution. It is the baseline for every comparison and the base_card_id
        /// reference used in SetImage.
        /// </summary>
        protected Y3.Data.CardData cardData;

        protected virtual void Awake()
        {

            defalutColor = ColorUtility.ToHtmlStringRGB(Y3.Data.ColorPreset.Brown);
            attentionColor = ColorUtility.ToHtmlStringRGB(UnityEngine.Color.white);
        }

        /// <summary>
        /// Shows a card as it is. The shown card is the stored card, so every comparison is equal:
        /// all text uses the default colour and no outline is enabled. The accessory and coin
        /// displays stay hidden from Reset.
        /// </summary>
        public void SetData(Y3.Data.CardData data)
        {
            Reset();
            cardData = data;
            CommonProcess(data);

            SetImage(data.MasterData());
            SetStatus(data, data.MasterData());
        }

        /// <summary>
        /// Preview of evolving data into evolData: stats come from the status LogicUtil computes
        /// after evolution, while image and max level come from evolData. The baseline stays the
        /// unevolved data.
        /// </summary>
        public void SetData(Y3.Data.CardData data, Y3.Data.MasterCardData evolData)
        {
            Reset();
            cardData = data;
            var card = LogicUtil.GetStatusAfterEvolution(data, evolData);
            CommonProcess(card);
            SetImage(evolData);
            SetStatus(card, evolData);
            SetAccessory<AccessoryInfoDisplay>(card, evolData);
            // The coin amount is looked up from the current master, not from the evolution target.
            SetBraveCoin(data.MasterData());
        }

        /// <summary>
        /// Hides the optional reward displays so a reused panel does not keep a previous card's
        /// rewards. Only SetAccessory and SetBraveCoin show them again.
        /// </summary>
        protected virtual void Reset()
        {
            accessoryInfoDisplay.gameObject.SetActive(false);
            coinDisplay.SetActive(false);
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Shared by both SetData overloads. ResultCardInfoDisplay overrides both steps.
        /// </summary>
        protected virtual void CommonProcess(Y3.Data.CardData card)
        {
            SetSlot(card);
            SetEvolIcon(card);
        }

        protected virtual void SetEvolIcon(Y3.Data.CardData card)
        {
            // The true flag also collects inactive icons, so icons hidden by an earlier call are
            // found again.
            var icons = evolIconContainer.GetComponentsInChildren<Toggle>(true);
            foreach (var icon in icons)
                icon.gameObject.SetActive(false);

            // Icons 0 through IndexRarity are shown, and the first evolution_level - 1 of them are
            // switched on. For example, evolution_level 3 with IndexRarity 2 shows icons 0, 1 and
            // 2, with 0 and 1 on.
            var evolLevel = card.evolution_level - 1;
            var endIndex = card.MasterData().IndexRarity();
            for (var i = 0; i <= endIndex; i++)
            {
                var icon = icons[i];
                icon.gameObject.SetActive(true);
                icon.isOn = evolLevel > i;
            }
        }

        protected virtual void SetImage(MasterCardData cardMaster)
        {
            // Parents the bust-up under the card frame and scales it uniformly so its width
            // matches the frame. A 400-wide frame with an 800-wide bust-up gives scale 0.5.
            var original = SingletonMonoBehaviour<GameResourceManager>.Instance.GetCardBustup(cardMaster.image_id);
            original.transform.SetParent(cardDetailImage.cardImage.transform);
            original.transform.localPosition = UnityEngine.Vector3.zero;

            float scale;

            var cardImageSize = cardDetailImage.cardImage.GetComponent<RectTransform>().sizeDelta;
            scale = cardImageSize.x / original.GetComponent<RectTransform>().sizeDelta.x;

            original.transform.localScale = new UnityEngine.Vector3(scale, scale, 1);

            // When the master belongs to a different base card than the stored card, the bust-up
            // is darkened to 40% grey.
            if (cardData.MasterData().base_card_id != cardMaster.base_card_id)
                original.GetComponentInChildren<Image>().color = new UnityEngine.Color(0.4f, 0.4f, 0.4f);

            // The swapper index is IndexRarity - 1, and it is applied only for rarity values up to
            // 400.
            if (cardMaster.rarity <= 400)
                cardDetailImage.cardImage.GetComponentInChildren<ImageSwapper>().SetIndex(cardMaster.IndexRarity() - 1);

            // element is 1-based, so element 1 selects elemets[0].
            cardDetailImage.elemetBackground.sprite = cardDetailImage.elemets[cardMaster.element - 1];
        }

        protected void SetStatus(Y3.Data.CardData card, MasterCardData cardMaster)
        {
            // HP and attack show numbers. Weight, agility and critical show rank names and are
            // compared by rank.
            SetLevelWithOutLine(card, cardMaster);
            SetStatusText(card.hit_point, cardData.hit_point, hpLabel);
            SetStatusText(card.attack, cardData.attack, atkLabel);
            SetStatusText(card.weight, cardData.weight, card.WeightDisplayName(), cardData.WeightDisplayName(), weightLabel);
            SetStatusText(card.agility, cardData.agility, card.AgilityDisplayName(), cardData.AgilityDisplayName(), aglLabel);
            SetStatusText(card.critical, cardData.critical, card.CriticalDisplayName(), cardData.CriticalDisplayName(), crtLabel);
        }

        /// <summary>
        /// def is the stored card's max level. max comes from cardMaster when one is given,
        /// otherwise from the card's own master. The max turns the attention colour only when it
        /// exceeds def.
        /// </summary>
        protected virtual string GetLevel(Y3.Data.CardData card, MasterCardData cardMaster = null)
        {
            var def = cardData.MasterData().max_level;
            var max = card.MasterData().max_level;
            if (cardMaster != null) max = cardMaster.max_level;
            var color = GetTextColor(max, def);
            return string.Format(levelTextFormat, card.level, max, color);
        }

        private void SetLevelWithOutLine(Y3.Data.CardData card, MasterCardData cardMaster)
        {
            // The current level stays plain. Only the max level label is compared, stored max
            // against target max.
            lvLabel.text = card.level.ToString();
            var beforeMax = cardData.MasterData().max_level;
            var afterMax = cardMaster.max_level;
            SetStatusText(afterMax, beforeMax, maxLvLabel);
        }

        private void SetStatusText(int after, int before, Text label)
        {
            label.text = GetStatusText(after, before);
            // The circle outline is enabled only when the value rose, and only if the label has
            // one.
            if (after > before)
            {
                var circle = label.GetComponent<CircleOutline>();
                if (circle != null)
                {
                    circle.enabled = true;
                }
            }
        }

        protected string GetStatusText(int after, int before)
        {
            var color = GetTextColor(after, before);
            return string.Format(statusTextFormat, after.ToString(), color);
        }

        private void SetStatusText(int after, int before, string afterRank, string beforeRank, Text label)
        {
            label.text = GetStatusText(after, before, afterRank, beforeRank);
            // The outline needs both a changed rank name and a higher number, so a rise within the
            // same rank gets no outline.
            if (afterRank != beforeRank && after > before)
            {
                var circle = label.GetComponent<CircleOutline>();
                if (circle != null)
                {
                    circle.enabled = true;
                }
            }
        }

        protected string GetStatusText(int after, int before, string afterRank, string beforeRank)
        {
            // The label shows the rank name, not the number. Agility rising from 50 to 55 with the
            // same rank name stays in the default colour.
            var color = afterRank != beforeRank ? GetTextColor(after, before) : defalutColor;
            return string.Format(statusTextFormat, afterRank, color);
        }

        protected string GetTextColor(int after, int before)
        {
            return after > before ? attentionColor : defalutColor;
        }

        protected virtual void SetSlot(Y3.Data.CardData card)
        {
            supportSlotDisplay.SpLabel.text = card.support_point.ToString();
            // The SP label turns green only when support points exceed the stored card's.
            supportSlotDisplay.SpLabel.color = card.support_point > cardData.support_point ? Y3.Data.ColorPreset.Green : Y3.Data.ColorPreset.Brown;
            // includeInactive true picks up every slot image, including ones hidden earlier.
            var slots = supportSlotDisplay.SlotContainer.GetComponentsInChildren<Image>(true).ToList();
            foreach (Image slot in slots)
            {
                slot.gameObject.SetActive(false);
            }

            var evolLevel = card.evolution_level - 1;
            var endIndex = card.MasterData().IndexRarity();
            for (var i = 0; i <= endIndex; i++)
            {
                // Stops quietly when the rarity allows more slots than the container holds.
                if (i >= slots.Count) break;
                var slot = slots[i];
                slot.gameObject.SetActive(true);
                // Index 1 (unlocked look) applies to slots below evolution_level - 1, index 0 to
                // the rest. Slot 0 uses the unit-slot sprites and the others use the
                // accessory-slot sprites.
                var spriteIndex = evolLevel <= i ? 0 : 1;
                var sprite = supportSlotDisplay.AccessorySlotSprite[spriteIndex];
                if (i == 0) sprite = supportSlotDisplay.UnitSlotSprite[spriteIndex];
                slot.sprite = sprite;
            }
        }

        protected void SetAccessory<T>(Y3.Data.CardData card, MasterCardData cardMasterEvo)
        {
            var accId = cardMasterEvo.GetEvolutionRewardAccessoryId();
            // An id of 0 or less means this evolution grants no accessory, so the panel stays
            // hidden.
            if (accId <= 0)
            {
                accessoryInfoDisplay.SetActive(false);
                return;
            }
            var acc = MasterDataStore.GetAccessoryData(accId);
            // The count is derived from the evolved card status, not from the master.
            accessoryInfoDisplay.Count = LogicUtil.GetAccessoryCountByEvolution(card);
            accessoryInfoDisplay.SetData(acc);
            accessoryInfoDisplay.SetActive(true);
        }

        protected void SetBraveCoin(MasterCardData cardMaster)
        {
            var num = LogicUtil.GetBraveCoinAfterEvolution(cardMaster);
            // A zero amount leaves the coin display hidden by Reset.
            if (num != 0)
            {
                coinDisplay.SetActive(true);
                coinDisplay.GetComponentInChildren<Text>().text = string.Format("x{0}", num);
            }
        }
    }
}
