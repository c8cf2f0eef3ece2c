/*
 * Shows a UniWebView either at a StreamingAssets file path or with inline HTML. It reuses a
 * GameObject named WebView if one exists, but adds a new UniWebView component with its toolbar
 * shown on every call.
 */
using UnityEngine;

public class LocalHTMLSceneManager : MonoBehaviour {
	public string fileName;
	public string htmlText;

	public void LoadFromFile () {
		UniWebView webView = CreateWebView();
		webView.url = UniWebViewHelper.streamingAssetURLForPath(fileName);
		webView.Load();
		webView.Show();
	}

	public void LoadFromText() {
		UniWebView webView = CreateWebView();
		webView.LoadHTMLString(htmlText, null);
		webView.Show();
	}

	private UniWebView CreateWebView() {
		var obj = GameObject.Find("WebView");

		if (obj == null)
			obj = new GameObject("WebView");

		var webview = obj.AddComponent<UniWebView>();


		webview.toolBarShow = true;

		return webview;
	}
}
