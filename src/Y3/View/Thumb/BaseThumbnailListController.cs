/*
 * Generic base for thumbnail lists. SetThumbnail asks the ThumbnailListView to build one thumbnail
 * per model and hooks a long-pointer observable on each one. A short press goes to OnTap and a
 * long hold goes to OnLongHold. The new thumbnails are published on onNewThumbnail. Outside code
 * receives tap and hold events through the exposed observables, which OnDestroy completes. A
 * change-order event from the view reverses the model list in place and rebuilds the thumbnails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Y3.Data;
using Y3.Sound;
using Y3.Utils;
using DRAVILOR.View.Thumb;
using DRAVILOR.Sound;

namespace Y3.View.Thumb {
    /// <summary>
    ///     複数のモデルデータの要素を
    ///     ページ型SNSのアイコンのように横一列に並べることを前提としたList View 。
    /// </summary>
    /// <typeparam name="T">サムネールViewの原点に持たせるクラス</typeparam>
    public abstract class BaseThumbnailListController<T> : MonoBehaviour {
        /// <summary>
        /// Pair of model and thumbnail sent to tap and long-hold subscribers.
        /// </summary>
        public class TapObject
		{
			public T data;
			public BaseThumb<T> thumb;

			public TapObject(T data, BaseThumb<T> thumb) {
				this.data = data;
				this.thumb = thumb;
			}
		}

		[SerializeField]
		protected ThumbnailListView view;

		/// <summary>
		/// When set, a change-order event reverses every element except the first: [A,B,C] becomes
		/// [C,B,A], and A is moved back to give [A,C,B].
		/// </summary>
		[SerializeField]
		protected bool keepFirstIntact = false;

		protected List<T> data;

		// onTapObserver,对应模型数据,OnNext的时候传一个元素
		protected Subject<TapObject> onTapObserver = new Subject<TapObject>();
		protected Subject<TapObject> onLongHoldObserver = new Subject<TapObject>();
		protected Subject<List<BaseThumb<T>>> onNewThumbnail = new Subject<List<BaseThumb<T>>>();
		private List<BaseThumb<T>> thumbList;
		private IDisposable sub;

        /// <summary>
        /// ThumbnailListViewの取得
        /// </summary>
        public ThumbnailListView View { get { return view; } }

		/// <summary>
		/// View上で選択をした際の通知。T型を渡す。
		/// </summary>
		/// <returns></returns>
		public IObservable<TapObject> AsTapThumbnailObservable() {
			return onTapObserver.AsObservable();
		}

		/// <summary>
		/// View上の要素を長押しした際の通知。T型を渡す。
		/// </summary>
		/// <returns></returns>
		public IObservable<TapObject> AsLongHoldObserver() {
			return onLongHoldObserver.AsObservable();
		}

		/// <summary>
		/// 要素を再生成するとき、新しく生成した要素達を通知する。
		/// BaseThumb<T>型を返すため、
		/// 要素内の初期化メソッドをキャスティングして呼ぶなどの実装は必須。
		/// </summary>
		/// <returns></returns>
		public IObservable<List<BaseThumb<T>>> AsNewThumbnailObserver() {
			return onNewThumbnail.AsObservable();
		}


		protected virtual void OnTap(T model, BaseThumb<T> thumb) {
			Conductor.PlaySE(SEList.system_se_common_button);
			onTapObserver.OnNext(new TapObject(model, thumb));
		}

		protected virtual void OnLongHold(T model, BaseThumb<T> thumb) {
			onLongHoldObserver.OnNext(new TapObject(model, thumb));
		}

		protected void OnDestroy() {
			onTapObserver.OnCompleted();
			onLongHoldObserver.OnCompleted();
			onNewThumbnail.OnCompleted();
			
		}

		protected virtual List<BaseThumb<T>> SetThumbnail(List<T> models, BaseThumb<T> prefab) {
			List<BaseThumb<T>> thumblist = view.SetThumbnail<T>(models, prefab);
			// タップで要素をObserve
			foreach (var item in thumblist) {
				SetLongPointerDown(item, models);
				var thumb = item;
				// The lambda captures this thumbnail, so on destruction that object is removed
				// from thumbList.
				item.OnDestroyAsObservable().Subscribe(obj => {
					thumbList.Remove(thumb);
				}).AddTo(this);
			}

			// Each render keeps only one change-order subscription, disposing the previous one
			// before subscribing again.
			if (sub != null)
			{
				sub.Dispose();
			}

			sub = view.AsChangeOrderObservable().Subscribe(o =>
			{
				if (models.Count == 0)
				{
					return;
				}
				
				T item = models[0];
				// Reverses the caller's list in place, not a copy.
				models.Reverse();
				
				if (keepFirstIntact)
				{
					models.Remove(item);
					models.Insert(0, item);
				}
				
				// SetThumbnail is virtual, so a subclass's override runs here;
				// CardThumbListController's override sorts the list it receives again.
				SetThumbnail(models, prefab);
				
				UnityEngine.Debug.Log(o);
			}).AddTo(this);
			
			thumbList = thumblist;
			onNewThumbnail.OnNext(thumblist);
			return thumblist;
		}

		protected virtual void SetLongPointerDown(BaseThumb<T> item, List<T> model) {
			var thum = item;
			thum.transform.OnLongPointerDownAsObservable().Subscribe(longtap => {
				if (!longtap) {
					// DataIndex selects from the list given to SetThumbnail, so that list must
					// stay aligned with the thumbnails.
					OnTap(model[thum.DataIndex], thum);
				} else {
					OnLongHold(model[thum.DataIndex], thum);
				}
			}).AddTo(thum);
		}

		/// <summary>
		/// Hands over the current list synchronously; it is null until SetThumbnail has run once.
		/// </summary>
		public void GetThumblist(Action<List<BaseThumb<T>>> callback)
		{
			callback.Invoke(thumbList);
		}
    }
}
