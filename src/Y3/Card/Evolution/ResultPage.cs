/*
 * Fills the evolution result popup with the evolved card's name and its before-and-after status.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Y3.Card.Evolution
{
    public class ResultPage : MonoBehaviour
    {
        [SerializeField] ResultCardInfoDisplay cardInfoDisplay;
        [SerializeField] CardNameDisplay cardNameDisplay;

        public void SetData(EvolutionAnimationData data)
        {
            cardNameDisplay.SetData(data.Card, false);
            cardInfoDisplay.SetData(data.Card, data.OldCard);
        }
    }
}
