/*
 * Runs one tutorial step that waits for the player to tap a given control. The commonUI property
 * creates the overlay on demand. Show, FooterShow and SetupModalButton hand it the target and
 * subscribe to the tap. Dismiss enables nothing further: it disables the header event system,
 * fires AsDismissPopup, destroys the overlay and removes this component.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Y3.Tutorial;

namespace Y3.Tutorial {
	public class TutorialCommonUIObject : MonoBehaviour {
		private TutorialCommonUI _commonUI;
		/// <summary>
		/// Instantiates the overlay prefab on first use; Dismiss clears it so that a later access
		/// makes a new one.
		/// </summary>
		private TutorialCommonUI commonUI {
			get {
				if (_commonUI == null) {
					var prefab = Resources.Load<TutorialCommonUI>("Layouts/Prefabs/Tutorial/TutorialCommonUI");
					_commonUI = Instantiate<TutorialCommonUI>(prefab);
				}
				return _commonUI;
			}
		}

		Subject<Unit> onDismissPopup = new Subject<Unit>();
		public IObservable<Unit> AsDismissPopup() {
			return onDismissPopup.AsObservable();
		}

		IDisposable buttonTap;
		public void Show(GameObject button, bool isClone = false) {
			// The work is deferred by at least one frame. Targets with a Button wait for a click,
			// and other Selectables wait for a long press. A target with neither gets no
			// subscription, so the step never finishes.
			Observable.ThrottleFrame<long>(Observable.Timer(TimeSpan.FromMilliseconds(0)), 1).Subscribe(x => {
				HeaderManager.Instance.EnableEventSystem(true);
				GameObject target = commonUI.GetButton(button, isClone);
				if (target == null) {
					return;
				}
				if (target.GetComponent<Button>()) {
					// ThrottleFirst ignores further taps within 1000 ms, so a double tap cannot
					// run CommonProcess twice.
					buttonTap = target.GetComponent<Button>().OnClickAsObservable().ThrottleFirst(TimeSpan.FromMilliseconds(1000)).Subscribe(_ => {
						CommonProcess(target, isClone);
					}).AddTo(target);
				}
				else if(target.GetComponent<Selectable>()) {
					buttonTap = target.transform.OnLongPointerDownAsObservable().ThrottleFirst(TimeSpan.FromMilliseconds(1000)).Subscribe(longtap => {
						CommonProcess(target, isClone);
					}).AddTo(target);
				}
			});
		}

		void CommonProcess(GameObject target, bool isClone) {
			// Without a clone the real control was moved, so it is returned to the parent and
			// position recorded in Original.
			if (!isClone) {
				target.transform.SetParent(commonUI.Original.parent, false);
				target.transform.localPosition = commonUI.Original.position;
			}
			buttonTap.Dispose();
			Dismiss();
		}

		/// <summary>
		/// GetButton clones the footer button here by default, so nothing has to be restored. The
		/// copy is prepared with SetupTutorial and enabled, and a tap dismisses the step and moves
		/// the tutorial root to state.
		/// </summary>
		public void FooterShow(TutorialState state) {
			HeaderManager.Instance.EnableEventSystem(true);
			Button targetButton = FooterManager.Instance.Buttons[GetFooterButtonIndex(state)].GetComponent<Button>();
			GameObject button = commonUI.GetButton(targetButton.gameObject);
			// 疑似ボタン作成
			button.GetComponent<FooterButton>().SetupTutorial();
			button.GetComponent<Button>().enabled = true;
			button.GetComponent<Button>().OnClickAsObservable().ThrottleFirst(TimeSpan.FromMilliseconds(1000)).Subscribe(_ => {
				Y3.Sound.Conductor.PlaySE(DRAVILOR.Sound.SEList.system_se_footer_button);
				Dismiss();
				biscuit.Utils.SingletonMonoBehaviour<TutorialRootController>.Instance.MoveTo(state);
			});
		}

		int GetFooterButtonIndex(TutorialState state) {
			switch (state) {
				case TutorialState.Card:
				case TutorialState.Enhancement:
				case TutorialState.Evolution:
				case TutorialState.Deck:
					return 2/*カード*/;
				case TutorialState.Gacha:
					return 4/*ガチャ*/;
				case TutorialState.Story:
					return 1/*ストーリー*/;
				// States not listed above use footer button 0.
				default:
					return 0/*ハウジング*/;
			}
		}

		void Dismiss() {
			// Subscribers are notified before the overlay is destroyed; Destroy(this) removes only
			// this component, not its GameObject.
			HeaderManager.Instance.EnableEventSystem(false);
			onDismissPopup.OnNext(Unit.Default);
			Destroy(_commonUI.gameObject);
			_commonUI = null;
			Destroy(this);
		}

		public void SetupModalButton(Button button) {
			// Waits one frame, then turns off the parent's size fitter and horizontal layout
			// before Show clones the button into it. AddTo(button) drops the timer if the button
			// is destroyed first.
			Observable.TimerFrame(1).Subscribe(_ => {
				// Cache
				Transform parent = button.transform.parent;
				// Layout の 計算をしない
				if (parent.GetComponent<ContentSizeFitter>()) {
					parent.GetComponent<ContentSizeFitter>().enabled = false;
				}
				if (parent.GetComponent<HorizontalLayoutGroup>()) {
					parent.GetComponent<HorizontalLayoutGroup>().enabled = false;
				}
				Show(button.gameObject, true);
			}).AddTo(button);
		}

	}
}
