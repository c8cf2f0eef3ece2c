/*
 * Shows the tutorial dialog for a TutorialState, using the image dialog when the first page has a
 * title and the text dialog otherwise. When titled and untitled pages are mixed, the titled ones
 * come first, and the untitled ones are kept in pageData. Those untitled pages open in a second
 * dialog once the first is closed. The close button and the backdrop advance pages, and on the
 * last page they either chain to that second dialog or dismiss.
 */
using UniRx;
using UniRx.Triggers;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Y3.Sound;
using Y3.Utils;
using Y3.Data;
using DRAVILOR.Sound;

namespace Y3.Tutorial {
	public class TutorialDialogObject : MonoBehaviour {

		private TutorialBaseDialog _baseDialog;
		/// <summary>
		/// Caches the loaded prefab asset; SetDialog makes the actual instance.
		/// </summary>
		public	TutorialBaseDialog baseDialog {
			get {
				if (_baseDialog == null) {
					_baseDialog = Resources.Load<TutorialBaseDialog>("Layouts/Prefabs/Tutorial/TutorialBaseDialog");
				}
				return _baseDialog;
			}
		}

		private TutorialImageDialog _imageDialog;
		public	TutorialImageDialog imageDialog {
			get {
				if (_imageDialog == null) {
					_imageDialog = Resources.Load<TutorialImageDialog>("Layouts/Prefabs/Tutorial/TutorialImageDialog");
				}
				return _imageDialog;
			}
		}

		Subject<Unit>	onDismissPopup = new Subject<Unit>();
		public	IObservable<Unit>	AsDismissPopup () {
			return onDismissPopup.AsObservable();
		}
		TutorialBaseDialog daialog;
		List<PageData> pageData;
		IDisposable timerStream;
		IDisposable tapDownStream;

		public	void	ShowPopup(TutorialState state, int delay = 500) {
			Observable.Timer(TimeSpan.FromMilliseconds(1)).Subscribe(x => {
				HeaderManager.Instance.EnableEventSystem(true);
			});
			// For example, pages [A titled, B untitled, C titled] first show A and C; B is held in
			// pageData for later.
			List<PageData> pages = TutorialData.DialogUpdate[(int)state].pages;
			if (pages[0].title != null && pages.Count > 1) {
				pageData = new List<PageData>(pages);
				pages = pageData.Where(page => page.title != null).ToList();
			}
			// With a positive delay, the dialog opens when the timer ends or on the first mouse
			// press, whichever comes first. SetDialog disposes both streams, so only one opens it.
			if (delay <= 0) {
				SetDialog(pages);
			}
			else {
				timerStream = Observable.Timer(TimeSpan.FromMilliseconds(delay)).Subscribe(_ => {
					SetDialog(pages);
				});
				tapDownStream = this.UpdateAsObservable().Where(_ => Input.GetMouseButtonDown(0)).Subscribe(_ => {
					SetDialog(pages);
				});
			}
		}

		void SetDialog(List<PageData> pages) {
			if (timerStream != null) {
				timerStream.Dispose();
			}
			if (tapDownStream != null) {
				tapDownStream.Dispose();
			}
			// A null title on the first page selects the plain text dialog.
			TutorialBaseDialog dialogPrefab = pages[0].title == null ? baseDialog : imageDialog;
			daialog = Instantiate(dialogPrefab) as TutorialBaseDialog;
			daialog.SetData(pages);
			// The backdrop is only clickable on the last page, because UpdatePage sets it that
			// way.
			daialog.CloseButton.OnClickAsObservable().Subscribe(_ => CheckDismiss());
			daialog.Black.OnClickAsObservable().Subscribe(_ => CheckDismiss());
		}

		void CheckDismiss() {
			// Before the last page, a tap only advances one page.
			if (!daialog.IsLast) {
				Conductor.PlaySE(SEList.system_se_014);
				daialog.NextPage();
				return;
			}
			Conductor.PlaySE(SEList.system_se_003);
			// When no held-back untitled pages are left, the whole step ends.
			if (pageData == null || !pageData.Any(page => page.title == null)) { DismissPopup(); }
			else {
				Destroy(daialog.gameObject);
				// The untitled pages are copied by ToList before pageData is cleared and nulled,
				// so the second dialog's last page dismisses.
				SetDialog(pageData.Where(page => page.title == null).ToList());
				pageData.Clear();
				pageData = null;
			}
		}

		void DismissPopup() {
			// Same teardown order as the common UI: disable input, notify, destroy the dialog,
			// then remove this component.
			HeaderManager.Instance.EnableEventSystem(false);
			onDismissPopup.OnNext(Unit.Default);
			Destroy(daialog.gameObject);
			daialog = null;
			Destroy(this);
		}
	}
}
