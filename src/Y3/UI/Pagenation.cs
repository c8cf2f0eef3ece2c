/*
 * Shows a row of page thumbnail toggles with left and right arrows. Setup clones the hidden
 * template toggle numThumb times and spreads the arrows to fit the row. SetActiveIndex turns on a
 * window of range + 1 toggles, clamps it to the ends, stores its bounds and enables only the
 * usable arrows. The arrow handlers move that window by a full width, so Setup must run before any
 * arrow press or SetActiveIndex call.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

namespace Y3.UI
{
    /// <summary>
    /// ページネーション
    /// </summary>
    public class Pagenation : MonoBehaviour
    {
        public float Width
        {
            get
            {
                // Uses the live thumbnail count, so it is only valid after Setup.
                return thumbs.Count * (thumbContainer.spacing.x + thumbContainer.cellSize.x);
            }
        }

        [SerializeField]
        Button left;
        [SerializeField]
        Button right;
        [SerializeField]
        Toggle thumbFirst;

        List<Toggle> thumbs;

        [SerializeField]
        GridLayoutGroup thumbContainer;

        int startIndex;
        int endIndex;

        /// <summary>
        /// start and end are inclusive, so a range of 4 means five toggles are on at once.
        /// </summary>
        int range = 4;

        void Start()
        {
            // The template is hidden; only its clones are shown.
            thumbFirst.gameObject.SetActive(false);
            right.onClick.AddListener(() =>
                {
                    // Moves to the next window. For example, 0–4 becomes 5–9 before clamping.
                    SetActiveIndex(endIndex + 1, endIndex + 1 + range);
                });
            left.onClick.AddListener(() =>
                {
                    // Moves to the previous window. For example, 5–9 becomes 0–4; a negative start
                    // is reset by SetActiveIndex.
                    SetActiveIndex(startIndex - 1 - range, startIndex - 1);
                });
        }

        public void Setup(int numThumb)
        {
            thumbs = new List<Toggle>();
            for (int i = 0; i < numThumb; i++)
            {
                Toggle thumb = Instantiate(thumbFirst, thumbContainer.transform, false);
                thumb.gameObject.SetActive(true);
                thumbs.Add(thumb);
            }

            var fixWidth = 88f;
            // With cellSize.x 60, spacing 10 and 5 thumbs, this is 88 + 350 = 438, so the arrows
            // sit at ±219.
            var tWidth = fixWidth + numThumb * (thumbContainer.cellSize.x + thumbContainer.spacing.x);
            // A zero-duration tween places the arrow at once.
            left.transform.DOLocalMoveX(-tWidth / 2, 0f);
            right.transform.DOLocalMoveX(tWidth / 2, 0f);
        }

        public void Reset()
        {
            if (thumbs == null)
            {
                return;
            }
            foreach (var t in thumbs)
            {
                // Destroys the clones at once, so a following Setup does not see stale children in
                // the container.
                DestroyImmediate(t.gameObject);
            }
            thumbs.Clear();
        }

        public void SetActiveIndex(int start, int end)
        {
            //----------------------------------------------------------
            // 余計なsetActiveを行わないようにしました。
            // thumbsに入ってるobjectはすべてアクティブです。
            // ここで行うのはisOnの切り替えだけです。
            //----------------------------------------------------------

            var maxIndex = thumbs.Count - 1;

            if (start < 0)
            {
                start = 0;
                // A window that runs past the left edge snaps to the first range + 1 toggles.
                end = range;
            }

            if (end > maxIndex)
            {
                end = maxIndex;

                if (end >= range)
                {
                    // With 7 thumbs, a request for 5–9 becomes 2–6. With fewer than range + 1
                    // thumbs, start is left as it was.
                    start = end - range;
                }
            }

            var count = 0;
            foreach (var t in thumbs)
            {
                // A toggle is on exactly when its index lies within start..end inclusive.
                t.isOn = !(count < start || count > end);
                ++count;
            }


            this.startIndex = start;
            this.endIndex = end;

            // The arrows are enabled only when toggles remain beyond the window on that side.
            left.interactable = start > 0;
            right.interactable = end < maxIndex;
        }
    }
}
