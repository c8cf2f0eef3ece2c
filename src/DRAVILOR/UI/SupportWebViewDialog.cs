/*
 * Modal that shows a page in a WebView, loaded from Resources and placed in the given rect under
 * this dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.UI;
using DRAVILOR.View;
using Y3.View;

namespace DRAVILOR.UI
{
	public class SupportWebViewDialog : MonoBehaviour, ModalBase
	{

		[SerializeField]
		public ExText title;

		[SerializeField]
		public Button okButton;

		[SerializeField]
		public Button closeButton;

		private System.Action onStart;
		void Start()
		{
			if (onStart != null) {
				onStart ();
			}
		}

		/// <summary>
		/// Must be called before this component's Start, because the page load waits in onStart.
		/// Unity calls Start once, and it runs onStart, which clears itself, so the URL loads a
		/// single time.
		/// </summary>
		public void SetUpWebview(string title, string url, Rect rect)
		{
			this.title.text = title;

			WebView prefab = Resources.Load<WebView> ("Layouts/Prefabs/Common/WebView");

			WebView webview = Instantiate (prefab, transform, false) as WebView;

			webview.SetRect (rect);
			onStart = () => {
				webview.LoadAndShow(url, true);
				onStart = null;
			};
		}
	}

}
