using UnityEngine;
using Y3.Tutorial;
using System.Collections.Generic;
using UniRx;
using System;
using UniRx.Triggers;
using Y3.Sound;
using System.Linq;
using DRAVILOR.Sound;

namespace Battle.BattleMain
{
	/// <summary>
	/// バトルチュートリアルダイアログオブジェクト
	/// </summary>
	public class BattleTutorialDialogObject : MonoBehaviour
	{
		/// <summary>
		/// ベースダイアログ
		/// </summary>
		[SerializeField]
		BattleTutorialBaseDialog _baseDialog;
		/// <summary>
		/// イメージダイアログ
		/// </summary>
		[SerializeField]
		BattleTutorialImageDialog _imageDialog;

		/// <summary>
		/// 誰かが閉じたら発行
		/// </summary>
		Subject<Unit> onDismissPopup = new Subject<Unit>();
		public IObservable<Unit> AsDismissPopup()
		{
			return onDismissPopup.AsObservable();
		}

		/// <summary>
		/// 現在のダイアログ
		/// </summary>
		BattleTutorialBaseDialog daialog;
		public BattleTutorialBaseDialog Dialog
		{
			get{ return daialog; }
		}

		/// <summary>
		/// ページ情報リスト
		/// </summary>
		List<PageData> pageData;
		/// <summary>
		/// ストリーム情報
		/// </summary>
		IDisposable timerStream;
		IDisposable tapDownStream;
		/// <summary>
		/// 閉じる時の処理
		/// </summary>
		System.Action closeCallback;

		/// <summary>
		/// チュートリアルダイアログを出す
		/// </summary>
		/// <param name="state">State.</param>
		/// <param name="delay">Delay.</param>
		/// <param name="collback">Collback.</param>
		public void ShowPopup(TutorialState state, System.Action collback, int delay = 1000)
		{
			closeCallback = collback;
			// The state's int value indexes the DialogUpdate table.
			var pages = TutorialData.DialogUpdate [(int)state].pages;

			// タイトルが存在していればダイアログの種類が違うようなので、ページの種類が混在していたらオーダーメイド処理
			if (pages [0].title != null && pages.Count > 1) {
				pageData = new List<PageData> (pages);
				pages = pageData.Where (page => page.title != null).ToList();
			}

			// Zero or less shows the dialog at once; otherwise it shows after the delay or on the
			// first tap, whichever comes first.
			if (delay <= 0)
			{
				SetDialog(pages);
				return;
			}

			timerStream = Observable.Timer(TimeSpan.FromMilliseconds(delay)).Subscribe(_ => {
				SetDialog(pages);
			});

			tapDownStream = this.UpdateAsObservable().Where(_ => Input.GetMouseButtonDown(0)).Subscribe(_ => {
				SetDialog (pages);
			});
		}
			
		/// <summary>
		/// ダイアログを表示する
		/// </summary>
		/// <param name="pages">Pages.</param>
		private void SetDialog(List<PageData> pages)
		{
			// まだチュートリアルの待機がある時はこれを解除しておかないと重複して変な動きをするので危険
			if (timerStream != null) 
			{
				timerStream.Dispose ();
			}
			if (tapDownStream != null) 
			{
				tapDownStream.Dispose ();
			}

			// ダイアログの種類を決定
			BattleTutorialBaseDialog baseDialog = pages [0].title == null ? _baseDialog : _imageDialog;

			// インスタンス化
			daialog = Instantiate (baseDialog);
			// Kept across scene loads, so it is only removed by the Destroy calls in this class.
			DontDestroyOnLoad (daialog);

			// ページデータをセット
			daialog.SetData(pages);

			// 閉じるときの処理をセット
			daialog.CloseButton.OnClickAsObservable().Subscribe(_ => CheckDismiss());
			daialog.Black.OnClickAsObservable().Subscribe(_ => CheckDismiss());

			// ダイアログを有効化
			daialog.gameObject.SetActive (true);
		}

		/// <summary>
		/// 閉じる処理
		/// </summary>
		private void CheckDismiss()
		{
			
			Conductor.PlaySE(SEList.system_se_003);

			// The image part of a split dialog is followed by its untitled pages; the callback runs
			// once, when the last dialog closes.
			if (pageData == null) {
				// ページがオーダーメイド処理されていない場合(通常)は、ポップアップを閉じる
				DismissPopup ();
			} else {
				// ダイアログを閉じる
				var restPages = pageData.Where (page => page.title == null).ToList ();
				pageData.Clear ();
				pageData = null;
				if (restPages.Count == 0) {
					DismissPopup ();
				} else {
					Destroy (daialog.gameObject);
					SetDialog (restPages);
					return;
				}
			}

			// 閉じたときの処理
			if (closeCallback != null) {
				closeCallback ();
			}
		}

		/// <summary>
		///  クローズすることを親に知らせる
		/// </summary>
		private void DismissPopup()
		{
			onDismissPopup.OnNext(Unit.Default);
			Destroy (daialog.gameObject);
		}
	}
}
