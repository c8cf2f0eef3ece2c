/*
 * Hosts a web view in a modal: SetUpWebview creates the WebView prefab as a child and sizes it,
 * and the page load waits for Start.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Y3.Utils;
using Y3.View;

public class EventDetailsDialog : MonoBehaviour, ModalBase
{
    [SerializeField]
    public Text title;
    private System.Action onStart;
    private void Start()
    {
        if (onStart != null)
        { 
            onStart.Invoke();
        }
    }
    public void SetUpWebview(string url,Rect rect)
    {
            var webviewGo =  Resources.Load<WebView>("Layouts/Prefabs/Common/WebView");
            var webview = (WebView)Instantiate(webviewGo, transform, false);
            
            webview.SetRect(rect);
            // The load runs once and then clears itself; it fires only if this is set before Start
            // runs.
            onStart = () => {
                webview.LoadAndShow(url);
                onStart = null;
            }; 
    }
}
