/*
 * Loading overlay for any UI object. The first SetLoading call builds a child that stretches over
 * the object, blocks raycasts with an Image and hosts a loading effect; later calls only show or
 * hide it. Showing also disables the object's Selectable and hides the controlled items, and
 * hiding does the reverse. OnActiveChanged reports each change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Y3.Utils
{
public class UILoading : MonoBehaviour
{
	private RectTransform loadingItem;
	private RectTransform loadingEffectObject;
	private Text loadingText;
	/// <summary>
	/// These fields are static, so the effect prefab and material are loaded once and shared by
	/// every UILoading.
	/// </summary>
	private static GameObject loadingEffect = null;
	private static System.Object loadingLock = new System.Object();
	private static Material loadingSakuraEffect = null;
	public class ActiveChangedEvent : UnityEngine.Events.UnityEvent<bool>{}

	[SerializeField]
	private GameObject[] controllingItem;

	public ActiveChangedEvent OnActiveChanged { get; set; }
	public bool IsActive{
		get {
			// Returns false until SetLoading has built the overlay.
			if (loadingItem == null) {
				return false;
			}
			return loadingItem.gameObject.activeSelf;
		}				
	}
	void Awake() {
		this.OnActiveChanged = new ActiveChangedEvent();
	}
	public void SetLoading(bool show = true)
	{
		var thisRect = (this.gameObject.transform as RectTransform);
		Selectable selectable = thisRect.GetComponent<Selectable>();
		if( selectable != null ) {
			selectable.interactable = !show;
		}
		lock (loadingLock) {
			if (loadingEffect == null) {
				loadingEffect = Resources.Load<GameObject> ("Effects/Prefabs/Edit_Home_Common_004");
			}
			if (loadingSakuraEffect == null) {
				loadingSakuraEffect = Resources.Load<Material> ("Layouts/Prefabs/Loading/Loading");
			}
		}
		if (loadingItem == null) {
			//アタッチされていなければ、ローディング用オブジェクトを追加
			loadingItem = new GameObject("loading[auto]", 
				                   typeof(Image),
                                   typeof(LoadingEffect)
			                   ).transform as RectTransform;
			// Anchors from 0 to 1 with a zero size delta make the overlay cover the whole parent
			// rect.
			loadingItem.anchorMin = new Vector2 (0, 0);
			loadingItem.anchorMax = new Vector2 (1, 1);
			loadingItem.position = new Vector2 (0, 0);
			loadingItem.sizeDelta = new Vector2 (0, 0);
			loadingItem.GetComponent<LoadingEffect> ().Material = loadingSakuraEffect;
            loadingItem.SetParent(thisRect, false);
			Image r = loadingItem.GetComponent<Image>();
			// The raycast target lets the overlay catch taps, so controls underneath can't be
			// pressed while loading.
			r.raycastTarget = true;
			loadingEffectObject = UnityEngine.Object.Instantiate (loadingEffect).transform as RectTransform;
			loadingEffectObject.position = new Vector2 (0, 0);	
			loadingEffectObject.SetParent (loadingItem, false);
		}
		loadingItem.gameObject.SetActiveExt (show);
		//画面側でハンドルしたいイベント
		OnActiveChanged?.Invoke (show);
		if (controllingItem != null && controllingItem.Length > 0) {	
			foreach (GameObject item in controllingItem) {
				// These items mirror the overlay inversely: showing loading hides them and hiding
				// it shows them again.
				item.SetActiveExt (!show);
			}
		}
	}
}
}
