/*
 * Shows a paged tutorial dialog with a 1-based page index. SetData shows the first page and
 * subscribes to currentPageIndex, so each page change updates the arrows and the "n/total"
 * counter. The close button and the background tap are available only on the last page. Arrow
 * buttons and flick gestures both go through MovePage, which keeps the index between minIndex and
 * the page count before it renders the page through the overridable SetPageData. Each arrow bobs
 * in an endless tween that rests paused at its start while that arrow is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Y3.Tutorial;
using System.Collections.Generic;
using DG.Tweening;
using Y3.Sound;
using DRAVILOR.Sound;

namespace Battle.BattleMain
{
	/// <summary>
	/// バトルチュートリアルダイアログ
	/// </summary>
	public class BattleTutorialBaseDialog : MonoBehaviour
	{
		/// <summary>
		/// 閉じるボタン
		/// </summary>
		[SerializeField]
		protected Button closeButton;
		public Button CloseButton{
			get{ return closeButton; }
		}
		
		/// <summary>
		/// 背景ダミー
		/// </summary>
		[SerializeField]
		protected Button black;
		public Button Black{
			get{ return black; }
		}

		/// <summary>
		/// 説明文
		/// </summary>
		[SerializeField]
		protected Text description;

		/// <summary>
		/// 次へページボタン
		/// </summary>
		[SerializeField]
		protected Button nextButton;

		/// <summary>
		/// 前へページボタン
		/// </summary>
		[SerializeField]
		protected Button prevButton;

		/// <summary>
		/// カウントラベル
		/// </summary>
		[SerializeField]
		protected Text conutLabel;

		/// <summary>
		/// 各ページの情報リスト
		/// </summary>
		List<PageData> pages;
		/// <summary>
		/// 最大ページ数
		/// </summary>
		int totalPages;
		/// <summary>
		///  現在のページ
		/// </summary>
		protected ReactiveProperty<int> currentPageIndex = new ReactiveProperty<int> ();
		/// <summary>
		/// ページ移動最小値
		/// </summary>
		protected int minIndex = 1;

		/// <summary>
		/// ボタンとフリックによるページ移動を設定する
		/// </summary>
		protected virtual void Awake()
		{
			nextButton.OnClickAsObservable ().Subscribe (_ => {
				Conductor.PlaySE(SEList.system_se_006);
				NextPage();
			});
			prevButton.OnClickAsObservable ().Subscribe (_ => {
				Conductor.PlaySE(SEList.system_se_006);
				PrevPage();
			});

			gameObject.transform.OnFlickAsObservable ();
			GetComponent<UniRx.Triggers.ObservableFlickTrigger> ().OnFlickAsObservable ().Subscribe (
				flickType => {
					Conductor.PlaySE(SEList.system_se_011);
					switch (flickType) {
					// A leftward flick advances and a rightward flick goes back. Vertical-only
					// flicks match no case and only play the sound.
					case UniRx.Triggers.FlickType.LEFT:  
					case UniRx.Triggers.FlickType.UPLEFT: 
					case UniRx.Triggers.FlickType.DOWNLEFT:
						NextPage();
						break;
					case UniRx.Triggers.FlickType.RIGHT: 
					case UniRx.Triggers.FlickType.UPRIGHT: 
					case UniRx.Triggers.FlickType.DOWNRIGHT: 
						PrevPage(); 
						break;
					}
				});
		}

		/// <summary>
		/// ページデータをセットする
		/// </summary>
		/// <param name="pages">Pages.</param>
		public virtual void SetData(List<PageData> pages)
		{
			// The index is 1-based, and page n is pages[n - 1]. The list must hold at least one
			// page because pages[0] is read at once.
			currentPageIndex.Value = 1;
			SetPageData(pages[0]);
			this.pages = pages;
			totalPages = pages.Count;

			// With a single page both arrows are hidden, the counter reads 1/1, and the close
			// button appears immediately because index already equals totalPages.
			nextButton.gameObject.SetActive (totalPages != 1);
			prevButton.gameObject.SetActive (totalPages != 1);
			Sequence nextSeq = PlayArrowAnimation (nextButton, 30);
			Sequence prevSeq = PlayArrowAnimation (prevButton, -30);

			// A UniRx ReactiveProperty pushes its current value to a new subscriber, so the state
			// for page 1 is applied right here as well as on every later change.
			currentPageIndex.Subscribe (index => {
				// 矢印の表示切替
				bool boo = index != totalPages;
				SetButtonInteractable(boo, nextButton, nextSeq);
				boo = index != minIndex;
				SetButtonInteractable(boo, prevButton, prevSeq);

				// 背景タップの切替
				black.interactable = (index == totalPages);
				// 閉じるボタンの切替
				closeButton.gameObject.SetActive(index == totalPages);
				// カウンター
				conutLabel.text = string.Format("{0}/{1}",index,totalPages);
			});
		}

		/// <summary>
		/// 各ページの情報をセットする
		/// </summary>
		/// <param name="pageData">Page data.</param>
		protected virtual void SetPageData(PageData pageData)
		{
			description.text = pageData.description;
		}

		/// <summary>
		/// 矢印ボタンのアニメーション
		/// </summary>
		/// <returns>The arrow sequence.</returns>
		/// <param name="button">Button.</param>
		/// <param name="moveX">Move x.</param>
		Sequence PlayArrowAnimation (Button button, int moveX)
		{
			RectTransform buttonTransform = button.GetComponent<RectTransform> ();
			float startX = buttonTransform.localPosition.x;

			// With SetLoops(-1) the move repeats forever, jumping back to startX each loop. For
			// example, the next arrow slides 30 units right and the previous arrow 30 left over
			// 0.6 seconds.
			var mainSequence = DOTween.Sequence()
				.Insert(0, buttonTransform.DOLocalMoveX (startX + moveX, 0.6f).SetEase (Ease.OutQuad))
					.SetLoops(-1);
			return mainSequence.Play ();
		}

		/// <summary>
		/// ボタンの状態を設定する
		/// </summary>
		/// <param name="boo">If set to <c>true</c> boo.</param>
		/// <param name="button">Button.</param>
		/// <param name="seq">Sequence.</param>
		protected void SetButtonInteractable(bool boo, Button button, Sequence seq){
			button.interactable = boo;
			// Restart rewinds the tween to its start before playing, so pausing it next leaves a
			// disabled arrow at its original position.
			seq.Restart (true);
			if(!boo){
				seq.Pause();
			}
		}

		/// <summary>
		/// 次のページに移行
		/// </summary>
		protected void NextPage()
		{
			MovePage (1);
		}

		/// <summary>
		/// 前のページに移行
		/// </summary>
		protected void PrevPage()
		{
			MovePage (-1);
		}

		/// <summary>
		/// ページ移動
		/// </summary>
		/// <param name="add">Add.</param>
		protected void MovePage(int add)
		{
			// Example with 3 pages: from page 3, add 1 gives 4, which is above 3, so nothing
			// happens. From page 1, add -1 gives 0, which is below minIndex 1, so nothing happens.
			if (currentPageIndex.Value + add > totalPages || currentPageIndex.Value + add < minIndex)
			{
				return;
			}

			currentPageIndex.Value += add;
			// Setting Value first runs the SetData subscription for the arrows and counter, and
			// then this line renders the page content.
			SetPageData (pages [currentPageIndex.Value - 1]);
		}
	}
}
