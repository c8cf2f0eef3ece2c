/*
 * Lazily instantiates an input-blocking overlay from a resource prefab and hands out that one
 * instance. Every Instance access re-runs Init, which makes sure the raycaster, scaler and canvas
 * exist and sets up a screen-space overlay canvas scaled to SystemConfig.Resolution. Hide destroys
 * the object, so the next Instance access loads a fresh copy from the prefab.
 */
using System;
using Y3.Config;
using Y3.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 画面入力を無効化するマネージャー的な
/// 勝手にインスタンス生成するように変更
/// </summary>
public class BlockInputManager : MonoBehaviour {
	private static BlockInputManager instance;
	private Canvas canvas;

	public static BlockInputManager Instance {
		get {
			if(instance == null) {
				var prefab = UnityEngine.Object.Instantiate(Resources.Load("Layouts/Prefabs/Common/BlockInput")) as GameObject;
				instance = prefab.GetComponent<BlockInputManager>();
			}
			instance.Init();
			return instance;
		}
	}

	private void Init() {
		canvas =  transform.GetOrAddComponent<GraphicRaycaster>().GetOrAddComponent<CanvasScaler>().GetOrAddComponent<Canvas>();
		canvas.sortingOrder = 20000; // ローディングの下に表示する
		canvas.renderMode = RenderMode.ScreenSpaceOverlay;
		CanvasScaler scaler = transform.GetComponent<CanvasScaler>();
		scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
		scaler.referenceResolution = SystemConfig.Resolution;
		scaler.referencePixelsPerUnit = 100f;
	}

	//入力不可状態を親にするメソッド
	public BlockInputManager SetParent(Transform parent){
		// Acts on the shared instance rather than this, and resets local scale and position so the
		// new parent's transform does not shift or stretch the overlay.
		instance.transform.SetParent(parent);
		instance.transform.localScale = Vector3.one;
		instance.transform.localPosition = Vector3.zero;
		return instance;
	}

	/// <summary>
	/// 入力不可にしたいボタンを指定した場合、この処理を実行する
	/// </summary>
	/// <param name="child"></param>
	public void AddChild(Transform child){
		child.parent = instance.transform;
		child.transform.localScale = Vector3.one;
		child.transform.localPosition = Vector3.zero;
	}

	public void Hide() {
		DestroyImmediate(gameObject);
	}
}
