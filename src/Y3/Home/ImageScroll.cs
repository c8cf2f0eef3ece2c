/*
 * Shows a row of sprites as fading pages inside a ScrollRect and advances through them
 * automatically. SetImages builds one Image per sprite and subscribes OnChangePage to
 * PageScroll.CurrentPage. Each page change fades the current image in and schedules NextPage after
 * autoScrollDelay. That wait sequence fades the old image, slides the content, then calls SetPage,
 * which can raise the next page change and repeat the cycle. The next and prev buttons take the
 * same path with no delay, and a drag kills both the wait and scroll sequences until OnEndDrag
 * restarts the cycle.
 */
using DG.Tweening;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Y3.Home
{
	[RequireComponent(typeof(PageScroll))]
	public class ImageScroll : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IPointerClickHandler
	{
		private List<Sprite> sprites;
		private int fromPage;	//アニメーションスタートページ

		[SerializeField] private Button nextButton;
		[SerializeField] private Button prevButton;
		[SerializeField] private ScrollRect scrollRect;
		[SerializeField] private PageScroll pageScroll;
		[SerializeField] private Image charaImagePrefab;
		[SerializeField] private List<Image> images;

		private Sequence wait;
		private Sequence scroll;

		public float autoScrollDelay = 5;

		public float fadeTime = 0.3f;
		public float fadeScrollTiming = 0.5f;
		public float scrollDeltaX = -4f;
		public float scrollTime = 0.3f;
		public float waitTime = 0.6f;

		private void Start(){
			// The buttons advance immediately, with a delay of 0, from whatever page PageScroll
			// currently reports.
			nextButton.onClick.AddListener(() => NextPage(pageScroll.CurrentPage.Value, 0));
			prevButton.onClick.AddListener(() => PrevPage(pageScroll.CurrentPage.Value, 0));
		}

		/// <summary>
		/// Killing the pending sequences stops their callbacks from running against this component
		/// after it is destroyed.
		/// </summary>
		private void OnDestroy(){
			if(wait != null){
				wait.Kill();
			}

			if(scroll != null){
				scroll.Kill();
			}
		}

		/// <summary>
		/// Hides every image instantly, fades in only the new page, then queues the next automatic
		/// advance, so one image is visible once the fade ends.
		/// </summary>
		private void OnChangePage(int page)
		{
			foreach(var image in images){
				image.DOFade(0, 0);
			}
			images[page].DOFade(1, fadeTime).SetEase(Ease.Linear);
			NextPage(page, autoScrollDelay);
		}

		//Wait用。スタートするまでの時間を設定できる。
		private void NextPage(int page, float delay){
			// Only one wait sequence is kept; killing the old one stops a pending advance from
			// firing after a button press or a new page change.
			if(wait != null){
				wait.Kill();
			}

			// Wraps past the last sprite: with 3 sprites, page 2 gives 2+1=3, which is reset to 0.
			var next = page + 1;
			if(next >= sprites.Count){
				next = 0;
			}

			wait = DOTween.Sequence();
			wait.SetDelay(delay) 
				.AppendCallback(() => {
				// fromPage is -1 after SetImages until the first motion runs, so that first motion
				// always fades image 0.
				if(fromPage > -1){
					ScrollMotion(page, next, scrollDeltaX);
				}else{
					ScrollMotion(0, 1, scrollDeltaX);	//表紙の時はbeforePageがinvalid
				}
				// Records the page being left, so later motions animate from it.
				fromPage = page;
			})
				.AppendInterval(waitTime)
				.AppendCallback(() => pageScroll.SetPage(next, true));
		}

		private void PrevPage(int page, float delay){
			if(wait != null){
				wait.Kill();
			}

			// Wraps below zero: page 0 with 4 sprites gives prev 3.
			var prev = page - 1;
			if(prev < 0){
				prev = sprites.Count - 1;
			}

			wait = DOTween.Sequence();
			wait.SetDelay(delay) 
				.AppendCallback(() => {
				if(fromPage > -1){
					ScrollMotion(page, prev, -scrollDeltaX);
				}else{
					ScrollMotion(0, 1, -scrollDeltaX);	//表紙の時はbeforePageがinvalid
				}
				fromPage = page;
			})
				.AppendInterval(waitTime)
				.AppendCallback(() => pageScroll.SetPage(prev, true));
		}

		/// <summary>
		/// RectTransform に対してアニメーションを再生する関数
		/// </summary>
		/// <param name="deltaX">倒す方向</param>
		private void ScrollMotion(int from, int to, float deltaX)
		{
			// Killing the running motion keeps two fades or slides from overlapping on the
			// content.
			if(scroll != null){
				scroll.Kill();
			}

			scroll = DOTween.Sequence();
			// The from image fades out over fadeTime starting at 0, while the content slides by
			// deltaX relative to its current position from fadeScrollTiming over scrollTime. With
			// the default values, the 0.3s fade ends before the slide starts at 0.5s.
			scroll.Insert(0, 
			              images[from]
			              .DOFade(0, fadeTime)
			              .SetEase(Ease.Linear)
			             )
				.Insert(fadeScrollTiming,
				               scrollRect.content
				               .DOMoveX(deltaX, scrollTime)
				               .SetRelative()
				               .SetEase(Ease.InSine)
				              );
		}

		/// <summary>
		/// Stops the automatic advance and any motion in progress so tweens don't move the content
		/// during the drag.
		/// </summary>
		public void OnBeginDrag(PointerEventData eventData)
		{
			if(wait != null){
				wait.Kill();
			}

			if(scroll != null){
				scroll.Kill();
			}
		}

		/// <summary>
		/// Restarts the cycle from the page PageScroll reports after the drag.
		/// </summary>
		public void OnEndDrag(PointerEventData eventData){
			OnChangePage(pageScroll.CurrentPage.Value);
		}

		public void SetImages(List<Sprite> sp){
			fromPage = -1;	//invalidにする
			CreateImages(sp);

			// With zero or one sprite, the buttons are hidden and no subscription is made, so
			// nothing advances automatically.
			bool flag = sprites.Count > 1;
			nextButton.gameObject.SetActive(flag);
			prevButton.gameObject.SetActive(flag);

			if(flag){
				//明示的にページが変わったタイミングでのみ走るようにvalueChangeで実装
				pageScroll.CurrentPage
					.AsObservable()
					.Subscribe(OnChangePage)
					.AddTo(gameObject);

				pageScroll.SetPage(0, true);
			}else{
				// With a single sprite, the image is faded in directly because no page change will
				// fire; an empty list makes images[0] throw.
				images[0].DOFade(1, 0.3f);
			}
		}

		private void CreateImages(List<Sprite> sp){
			sprites = sp;

			// The previous children are destroyed before new ones are built, and images is rebuilt
			// so that its indices match sprites.
			foreach(Transform image in scrollRect.content){
				GameObject.Destroy(image.gameObject);
			}

			images = new List<Image>();
			foreach(var i in sprites){
				var image = (Image)Instantiate(charaImagePrefab, scrollRect.content, false);
				image.sprite = i;
				// Each image starts fully transparent; OnChangePage or the single-sprite branch
				// fades it in.
				image.DOFade(0, 0);
				images.Add(image);
			}
		}

		/// <summary>
		/// Any click on the view plays the title_call voice.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData)
		{
			Y3.Sound.Conductor.PlayVOICE("title_call", null);
		}
	}
}
