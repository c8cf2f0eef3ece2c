/*
 * On first load, loads the header and footer scenes additively; if a header instance already
 * exists, it reactivates it instead. The event system is switched off before either path.
 * base.OnLoaded runs in every case: after the header scene becomes active when a header scene is
 * returned, immediately when none is, and after header reactivation when one already exists.
 */
using Y3.Scene;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Y3.Utils;

public class GlobalNavSceneRootController : SceneRootController
{
	protected Action onLoadedHeader;

	internal override void OnLoaded(System.Object data = null)
	{
		SetEventSystem(false);
		if (HeaderManager.Instance == null)
		{
			// Zip subscribes to both loads and emits once each has produced a value; the
			// selector's 0 is discarded, and the real work happens in Do.
			Observable.Zip(
				SceneTransfer.LoadSceneAdditiveRx(
					HeaderManager.Instance, 
					"App/Scenes/Common/Header", 
					null, 
					false, 
					true)
					.Do(headerscene =>
						{
							if (headerscene.HasValue)
							{
								SceneManager.SetActiveScene(headerscene.Value);
								base.OnLoaded(data);
								HeaderManager.Instance.SetWorldCamera();
								// Optional hook for subclasses, run after the header camera is
								// set.
								if (onLoadedHeader != null)
								{
									onLoadedHeader();
								}
								if (FooterManager.Instance)
								{
									FooterManager.Instance.SetWorldCamera();
								}
							}
							else
							{
								base.OnLoaded(data);
							}
						})
				, SceneTransfer.LoadSceneAdditiveRx(
					FooterManager.Instance, 
					"App/Scenes/Common/Footer", 
					null, 
					false, 
					true)
				, (arg1, arg2) => 0)
				.Subscribe();
		}
		else
		{
			HeaderManager.Instance.SetActive(true);
			base.OnLoaded(data);
		}
	}
}
