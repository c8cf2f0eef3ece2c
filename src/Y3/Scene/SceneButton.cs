/*
 * Turns a UI Button into a navigation button, and ignores clicks while SceneTransfer reports a
 * transfer in progress. Otherwise it plays a sound and loads sceneName additively, passing data
 * (null when empty). When the shortcut is Back or sceneName is empty, it plays a cancel sound and
 * goes back.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Y3.Scene {
	[RequireComponent(typeof(Button))]
	public class SceneButton : MonoBehaviour {
		
		public ScenePathList.ShortCuts sortcuts;
		public string sceneName;
		public string data;
	
		void OnValidate ()
		{
			// In the editor, picking a shortcut overwrites sceneName with its path. Back writes an
			// empty string, and None leaves a typed name alone.
			if(sortcuts != ScenePathList.ShortCuts.None){
				sceneName = ScenePathList.GetScenePath(sortcuts);
			}
		}
		
		void Start ()
		{
			this.gameObject.GetComponent<Button> ()
				.OnClickAsObservable ()
				.Where (_ => SceneTransfer.SceneIsTransferring != true)
				.Subscribe (_ => {
						if(sortcuts != ScenePathList.ShortCuts.Back && !string.IsNullOrEmpty(sceneName)){
							Y3.Sound.Conductor.PlaySE(DRAVILOR.Sound.SEList.system_se_footer_button);		
							SceneTransfer.LoadSceneAdditive(sceneName, null, string.IsNullOrEmpty(data)? null : data); 
						}else{
							Y3.Sound.Conductor.PlaySE(DRAVILOR.Sound.SEList.system_se_cancel_button);
							SceneTransfer.Back();
						}
				});
		}
	}
}
