// Stand-in for UniWebView 2 (a web view laid over the Unity screen): the component keeps the URL and its
// public settings and shows nothing; no page loads, so no page sends a message or asks to close.
// The transition edge is the project's own UniWebViewTransitionEdge (src/), which this library can't
// name, so Show and Hide take it as an Enum.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    public event ReceivedMessageDelegate OnReceivedMessage;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    public string url;
    public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
    public bool backButtonEnable = true, toolBarShow;

    public void Load() { }
    public void LoadHTMLString(string htmlString, string baseUrl) { }
    public void SetBackgroundColor(Color color) { }
    public void SetShowSpinnerWhenLoading(bool show) { }
    public void SetVerticalScrollBarShow(bool show) { }

    public void Show(bool fade = false, Enum direction = null, float duration = 0.4f, Action finishAction = null) => finishAction?.Invoke();
    public void Hide(bool fade = false, Enum direction = null, float duration = 0.4f, Action finishAction = null) => finishAction?.Invoke();
}

public class UniWebViewEdgeInsets
{
    public int top, left, bottom, right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight) { top = aTop; left = aLeft; bottom = aBottom; right = aRight; }
}

// A message a page sends through a "uniwebview://path?key=value" link.
public struct UniWebViewMessage
{
    public string path;
    public Dictionary<string, string> args;
}

public static class UniWebViewHelper
{
    public static int screenHeight => Screen.height;

    public static string streamingAssetURLForPath(string path) => new Uri(Path.Combine(Application.streamingAssetsPath, path)).AbsoluteUri;
}
