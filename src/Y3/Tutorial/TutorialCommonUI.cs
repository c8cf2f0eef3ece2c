/*
 * Highlights one tutorial control by moving it, or a copy of it, into activeButtonArea on this
 * overlay canvas, and points a bouncing arrow at it. GetButton remembers where the control came
 * from in Original so callers can put it back. It then converts the control's position through the
 * root canvas into the overlay's space.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using Y3.Data;

namespace Y3.Tutorial {
	/// <summary>
	/// Local position and parent of a control before it is moved to the overlay.
	/// </summary>
	public struct OriginalPositionData {
		public Vector3 position;
		public RectTransform parent;

		public OriginalPositionData(Vector3 position, Transform parent) {
			this.position = position;
			this.parent = (parent as RectTransform);	// タイトル画面の矢印を消す操作のとき null になる。
		}
	}

	public class TutorialCommonUI : MonoBehaviour {
		const int MoveY = 20;
		const float MoveTime = 1.2f;
		
		[SerializeField]
		Canvas		canvas;

		[SerializeField]
		RectTransform		activeButtonArea;

		[SerializeField]
		Image		black;

		[SerializeField]
		Image		arrow;

		OriginalPositionData original;
		public OriginalPositionData Original { get { return original; } }

		private void Start() {
			canvas.worldCamera = Camera.main;
			canvas.sortingLayerName = SortingLayerName.UIMiddle;
		}

		/// <summary>
		/// A null button returns null and leaves Original unchanged. With isClone, a copy is made
		/// under the same parent, and clicks on the copy invoke the original's onClick.
		/// </summary>
		public GameObject GetButton(GameObject button, bool isClone = true) {
			if (button == null) { return null; }	// ギフトBOX内キャンセルボタン非表示のとき null が入る。
			Vector3 pos = button.transform.localPosition;
			var trans = button.transform.parent as RectTransform;

			original = new OriginalPositionData(pos, trans);

			GameObject obj = button;
			if (isClone) {
				obj = Instantiate(button, trans, false) as GameObject;
				obj.GetComponent<Button>().OnClickAsObservable().Subscribe(_ => { button.GetComponent<Button>().onClick.Invoke(); });
			}
			RectTransform commmonUItrans = obj.transform.root.GetComponentInChildren<Canvas>().GetComponent<RectTransform>();
			// Keeping world position while attaching to the root canvas turns the position into
			// that canvas's local space. Z is then zeroed, and that value is reapplied inside
			// activeButtonArea.
			obj.transform.SetParent(commmonUItrans, true);
			pos = obj.transform.localPosition;
			pos.z = 0;
			obj.transform.SetParent(activeButtonArea, false);
			obj.transform.localPosition = pos;
			PlayArrowMotion(pos, obj.transform as RectTransform);
			return obj;
		}

		void PlayArrowMotion(Vector3 pos, RectTransform tans) {
			// The arrow sits 0.7 arrow-widths beside the control. With a width of 100 and pos.x
			// 600, 600 + 70 > 650, so it flips to x 530 with scale.x -1.
			float x = arrow.rectTransform.sizeDelta.x * 0.7f;
			bool flip = pos.x + x > 650;
			int scale = flip ? -1 : 1;
			Vector3 arrowScale = Vector3.one;
			arrowScale.x *= scale;
			pos.x += x * scale;
			arrow.gameObject.SetActive(true);
			arrow.transform.localScale = arrowScale;
			arrow.rectTransform.localPosition = pos;
			// Moves up MoveY over MoveTime, back down over MoveTime, then loops forever in yoyo
			// mode.
			DOTween.Sequence()
				.Insert(0f, arrow.rectTransform.DOLocalMoveY(pos.y + MoveY, MoveTime).SetEase(Ease.InOutQuad))
				.Insert(MoveTime, arrow.rectTransform.DOLocalMoveY(pos.y, MoveTime).SetEase(Ease.InOutQuad))
				.SetLoops(-1, LoopType.Yoyo)
				.Play();
		}
	}
}
