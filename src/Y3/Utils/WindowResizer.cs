/*
 * Shrinks and recenters this RectTransform at start so it fits between the header and footer
 * windows. It uses their heights, or the last heights seen by any instance when a manager is
 * absent.
 */
using UnityEngine;

namespace Y3.Utils
{
    public class WindowResizer : MonoBehaviour {

        public float TopDisplacement;            //  Header, Footerを表示しない場合の WindowのTop
        public float BottomDisplacement;         //  Header, Footerを表示しない場合の WindowのBottom

        /// <summary>
        /// Static caches start at zero, so a resizer that runs before any header or footer exists
        /// applies no inset.
        /// </summary>
        static float cachedTopDisplacement;      //  最後にHeaderやFooterが有効な時のサイズを保存しておく
        static float cachedBottomDisplacement;

        private void Start()
        {
            var hm = HeaderManager.Instance;
            var fm = FooterManager.Instance;

            float windowNenchoAdjust = 0f;
            float windowTopAdjust = 0f;

            if(hm != null)
            {
                windowTopAdjust = cachedTopDisplacement = TopDisplacement = hm.BaseWindow.sizeDelta.y;
            } else
            {
                windowTopAdjust = cachedTopDisplacement;
            }

            windowNenchoAdjust += windowTopAdjust;

            float windowBottomAdjust = 0f;
            if(fm != null)
            {
                windowBottomAdjust = cachedBottomDisplacement = BottomDisplacement = fm.BaseWindow.sizeDelta.y;
            } else
            {
                windowBottomAdjust = cachedBottomDisplacement;

            }

            windowNenchoAdjust += windowBottomAdjust;
            windowTopAdjust -= windowBottomAdjust;
            var rt = GetComponent<RectTransform>();
            // With header 100 and footer 60, sizeDelta.y becomes -160 and the y position moves by
            // -(100-60)/2 = -20, centering the area between the bars.
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, -windowNenchoAdjust);
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, rt.anchoredPosition.y - windowTopAdjust / 2);

        }
    }
}
