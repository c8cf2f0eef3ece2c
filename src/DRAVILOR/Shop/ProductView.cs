/*
 * Holds serialized text and image references for one product entry, plus a sold-out flag that can
 * be read and written.
 */
namespace DRAVILOR.Shop
{
    using UnityEngine;
    using UnityEngine.UI;
    using UniRx;
    using Data;
    using Sound;

    public class ProductView : MonoBehaviour
    {
        [SerializeField] private Text name1Txt;
        [SerializeField] private Text nicknameTxt;
        [SerializeField] private Text desc1Txt;
        [SerializeField] private Text desc2Txt;
        [SerializeField] private Text priceTxt;
        [SerializeField] private Image icon;
        [SerializeField] private Image bg;

        /// <summary>
        /// Setting IsSoldOut only stores the value. Nothing in this class updates the text or
        /// images from it.
        /// </summary>
        private bool isSoldOut;

        public bool IsSoldOut
        {
            get
            {
                return this.isSoldOut;
            }
            set
            {
                this.isSoldOut = value;
            }
        }
    }
}
