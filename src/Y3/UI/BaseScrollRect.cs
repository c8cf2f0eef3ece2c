/*
 * Builds a simple scrolling list inside a container. Setup first picks a vertical or horizontal
 * layout group and points the ScrollRect and scrollbars the same way. SetCell then creates one
 * cell per model from a prefab and wires a click on each cell. TapCell forwards each tap both to
 * an observable of the cell and to a UnityEvent carrying the model.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using Y3.Utils;
using UniRx;

namespace Y3.UI
{
    public class BaseScrollRect : MonoBehaviour
    {
        [SerializeField]
        private RectTransform container;
        [SerializeField]
        private RectTransform verticalScrollbar;
        [SerializeField]
        private RectTransform horizontalScrollbar;

        private List<BaseCell> cells = new List<BaseCell>();
        public List<BaseCell> Cells { get { return cells; } }

        private CellTapEvent m_Tap = new CellTapEvent();
        public CellTapEvent onTapCell { get { return m_Tap; } set { m_Tap = value; } }
        public class CellTapEvent : UnityEvent<object> { }

        protected Subject<BaseCell> onTapSubject = new Subject<BaseCell>();
        public System.IObservable<BaseCell> OnTapCellObservable() { return onTapSubject.AsObservable(); }

        /// <summary>
        /// Vertical lists pin the container to its top edge and horizontal lists to its left edge,
        /// so content grows down or right from there.
        /// </summary>
        private Vector2 verticalPivot = new Vector2(0.5f, 1f);
        private Vector2 horizontalPivot = new Vector2(0f, 0.5f);

        // レイアウトセットして、セルをセット
        public void Setup<M, T>(List<M> models, T prefab, LayoutGroupData d) where T : BaseCell
        {
            this.SetLayoutGroupData(d);
            this.SetCell(models, prefab);
        }
        public void Setup(LayoutGroupData d)
        {
            this.SetLayoutGroupData(d);
        }
        /// <summary>
        /// A Type that matches neither case leaves layout null, and SetLayout then fails on it.
        /// </summary>
        public void SetLayoutGroupData(LayoutGroupData d)
        {
            HorizontalOrVerticalLayoutGroup layout = null;
            Vector2 pivot = Vector2.zero;
            bool vertical = false;
            switch (d.Type)
            {
                case LayoutGroupType.Vertical:
                    layout = GetOrAddComponent<VerticalLayoutGroup>();
                    pivot = verticalPivot;
                    vertical = true;
                    break;
                case LayoutGroupType.Horizontal:
                    layout = GetOrAddComponent<HorizontalLayoutGroup>();
                    pivot = horizontalPivot;
                    vertical = false;
                    break;
            }
            this.SetLayout(layout, d);
            this.SetPivot(pivot);
            this.SetVertical(vertical);
        }
        private HorizontalOrVerticalLayoutGroup GetOrAddComponent<T>()
        where T : HorizontalOrVerticalLayoutGroup
        {
            return container.GetOrAddComponent<T>();
        }
        private void SetLayout(HorizontalOrVerticalLayoutGroup layout, LayoutGroupData d)
        {
            layout.spacing = d.Spacing;
            layout.padding.top = d.PaddingTop;
            layout.padding.bottom = d.PaddingBottom;
            layout.padding.left = d.PaddingLeft;
            layout.padding.right = d.PaddingRight;
        }
        private void SetPivot(Vector2 pivot)
        {
            container.pivot = pivot;
        }
        /// <summary>
        /// Needs a ScrollRect on this same GameObject and both scrollbar fields assigned; only the
        /// scrollbar for the chosen direction stays active.
        /// </summary>
        private void SetVertical(bool boo)
        {
            ScrollRect scroll = GetComponent<ScrollRect>();
            scroll.vertical = boo;
            scroll.horizontal = !boo;
            verticalScrollbar.gameObject.SetActive(boo);
            horizontalScrollbar.gameObject.SetActive(!boo);
        }

        /// <summary>
        /// Object.Destroy takes effect at the end of the frame, so the old children are still in
        /// the container during the rest of this frame; the cells list is left as it is.
        /// </summary>
        public void DestroyCell()
        {
            foreach (Transform t in container)
            {
                Object.Destroy(t.gameObject);
            }
        }

        /// <summary>
        /// RemoveAllListeners clears only the UnityEvent's runtime listeners; observers of
        /// OnTapCellObservable stay subscribed.
        /// </summary>
        public void ResetAll()
        {
            DestroyCell();
            onTapCell.RemoveAllListeners();
            cells = new List<BaseCell>();
        }

        /// <summary>
        /// Instantiate uses worldPositionStays false, so each cell takes the prefab's local layout
        /// under the container. New cells are appended to cells.
        /// </summary>
        public void SetCell<M,T>(List<M> models , T prefab ) where T : BaseCell
        {
            DestroyCell();
            foreach(var m in models){
                var sendData = m;
                var cell = Instantiate(prefab, container,false);
                cell.SetData(sendData);
                // The closure captures this iteration's model and cell, so each button reports its
                // own pair.
                cell.GetOrAddComponent<Button>().OnClickAsObservable().Subscribe(_ => TapCell(sendData,cell));
                cells.Add(cell);
            }
        }
        private void TapCell(object d , BaseCell cell)
        {
            // Observers of the cell run before the UnityEvent listeners that receive the model.
            onTapSubject.OnNext(cell);
            onTapCell.Invoke(d);
        }
	}
}
