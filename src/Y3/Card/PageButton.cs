/*
 * On click, asks this scene's root controller to switch to the page's window, passing the
 * currently active window along.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Y3.Scene;

namespace Y3.Card
{

    public class PageButton : MonoBehaviour
    {
        public BasePage page;

        // Use this for initialization
        void Start ()
        {
            GetComponent<Button> ().OnClickAsObservable ().Subscribe (_ => {
				Switch();
			});
        }

		private void Switch()
		{
			var root = SceneTransfer.GetSceneRootController(gameObject.scene);
			root.SwitchWindow(page.WindowId, root.GetCurrentActiveWindow());
		}

    }
}
