/*
 * Controls a loaded scene's root. OnLoaded does setup after the scene arrives, and OnUnload plays
 * an exit transition and unloads the scene. On load it may start a tutorial and initializes touch
 * effects. It also switches off cameras and event systems on this scene's root objects and points
 * its canvases at the active scene's camera. Finally it plays the entry transition, signalling its
 * end through AsTweenInComplete. The API error and timeout callbacks hide loading and, when
 * TutorialRootController.Tutee is true, re-enable the header's event system.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System;
using biscuit.Utils;
using biscuit.Network;
using UniRx;
using Y3.Utils;
using Y3.Tutorial;
using Y3.View;
using Y3.UI;

namespace Y3.Scene {
	[DisallowMultipleComponent]
	public class SceneRootController : PageViewController {
		
		const string HideObjectName = "_HideObject_";
		
		[SerializeField]
		private Canvas rootCanvas;
		[SerializeField]
		private Canvas[] additionalCanvas;
	
		protected SceneTransitionRoot.TRANSITION_TYPE transIn;
		[SerializeField]
		private bool autoDisableCamera = true;
		[SerializeField]
		private bool autoDisableEventSystem = true;
		
		public bool autoUnloadScene = true;
		
		/// <summary>
		/// A plain UniRx Subject does not replay, so subscribers only see transitions that finish
		/// after they subscribe.
		/// </summary>
		private ISubject<Unit> onTweenInComplete = new Subject<Unit>();
	
		public IObservable<Unit> AsTweenInComplete(){
			return onTweenInComplete.AsObservable ();	
		}
		public SceneTransitionRoot.TRANSITION_TYPE TransIn {
			get {
				return transIn;	
			}
			set {
				transIn = value;
			}
		}
		/// <summary>
		/// The setter is empty, so the canvas can only come from the serialized field.
		/// </summary>
		public Canvas RootCanvas {
			get { 
				return rootCanvas;	
			}
			private set {
			}
		}
		internal virtual void OnLoaded(object data = null)
		{
			// Only an exact TutorialSendData starts the tutorial, since a subclass instance fails
			// the GetType comparison.
			if(data != null && data.GetType() == typeof(TutorialSendData)){
				StartTutorial((TutorialSendData)data);
			}

			//点击特效
			SingletonMonoBehaviour<TouchEffect>.Instance.Initialize();

			// Only root objects are checked, so a camera or event system nested below a root is
			// left as it is.
			foreach (GameObject rootObject in this.gameObject.scene.GetRootGameObjects()) {
				Camera camera = rootObject.GetComponent<Camera>();
				EventSystem eventSystem = rootObject.GetComponent<EventSystem>();
				
				if(camera != null && autoDisableCamera){
					camera.gameObject.SetActive(false);
				}
					
				if(eventSystem != null && autoDisableEventSystem){
					eventSystem.enabled = false;
					eventSystem.gameObject.SetActive(false);
				}
			}

			//子画面にはCameraがないため、ScenesにあるCameraが有効になるのを待って、WorldCameraを上書きしてください。
			//対応不要なCanvasは非同期ロード後、一番後のタイミングでの有効化を推奨
			//インゲームでの操作だと100％不要
			SetWorldCamera();
			
			if(rootCanvas != null){
				// Without a SceneTransitionRoot under the root canvas, no entry transition plays
				// and onTweenInComplete does not fire for this load.
				SceneTransitionRoot transitionRoot = rootCanvas.GetComponentInChildren<SceneTransitionRoot>();
				if(transitionRoot != null)
					transitionRoot.SceneIn(transIn, () =>
                     {
							        onTweenInComplete.OnNext (Unit.Default);
					 }); 
			}			

			//footerのボタンのinteractable設定
			if (FooterManager.Instance != null) {
				FooterManager.Instance.SetButtonInteractable (this.gameObject.scene.name);
			}
		}
		
		internal virtual void StartTutorial(TutorialSendData data = null)
		{
			
		}
		
		/// <summary>
		/// Respects autoDisableEventSystem: when that flag is false, this call changes nothing.
		/// </summary>
		public void SetEventSystem(bool enable)
		{
			foreach (GameObject rootObject in this.gameObject.scene.GetRootGameObjects()) {
				
				EventSystem eventSystem = rootObject.GetComponent<EventSystem>();
					
				if(eventSystem != null && autoDisableEventSystem){
					eventSystem.enabled = enable;
					eventSystem.gameObject.SetActive(enable);
				}
			}
		}

		public void SetWorldCamera()
		{
			Camera mainCamera = null;
			
			UnityEngine.SceneManagement.Scene activeScene = SceneManager.GetActiveScene();
			
			// The first root object of the active scene that has a Camera is chosen. An active
			// header camera then overrides it, and with neither, the canvases keep their current
			// worldCamera.
			foreach (var rootObject in activeScene.GetRootGameObjects ()) {
				Camera rootCamera = rootObject.GetComponent<Camera> ();
				
				if (rootCamera != null) {
					mainCamera = rootCamera;
					break;
				}
			}
			
			// Uses activeSelf, so the header camera's own flag decides, regardless of its parents.
			if(HeaderManager.Instance != null && HeaderManager.Instance.MainCamera.gameObject.activeSelf){
				mainCamera = HeaderManager.Instance.MainCamera;
			}
            
			if(rootCanvas != null && mainCamera != null){
				rootCanvas.worldCamera = mainCamera;
			}
			
			if(additionalCanvas != null && mainCamera != null){
				// Each entry must be non-null, or the loop throws NullReferenceException.
				foreach(Canvas canvas in additionalCanvas){
					canvas.worldCamera = mainCamera;
				}
			}
        }
		
		internal virtual void OnUnload(SceneTransitionRoot.TRANSITION_TYPE transType = SceneTransitionRoot.TRANSITION_TYPE.NONE)
		{
			SceneTransitionRoot sceneTransition = null;
			if(rootCanvas != null){
				sceneTransition = rootCanvas.GetComponentInChildren<SceneTransitionRoot>();
			}
			
			if(sceneTransition != null){
				//Canvasが持っているTweenAnimatorで処理してもらえる。
				bool haveSelfUnload = sceneTransition.SceneOut (transType, () => {
					
					SceneManager.UnloadScene(this.gameObject.scene.buildIndex);
				});

				// When SceneOut returns false, the scene is unloaded here at once. When it returns
				// true, the unload is left to the callback passed in.
				if (!haveSelfUnload) {
					SceneManager.UnloadScene (this.gameObject.scene.buildIndex);
				}
				
			}else{
						//Fadeがない場合
				try {
                    SceneManager.UnloadScene(this.gameObject.scene.buildIndex);
                } catch {
                }
			}
		}
		
		public virtual void ShowLoading()
		{
			SingletonMonoBehaviour<LoadingManager>.Instance.Show();
		}
		
		public virtual void HideLoding()
		{
		
			// Hides only when the loading overlay is showing.
			if(SingletonMonoBehaviour<LoadingManager>.Instance.isDisplaying)
				SingletonMonoBehaviour<LoadingManager>.Instance.Hide();
		}
		
		void InitializeTutorialEventSystem()
		{
			// Only tutorial users get the header's event system turned back on after an API
			// failure.
			if(TutorialRootController.Tutee != true)
				return;
			HeaderManager.Instance.EnableEventSystem(true);
		}
		
		public virtual void ApiTimeoutCallback(Action retry = null){
			
			APICallBack.Timeout(retry);
			HideLoding();
			InitializeTutorialEventSystem();
		}
		
		public virtual void ApiErrorCallback(APIClient.ErrorInfo error){
			APICallBack.Error(error);
			HideLoding();
			InitializeTutorialEventSystem();
		}
		
		
		protected void UnloadResource()
		{
			// Order: shared resources and navigator textures first, then asset bundles, then
			// Resources.UnloadUnusedAssets to free assets nothing references any more.
			ResourceUtil.UnloadAll();
			
			//ナビゲータ系リソース
			NavigatorTextureContainer.UnLoadNavigatorTexture();
			
			SingletonMonoBehaviour<GameResourceManager>.Instance.UnloadAllAssetBundles();
			
			//	余っているアセットを掃除
			Resources.UnloadUnusedAssets();
		}
	}
}
