/*
 * Runs back navigation on Escape or on DoBack. Each handler from AddBackProcess polls in Update
 * and sets doneProcess when it runs. The manager's own LateUpdate check then calls ProcessBack,
 * which skips the scene-level back when a handler already acted that frame, and clears the DoBack
 * trigger.
 */
using System;
using UniRx;
using UnityEngine;

namespace Y3.Utils {
	/// <summary>
	/// 戻るキーを処理してくれるマネージャー
	/// 外部から戻る処理の登録をし、戻る処理もイベント発行で行える
	/// </summary>
	public class BackKeyManager : biscuit.Utils.SingletonMonoBehaviour<BackKeyManager> {
		public delegate bool IsProcessBackDelegate();

		public delegate void ProcessBackDelegate();

		private bool doneProcess;

		// 疑似Escapeトリガー ※BackButtonタップ等で直接戻る処理を実行したい場合に使うフラグ
		private bool triggerEscape;
		private bool blockBackKey;

		public bool BlockBackKey {
			get {
				return blockBackKey;
			}
			set {
				blockBackKey = value;
			}
		}

		public void Initialize() {
		}

		private void Awake() {
			// && binds tighter than ||, so a DoBack trigger passes even while BlockBackKey is set.
			Observable.EveryLateUpdate()
				.Where(_ => !blockBackKey && Input.GetKeyUp(KeyCode.Escape) || triggerEscape)
				.Subscribe(delta => {
					Instance.ProcessBack(true);
				}).AddTo(this);
		}

		/// <summary>
		/// 戻る処理を追加する
		/// </summary>
		/// <param name="sender">キーの購読の解除を行うGameObject</param>
		/// <param name="checkDelegate">戻る処理実行可能かを判定させるデリゲート</param>
		/// <param name="processDelegate">戻る処理を書くデリゲート</param>
		public void AddBackProcess(GameObject sender, IsProcessBackDelegate checkDelegate, ProcessBackDelegate processDelegate) {
			// Every registered handler whose sender is active and whose check passes runs, so
			// several can act on one press. The subscription ends when sender is destroyed.
			Observable.EveryUpdate()
				.Where(_ => !blockBackKey && Input.GetKeyUp(KeyCode.Escape) || triggerEscape)
				.TakeUntilDestroy(sender)
				.Where(_ => sender.activeSelf)
				.Where(arg => checkDelegate())
				.Subscribe(_ => {
					doneProcess = true;
					processDelegate();
				});
		}

		/// <summary>
		/// Escapeトリガー制御で戻る処理を実行する ※当クラス外からの利用用
		/// </summary>
		public void DoBack() {
			Y3.Sound.Conductor.PlaySE(DRAVILOR.Sound.SEList.system_se_back_button, null);
			triggerEscape = true;
		}

		/// <summary>
		/// 戻る処理を実行する 私以外利用禁止
		/// </summary>
		/// <param name="fromEsc"></param>
		private void ProcessBack(bool fromEsc = false) {
			triggerEscape = false;
			if(doneProcess && fromEsc) {
				doneProcess = false;
				return;
			}
			// With no handler, falls back to SceneTransfer.Back unless a transition is in
			// progress.
			if(Y3.Scene.SceneTransfer.DoingTransition == false) {
				Y3.Scene.SceneTransfer.Back(null, null);
			}
			doneProcess = false;
		}
	}
}
