/*
 * Fills the evolution-item confirmation popup with the recipe's coin cost and the item rows
 * ConfirmPage built. Rows are paired with displays by position: extra rows are dropped and unused
 * displays are left hidden.
 */
using Y3.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityUtils;

namespace Y3.Card.Evolution
{
    public class ConfirmEvolutionContent : MonoBehaviour
    {
        [SerializeField] RectTransform itemCountDisplayContainer;
        [SerializeField] Enhancement.PaymentInfoView consumeCoinDisplay;

        public void SetData(MasterCardData cardMaster, List<ItemCountData> dialogDatas)
        {
            var erecipe = MasterDataStore.GetEvolutionRecipe(cardMaster.evolution_recipe_id);
            consumeCoinDisplay.Reset();
            consumeCoinDisplay.SetData(erecipe.cost);

            // Without the includeInactive flag, only displays active at this moment are collected,
            // before they are hidden below.
            var displays = itemCountDisplayContainer.GetComponentsInChildren<ItemCountDisplay>();

            foreach (var display in displays)
                display.SetActive(false);

            var i = 0;
            foreach (var data in dialogDatas)
            {
                if (i >= displays.Length) break;
                var display = displays[i];
                display.SetData(data);
                display.SetActive(true);
                i++;
            }
        }
    }
}
