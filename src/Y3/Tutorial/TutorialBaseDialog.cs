/*
 * A paged tutorial dialog that shows one page of text at a time. SetData stores the pages and
 * binds the reactive 1-based page index to UpdatePage. UpdatePage switches the arrow buttons and
 * their looping tweens, the backdrop button and the close-button label to match the index. The
 * arrow buttons and horizontal flicks all go through MovePage, which keeps the index within
 * minIndex and totalPages and then writes that page's text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using Y3.Data;
using Y3.Sound;
using Y3.Utils;
using DRAVILOR.Sound;

namespace Y3.Tutorial {
	public class TutorialBaseDialog : MonoBehaviour {
		
		[SerializeField]
		Canvas		canvas; 
		
		[SerializeField]
		protected	Button closeButton = null;
		public Button CloseButton {
			get { return closeButton; }
		}

		[SerializeField]
		protected	Button black;
		public Button Black {
			get { return black; }
		}

		[SerializeField]
		protected	Text		description;
		[SerializeField]
		protected Button nextButton;
		[SerializeField]
		protected	Button prevButton;

		/// <summary>
		/// Indices are 1-based, so page n is pages[n - 1], and IsLast is true once the index equals
		/// totalPages.
		/// </summary>
		protected	ReactiveProperty<int> currentPageIndex = new ReactiveProperty<int>();
		public bool IsLast { get { return currentPageIndex.Value == totalPages; } }
		List<PageData> pages;
		protected	int minIndex = 1;
		protected	int totalPages;

		Sequence nextSeq;
		Sequence prevSeq;

		protected	virtual void Awake() { 
			// The arrow tweens are created here so that UpdatePage can already restart or pause
			// them when SetData runs.
			nextSeq = PlayArrowAnimation(nextButton, 30);
			prevSeq = PlayArrowAnimation(prevButton, -30);
			nextButton.OnClickAsObservable().Subscribe(_ => {
				Sound.Conductor.PlaySE(SEList.system_se_006);
				NextPage();
			});
			prevButton.OnClickAsObservable().Subscribe(_ => {
				Sound.Conductor.PlaySE(SEList.system_se_006);
				PrevPage();
			});
			// The return value is unused, and the GetComponent call below expects an
			// ObservableFlickTrigger on this object.
			gameObject.transform.OnFlickAsObservable();
			var flickObservable = GetComponent<ObservableFlickTrigger>();
			flickObservable.DragTresholdTime = 1.0f;
			// Every flick plays a sound, but only left-ward flicks go to the next page and
			// right-ward flicks go to the previous one.
			flickObservable.OnFlickAsObservable().Subscribe(flickType =>{
				Sound.Conductor.PlaySE(SEList.system_se_011);
					switch (flickType) {
						case FlickType.LEFT:
						case FlickType.UPLEFT:
						case FlickType.DOWNLEFT:
							NextPage();
							break;
						case FlickType.RIGHT:
						case FlickType.UPRIGHT:
						case FlickType.DOWNRIGHT:
							PrevPage();
							break;
					}
			});
		}

		private void Start() {
			canvas.worldCamera = Camera.main;
			canvas.sortingLayerName = SortingLayerName.UIMiddle;
		}

		public virtual void SetData(List<PageData> pages) {
			// The list must hold at least one page, because pages[0] is read here. When there is
			// only one page, both arrows are hidden.
			currentPageIndex.Value = 1;
			SetPageData(pages[0]);
			this.pages = pages;
			totalPages = pages.Count;
			nextButton.gameObject.SetActive(totalPages != 1);
			prevButton.gameObject.SetActive(totalPages != 1);
			SetupDot();
			// A ReactiveProperty emits its current value on subscribe, so UpdatePage(1) runs at
			// once. Each further SetData call adds another subscription.
			currentPageIndex.Subscribe(index => {
				UpdatePage(index);
			});
		}

		protected virtual void SetupDot() { }

		protected virtual void UpdatePage(int index) {
			// With 3 pages: at index 1 next is live and prev is paused; at index 3 next is paused,
			// the backdrop becomes clickable and the label turns to Close.
			bool isInteractable = index != totalPages;
			SetButtonInteractable(isInteractable, nextButton, nextSeq);
			isInteractable = index != minIndex;
			SetButtonInteractable(isInteractable, prevButton, prevSeq);
			black.interactable = (index == totalPages);
			closeButton.GetComponentInChildren<Text>().text = index == totalPages ? ConvertUtil.ConvertToString(TextData.IDs.Close) : ConvertUtil.ConvertToString(TextData.IDs.Next_2);
		}

		protected virtual void SetPageData(PageData pageData) {
			description.text = AutoLineBreak(pageData.description);
		}

		string AutoLineBreak(string inputText) {
			// Replaces each "\n" with Environment.NewLine.
			string s = "\n";
			char ch = Convert.ToChar(s);
			return inputText.Replace(ch.ToString(), Environment.NewLine);
		}

		Sequence PlayArrowAnimation(Button button, int moveX) {
			RectTransform rectTransform = button.GetComponent<RectTransform>();
			float x = rectTransform.localPosition.x;
			// The tween moves the arrow from its current x by moveX (+30 for next, -30 for prev)
			// over 0.6 s and repeats forever.
			var seq = DOTween.Sequence()
				.Insert(0f, rectTransform.DOLocalMoveX(x + moveX, 0.6f).SetEase(Ease.OutQuad))
				.SetLoops(-1).Play();
			return seq;
		}

		protected void SetButtonInteractable(bool boo, Button button, Sequence seq) {
			button.interactable = boo;
			// The tween is rewound to its start, then paused when the button is disabled, so a
			// disabled arrow rests in its original spot.
			seq.Restart(true);
			if (!boo) {
				seq.Pause();
			}
		}

		public void NextPage() {
			MovePage(1);
		}

		protected void PrevPage() {
			MovePage(-1);
		}

		protected void MovePage(int add) {
			// Out-of-range moves are ignored; with 3 pages, index 3 + 1 = 4 is rejected. Setting
			// the index first runs UpdatePage, then the page text is set.
			if (currentPageIndex.Value + add > totalPages || currentPageIndex.Value + add < minIndex) { return; }
			currentPageIndex.Value += add;
			SetPageData(pages[currentPageIndex.Value - 1]);
		}
	}
}
