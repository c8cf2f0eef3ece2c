/*
 * Shows a half-transparent black loading panel on a camera-space canvas owned by a singleton
 * component. Awake configures the canvas and leaves it disabled. Show picks a world camera, builds
 * the panel on first use and enables both, and Hide disables them again. isDisplaying makes
 * repeated Show or Hide calls do nothing.
 */
using Y3.Config;
using Y3.Utils;
using System.Linq;
using biscuit.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// ロード画面を表示してくれるアレ
/// 勝手に生成するように変更
/// </summary>
public class LoadingManager : SingletonMonoBehaviour<LoadingManager> {
	private UILoading uiloading;
	private Canvas canvas;
	private Color blockingColor = new Color(0f, 0f, 0f, 0.5f);
	private Vector2 sizeDelta = new Vector2(1920f, 1200f);
	private string sortingLayerName = "UIFront";
	public bool isDisplaying = false;

	void Awake() {
		canvas = transform.GetOrAddComponent<GraphicRaycaster>().GetOrAddComponent<CanvasScaler>().GetOrAddComponent<Canvas>();
		canvas.renderMode = RenderMode.ScreenSpaceCamera;
		canvas.sortingOrder = 20001;
		canvas.sortingLayerName = sortingLayerName;

		CanvasScaler scaler = transform.GetComponent<CanvasScaler>();
		scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
		scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
		scaler.referenceResolution = SystemConfig.Resolution;
		scaler.referencePixelsPerUnit = 100f;
		canvas.enabled = false;
	}

	/// <summary>
	/// The active Camera is assigned inside the FirstOrDefault predicate, so the match itself sets
	/// worldCamera and the returned object only ends the scene loop. When no scene yields one, a
	/// camera kept from an earlier call stays, and HeaderManager's camera is used only if none is
	/// set.
	/// </summary>
	private void SetWorldCamera(Canvas canvas) {
		int count = SceneManager.sceneCount;

		for(int i = 0; i < count; i++) {
			var scene = SceneManager.GetSceneAt(i);
			if(scene.isLoaded == false || scene.IsValid() == false) {
				continue;
			}

			var camera = scene.GetRootGameObjects().FirstOrDefault(delegate(GameObject arg) {
				var cam = arg.GetComponent<Camera>();
				if(cam != null && cam.gameObject.activeSelf) {
					canvas.worldCamera = cam;
					return true;
				}
				return false;
			});

			if(camera != null) {
				break;
			}
		}

		if(canvas.worldCamera == null) {
			canvas.worldCamera = HeaderManager.Instance.MainCamera;
		}

		canvas.sortingLayerName = sortingLayerName;
	}

	/// <summary>
	/// ローディング表示を行う
	/// </summary>
	public void Show() {
		if(isDisplaying) {
			return;
		}
		isDisplaying = true;

		SetWorldCamera(canvas);
		if(uiloading == null) {
			uiloading = new GameObject("Loading", typeof(UILoading), typeof(Image)).GetComponent<UILoading>();
			RectTransform rt = uiloading.GetComponent<RectTransform>();
			rt.sizeDelta = sizeDelta;
			rt.SetParent(canvas.gameObject.transform, false);
			rt.GetComponent<Image>().color = blockingColor;
			uiloading.SetLoading(true);
		}
		canvas.enabled = true;
		uiloading.gameObject.SetActive(true);
	}

	/// <summary>
	/// uiloading is not null here, because isDisplaying only becomes true in Show, which creates
	/// the panel.
	/// </summary>
	public void Hide() {
		if(isDisplaying == false) {
			return;
		}
		isDisplaying = false;
		canvas.enabled = false;
		uiloading.gameObject.SetActive(false);
	}
}
