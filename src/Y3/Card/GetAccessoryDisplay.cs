/*
 * Holds the thumbnail, count label and arrow of an accessory-gain view.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Y3.Card
{
    public class GetAccessoryDisplay : MonoBehaviour
    {
        public RectTransform thumb;
        public Text countLabel;
        public Image arrow;
    }
}
