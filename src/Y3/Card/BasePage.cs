/*
 * Base page for a window stack. Its helpers find the root controller of the page's own scene and
 * ask it to switch to the "Top" window, pop back, or switch to the configured next page, passing
 * optional data along.
 */
using Y3.View;
using Y3.Scene;
using Y3.Data;
using Y3.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Y3.Card
{
	public class BasePage : BaseView, IEventSystemHandler, IPageViewOnAppear, IPageViewOnDissapear
	{
		[SerializeField]
		protected BasePage nextPage;

		public virtual void OnAppearWindow(object data)
		{
		}

		public virtual void OnDissapearWindow()
		{
		}

		protected void GotoTopPage(object data = null)
		{
			SceneRootController sceneRootController = SceneTransfer.GetSceneRootController(base.gameObject.scene);
			sceneRootController.SwitchWindow("Top", sceneRootController.GetCurrentActiveWindow(), data);
		}

		/// <summary>
		/// Looks up the root controller of the scene this page lives in, cast to the requested
		/// type.
		/// </summary>
		protected T GetSceneRootController<T>() where T : SceneRootController
		{
			return SceneTransfer.GetSceneRootController<T>(base.gameObject.scene);
		}

		protected void GotoBackPage(object data = null)
		{
			SceneRootController sceneRootController = SceneTransfer.GetSceneRootController(base.gameObject.scene);
			sceneRootController.PopWindow(data);
		}

		protected void GotoNextPage(object data = null)
		{
			// With no next page set in the inspector, the call does nothing.
			if (nextPage != null)
			{
				SceneRootController sceneRootController = SceneTransfer.GetSceneRootController(base.gameObject.scene);
				sceneRootController.SwitchWindow(nextPage.WindowId, sceneRootController.GetCurrentActiveWindow(), data);
			}
		}
	}
}
