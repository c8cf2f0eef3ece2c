/*
 * Slides the panel in from x = 100 over 0.5 seconds when the scene loads. On unload it slides the
 * panel out to x = 1000 first, and runs the base unload only when that tween completes.
 */
using UnityEngine;
using Y3.Utils; 
using biscuit.Utils;
using Y3.Scene;
using DG.Tweening;
using Y3.View;

namespace Y3.Scene {
	[DisallowMultipleComponent]
	public class CutinSceneRootController : GlobalNavSceneRootController {
	
		public RectTransform panel;
	
		private SceneTransitionRoot.TRANSITION_TYPE trans;
		
		internal override void OnLoaded (object data = null)
		{
			base.OnLoaded (data);
			
			panel.DOLocalMoveX(100f, 0.5f).From();
		}
		
		internal override void OnUnload (SceneTransitionRoot.TRANSITION_TYPE transType = SceneTransitionRoot.TRANSITION_TYPE.NONE)
		{
			// Kept so the deferred base unload receives the same transition type it was asked for.
			trans = transType;
			
			panel.DOLocalMoveX(1000f, 0.5f).OnComplete(unload);
		}
		
		private void unload(){
				
			base.OnUnload (trans);
		}
	}
}
