/*
 * Lays out a long list in a scrolling grid but creates only col × row item objects, rebinding them
 * as the view moves. Setup sizes the content for all the data, creates the items and adds a scroll
 * listener. On each scroll, OnScroll or OnScrollHorivontal finds the first data index, counting
 * offset rows or columns back, maps each following index to an item by modulo and moves that item
 * into place. Setup adds a listener on every call; RemoveAllItems clears all listeners, the item
 * objects and the content height.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using System;
using Y3.Utils;
namespace DRAVILOR.UI
{
	public class RecycleScrollView : MonoBehaviour
	{
		public enum Direction
		{
			Vertical,
			Horizontal
		}

		public interface IView<T>
		{
			void SetData(T m);
		}

		public interface IBaseItem
		{
			int ItemIndex {
				get;
			}

			int DataIndex {
				get;
			}
		}

		/// <summary>
		/// A reusable cell. itemIndex is its slot in the pool and DataIndex is the data row it
		/// shows now, -1 for none; Reset sets -1 so the next scroll pass rebinds it, since no row
		/// index is negative.
		/// </summary>
		public abstract class BaseItem<T> : MonoBehaviour, IBaseItem, IView<T>
		{
			public abstract void SetData(T m);

			protected int itemIndex;
			private int dataIndex = -1;

			public virtual void Reset()
			{
				DataIndex = -1;
			}

			public int ItemIndex {
				get {
					return itemIndex;
				}
			}

			public int DataIndex {
				get { return dataIndex; }
				internal set { dataIndex = value; }
			}

			/// <summary>
			/// Also appends ":#index" to the GameObject name on every call.
			/// </summary>
			public virtual void SetIndex(int index)
			{
				itemIndex = index;
				this.name += ":#" + index;
			}
		}

		[SerializeField]
		protected Direction direction;

		[SerializeField]
		protected ScrollRect scrollRect;

		public ScrollRect ScrollRect{
			get{
				return scrollRect;
			}
		}

		[SerializeField]
		protected int offset = 2;

		public int Offset{
			get{
				return offset;
			}
		}

		[SerializeField]
		protected int col = 2;

		public int Col{
			get{
				return col;
			}
		}

		[SerializeField]
		protected int row = 3;

		public int Row{
			get{
				return row;
			}
		}

		[SerializeField]
		protected Rect cellRect = new Rect();

		public Rect CellRect{
			get{
				return cellRect;
			}
		}

		[SerializeField]
		protected Vector2 spacing = Vector2.zero;

		public Vector2 Spacing{
			get{
				return spacing;
			}
		}

		[SerializeField]
		protected RectOffset padding = new RectOffset();

		public RectOffset Padding{
			get{
				return padding;
			}
		}

		protected int itemBufferCount;
		protected int dataCount;
		[SerializeField]
		private UILoading loadingItem;
		public void SetLoading(bool show)
		{
			if (loadingItem != null) {
				loadingItem.SetLoading (show);
			}
			
		}
		/// <summary>
		/// Locks the ScrollRect to the single axis chosen by direction.
		/// </summary>
		private void Awake()
		{
			this.scrollRect.horizontal = (direction == Direction.Horizontal);
			this.scrollRect.vertical = (direction == Direction.Vertical);
		}

		public void SetLayout(int col, int row, int offset, Rect cellRect, Vector2 spacing, RectOffset padding)
		{
			this.col = col;
			this.row = row;
			this.offset = offset;
			this.cellRect = cellRect;
			this.spacing = spacing;
			this.padding = padding;
		}

		public void Create<T>(T v) where T : UnityEngine.Object{
			Instantiate (v);
		}

		/// <summary>
		/// Setup对象.
		/// </summary>
		/// <param name="data">表示可以重绘的数据源.</param>
		/// <param name="prefab">Prefab.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public virtual List<BaseItem<T>> Setup<T>(List<T> data, BaseItem<T> prefab)
		{
			// Pool size: col 2 and row 3 give 6 items. A list of 4 gets only 4 items, and items[i
			// % itemBufferCount] stays in range because i then stays below 4.
			itemBufferCount = col * row;
			RectTransform content = this.scrollRect.content;
			List<BaseItem<T>> items = new List<BaseItem<T>>();

			dataCount = data.Count;
			int itemCount = Mathf.Min(itemBufferCount, data.Count);

			var colRow = Mathf.CeilToInt((float)this.dataCount / col);  //表示纵向时需求的row 
			var rowCol = Mathf.CeilToInt((float)this.dataCount / row);  //表示横向时需求的列 

			// Top-left pivot and anchors make item positions offsets down and right from the
			// content's top-left corner, which is why the y values set while scrolling are
			// negative.
			content.pivot = content.anchorMin = content.anchorMax = new Vector2 (0, 1);
			content.localPosition = Vector3.zero;

			for (int i = 0; i < itemCount; i++) {
				BaseItem<T> t = Instantiate (prefab, content, false) as BaseItem<T>;
				t.SetIndex (i);
				items.Add (t);
			}

			if (direction == Direction.Vertical) {
				// Example: 7 entries with col 2 need 4 rows, so the height is 4 cell heights plus
				// 3 vertical gaps plus top and bottom padding.
				var contentHeight = colRow * cellRect.height + (colRow - 1) * spacing.y + padding.top + padding.bottom;
				var contentWidth = col * cellRect.width + (col - 1) * spacing.x + padding.left + padding.right;
				content.sizeDelta = new Vector2 (contentWidth, contentHeight);

				scrollRect.onValueChanged.AddListener (_ => OnScroll(data, items));
				OnScroll (data, items);
			} else {
				var contentHeight = row * cellRect.height + (row - 1) * spacing.y + padding.top + padding.bottom;
				var contentWidth = rowCol * cellRect.width + (rowCol - 1) * spacing.x + padding.left + padding.right;
				content.sizeDelta = new Vector2 (contentWidth, contentHeight);

				scrollRect.onValueChanged.AddListener (_ => OnScrollHorivontal(data, items));
				OnScrollHorivontal(data, items);
			} 

			return items;
		}

		private void OnScroll<T>(List<T> data, List<BaseItem<T>> items)
		{
			var currentY = scrollRect.content.localPosition.y;
			// First index to bind is the rows scrolled past, minus offset rows kept above, times
			// col. With cell height 204, no spacing, cellRect.y and padding.top 0, offset 2 and
			// col 2, at y 1020: floor(1020/204) = 5, minus 2 = 3, times 2 = 6, so indices 6 to 11
			// are bound.
			int newT = (Mathf.FloorToInt ((currentY + cellRect.y + padding.top)/(cellRect.height + spacing.y)) - offset) * col;

			if (newT < 0) {
				newT = 0;
			}

			for (int i = newT, im = Mathf.Min(data.Count, (newT + itemBufferCount)); i < im; i++) {
				// Index 7 with a pool of 6 reuses item 1; SetData runs only when that item holds
				// another row, so items already showing their row are only moved.
				var item = items [i % itemBufferCount];
				if (item.DataIndex != i) {
					item.SetData (data [i]);
					item.DataIndex = i;
				}

				// The column is i % col and the row is i / col; each step adds one cell and one
				// spacing, shifted by cellRect's x and y and by the padding.
				var position = new Vector3 (cellRect.width * (i % col) - cellRect.x, Mathf.Floor(i / col) * -cellRect.height - cellRect.y, 0);
				position.x += spacing.x * (i % col) + padding.left;
				position.y += spacing.y * -Mathf.Floor(i / col) - padding.top;
				item.transform.localPosition = position;
			}



		}

		private void OnScrollHorivontal<T>(List<T> data, List<BaseItem<T>> items)
		{
			// Negated because the content moves to negative x as the user scrolls toward later
			// columns.
			var currentX = -scrollRect.content.localPosition.x;
			// Same calculation as OnScroll, along x, with row cells per column.
			int newT = (Mathf.FloorToInt ((currentX + cellRect.x + padding.left) / (cellRect.width + spacing.x)) - offset) * row;

			if (newT < 0) {
				newT = 0;
			}

			for (int i = newT, im = Mathf.Min(data.Count, (newT + itemBufferCount)); i < im; i++) {
				var item = items [i % itemBufferCount];
				if (item.DataIndex != i) {
					item.SetData (data [i]);
					item.DataIndex = i;
				}

				var position = new Vector3 (cellRect.width * Mathf.Floor(i / row) - cellRect.x, (i % row) * -cellRect.height - cellRect.y, 0);
				position.x += spacing.x * Mathf.Floor(i / row) + padding.left;
				position.y += spacing.y * -(i % row) - padding.top;
				item.transform.localPosition = position;
			}



		}


		public void RemoveAllItems()
		{
			// Drops the listeners added by Setup, which hold the old data and item lists.
			scrollRect.onValueChanged.RemoveAllListeners ();

			foreach(Transform child in scrollRect.content.transform){
				Destroy (child.gameObject);
			}

			// Only y and height are reset; x and width keep their values.
			scrollRect.content.localPosition = new Vector3 (scrollRect.content.localPosition.x, 0);
			scrollRect.content.sizeDelta = new Vector2(scrollRect.content.sizeDelta.x, 0);
		}

		public void JumpToY(float y, bool relative = false){
			// With relative set, y is added to the current position instead of replacing it.
			if (relative) {
				var cp = scrollRect.content.localPosition;
				y = cp.y + y;
			}
			scrollRect.content.localPosition = new Vector3 (scrollRect.content.localPosition.x, y);
		}

		public void JumpToX(float x, bool relative = false){
			if (relative) {
				var cp = scrollRect.content.localPosition;
				x = cp.x + x;
			}
			scrollRect.content.localPosition = new Vector3 (x, scrollRect.content.localPosition.y);
		}

	}
}
