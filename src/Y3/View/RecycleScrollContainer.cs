/*
 * Base for scroll containers: it holds count labels and the RecycleScrollView that subclasses such
 * as DoubleTabDialog place content into.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Y3.View
{
    public class RecycleScrollContainer : MonoBehaviour
    {
        [SerializeField]
        protected Text maxCountTxt;
        [SerializeField]
        protected Text minCountTxt;
        [SerializeField]
        protected Text titleTxt;

        [SerializeField]
        protected DRAVILOR.UI.RecycleScrollView recScroll;

        /// <summary>
        /// Both labels must be assigned; each shows its number as plain ToString text.
        /// </summary>
        public virtual void SetCounter(int min,int max)
        {
            this.minCountTxt.text = min.ToString();
            this.maxCountTxt.text = max.ToString();
        }
    }
}
