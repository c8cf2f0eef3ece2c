/*
 * Holds inspector references to a submit button's title, price, button and icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DRAVILOR.Shop
{
    public class SubmitButton : MonoBehaviour
    {
        [SerializeField]
        public Text title;

        [SerializeField]
        public Text price;

        [SerializeField]
        public Button button;

        [SerializeField]
        public Image icon;
    }
}
