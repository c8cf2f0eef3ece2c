/*
 * Exposes a card image reference for a card view to assign.
 */
using Y3.Data;
using biscuit.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityUtils;

namespace Y3.Card
{
    public class EvolutionInfoDisplay : MonoBehaviour
    {
        public Image cardImage;
    }
}
