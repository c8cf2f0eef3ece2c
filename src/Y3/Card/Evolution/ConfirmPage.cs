/*
 * Backs the evolution confirmation page: before and after card panels, recipe coin cost and item
 * holdings. Submit is enabled only when coins suffice, every item suffices and the card is at its
 * max level. The resulting coin balance and item quantities are computed here and kept.
 * ConsumeResource later writes exactly those values back, so SetData must run first and holdings
 * must not change in between.
 */
using Y3.Card.Enhancement;
using Y3.Data;
using Y3.Entities;
using biscuit.Scenario.Effect;
using biscuit.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Y3.Card.Evolution
{
    public class ConfirmPage : MonoBehaviour
    {

        [SerializeField] CardInfoDisplay beforeCardInfo;
        [SerializeField] CardInfoDisplay afterCardInfo;
        [SerializeField] Enhancement.PaymentInfoView coinDisplay;
        [SerializeField] RectTransform itemCountDisplayContainer;
        [SerializeField] CardNameDisplay cardNameDisplay;
        [SerializeField] GameObject grayOut;
        [SerializeField] Button submit;
        [SerializeField] Button cancel;
        // 所持
        private Y3.Data.CardData cardData;
        private List<ItemCountData> dialogData;
        private List<Y3.Data.EvolutionItemData> afterItemStas;
        /// <summary>
        /// Coin balance after paying the recipe cost. A negative value disables submit.
        /// </summary>
        private int resultValue;
        /// <summary>
        /// Rows built by SetItemCount and read by ConfirmEvolutionContent. This stays null when
        /// SetEvolutionCondition returns early on the first call.
        /// </summary>
        public List<ItemCountData> DialogData { get { return dialogData; } }

        /// <summary>
        /// cardMaster is the current card's master. The evolution target is looked up through its
        /// evolution_card_id.
        /// </summary>
        public void SetData(Y3.Data.CardData card, MasterCardData cardMaster)
        {
            cardData = card;
            var evolutionCard = MasterDataStore.GetCardData(cardMaster.evolution_card_id);
            cardNameDisplay.SetData(cardData, false);
            SetBeforeAfterCard(cardData, evolutionCard);
            SetEvolutionCondition(cardData, cardMaster);
        }

        void SetBeforeAfterCard(Y3.Data.CardData card, MasterCardData evolutionCard)
        {
            beforeCardInfo.SetData(cardData);
            afterCardInfo.SetData(cardData, evolutionCard);
            // The gray-out is shown when the evolved form uses a different image. It is only ever
            // activated here, never hidden.
            if (card.MasterData().image_id != evolutionCard.image_id)
                grayOut.SetActive(true);
        }

        void SetEvolutionCondition(Y3.Data.CardData card, MasterCardData cardMaster)
        {
            // Without a target card or recipe, submit is disabled and cost and items are not
            // shown.
            if (cardMaster.evolution_card_id == 0 || cardMaster.evolution_recipe_id == 0)
            {
                submit.interactable = false;
                return;
            }

            var recipe = Y3.Data.MasterDataStore.GetEvolutionRecipe(cardMaster.evolution_recipe_id);
            var cost = recipe.cost;
            coinDisplay.Reset();
            coinDisplay.SetData(recipe.cost);
            // For example, 5000 coins and a cost of 3000 give 2000, so c1 is true.
            resultValue = UserManager.IData.GameCoinPoint.Value - cost;
            var c1 = resultValue >= 0;

            var c2 = SetItemCount(cardMaster);
            // Also requires the card to have reached its master's max level.
            submit.interactable = c2 && c1 != false && card.level >= cardMaster.max_level;
        }

        /// <summary>
        /// Returns true only when every non-zero resource is held in at least the needed amount. It
        /// rebuilds dialogData and afterItemStas on the way.
        /// </summary>
        bool SetItemCount(MasterCardData cardMaster)
        {
            bool retorebool = true;
            var displays = itemCountDisplayContainer.GetComponentsInChildren<ItemCountDisplay>();
            // hide all
            foreach (var d in displays)
                d.gameObject.SetActive(false);

            afterItemStas = new List<Y3.Data.EvolutionItemData>();
            dialogData = new List<ItemCountData>();

            var recipe = Y3.Data.MasterDataStore.GetEvolutionRecipe(cardMaster.evolution_recipe_id);
            if (recipe == null)
                return false;

            // The recipe has three fixed resource slots. An id of 0 marks an unused slot, which is
            // skipped.
            var evolution_items = new List<long>() { recipe.resource_1_id, recipe.resource_2_id, recipe.resource_3_id };
            var evolution_items_amounts = new List<int>() { recipe.resource_1_amount, recipe.resource_2_amount, recipe.resource_3_amount };

            for (int i = 0; i < evolution_items.Count; ++i)
            {
                if (evolution_items[i] == 0)
                {
                    continue;
                }

                // FirstOrDefault stops at the first held item with this master id, so only that
                // item gets a clone. The clone's quantity is reduced by the needed amount and
                // recorded for ConsumeResource. If holding 7 and needing 5, q is 7 and the clone
                // holds 2. If none is held, q is 0 and nothing is recorded.
                var q = DataStore.EvolutionItemData.Values.Where(x => { return x.master_id == evolution_items[i]; }).Select(x => { var after = x.Clone(); after.quantity = x.quantity - evolution_items_amounts[i]; afterItemStas.Add(after); return x.quantity; }).FirstOrDefault();

                if (q < evolution_items_amounts[i])
                {
                    retorebool = false;
                }

                var t = new ItemCountData();
                t.name = Y3.Data.MasterDataStore.GetEvolutionItemData(evolution_items[i]).name;
                t.quantity = q;
                t.needAmount = evolution_items_amounts[i];
                t.imageName = Y3.Data.MasterDataStore.GetEvolutionItemData(evolution_items[i]).image_id;
                dialogData.Add(t);

                // The display index is the resource slot index, so a skipped slot leaves its
                // display hidden.
                displays[i].SetData(t);
            }
            return retorebool;
        }

        public void ConsumeResource()
        {
            // Writes the precomputed balance and quantities without re-checking current holdings.
            SingletonMonoBehaviour<UserManager>.Instance.Data.GameCoinPoint.Value = resultValue;
            afterItemStas.ToList().ForEach(i => { DataStore.EvolutionItemData[i.id].quantity = i.quantity; });
        }
    }

    public struct ItemCountData
    {
        public string name;
        public int quantity;
        public int needAmount;
        public long imageName;

        /// <summary>
        /// Caps the shown count at the display maximum for evolution items. The stored quantity is
        /// unchanged.
        /// </summary>
        public int GetDisplayQuantity()
        {
            return Mathf.Min(Y3.Data.DisplayMaxCount.EvolutionItem, quantity);
        }

        public int GetDisplayQuantity(int q)
        {
            return Mathf.Min(Y3.Data.DisplayMaxCount.EvolutionItem, q);
        }
    }
}
