/*
 * Wraps a UniWebView component so a page can be shown inside margins given in canvas units.
 * SetRect or SetMergein turns a rectangle or margins into screen-pixel insets stored in edge,
 * which LoadAndShow applies; Load only loads the page. Both load methods add the UniWebView on
 * first use and forward "open" messages from the page to the external browser.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Y3;
using Y3.Utils;

namespace Y3.View
{
    public class WebView : MonoBehaviour
    {
        public const string PrefabPath = "Layouts/Prefabs/Common/WebView";

        UniWebView uniWebView;
        UniWebViewEdgeInsets edge = new UniWebViewEdgeInsets(10, 10, 10, 10);

        void OnApplicationPause(bool pauseStatus)
        {
            Debug.Log("OnApplicationPause " + pauseStatus);
            // Pausing the app hides the web view with a 0.4 duration argument; nothing here shows
            // it again on resume.
            if(uniWebView != null)
            {
                uniWebView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
            }
        }

        void Awake()
        {
            //  本来(内部)は非表示にする
            base.GetComponent<Image>().enabled = false;
        }

        // windowで設定した座標とUniWebViewの座標系は微妙に違うようなので、少し調整する
        public void SetRect(Rect rect)
        {
            var canvasRect = base.transform.root.GetComponent<RectTransform>();

            // A 1920x1080 canvas with a 1000x600 rect at (100, 50) gives h=240 and w=460, so top
            // 190, left 360, bottom 290 and right 560.
            var h = (canvasRect.sizeDelta.y - rect.height) / 2.0f;
            var w = (canvasRect.sizeDelta.x - rect.width) / 2.0f;

            this.SetMergein(h - rect.y, w - rect.x, h + rect.y, w + rect.x);
        }

        //   上下左右に空けるマージンを指定する
        public void SetMergein(float top, float left, float bottom, float right)
        {
            var canvasRect = base.transform.root.GetComponent<RectTransform>();
            float cavasHeight = 1080;
            if(canvasRect != null)
            {
                cavasHeight = canvasRect.sizeDelta.y;
            }
            // Canvas units are scaled to screen pixels by height alone and truncated, so a
            // 2160-pixel screen on a 1080 canvas doubles top 190 to 380. Without a RectTransform
            // on the root, a height of 1080 is assumed.
            float modValue = UniWebViewHelper.screenHeight / cavasHeight;
            edge = new UniWebViewEdgeInsets((int)(top * modValue), (int)(left * modValue), (int)(bottom * modValue), (int)(right * modValue));
        }

        public void Load(string url, bool transparent = false)
        {
            var isFirstLoad = (this.uniWebView == null);
            this.uniWebView = base.transform.GetOrAddComponent<UniWebView>();
            this.uniWebView.url = url;
            this.uniWebView.backButtonEnable = false;
            if(transparent)
            {
                this.uniWebView.SetBackgroundColor(new Color(255f / 255f, 255f / 255f, 255f / 255f, 0f));
            }
            
            // Only a call made while the field is null attaches the message handler, so one
            // message does not open the URL repeatedly.
            if(isFirstLoad)
            this.uniWebView.OnReceivedMessage += (UniWebView webView, UniWebViewMessage message) => {
                if(string.Equals(message.path, "open"))
                {
                    Debug.Log(message.args["url"]);
                    Application.OpenURL(message.args["url"]);
                }
            };

            this.uniWebView.SetShowSpinnerWhenLoading(true);
            this.uniWebView.SetVerticalScrollBarShow(true);
            this.uniWebView.Load();
        }

        public void LoadAndShow(string url, bool transparent = false)
        {
            var isFirstLoad = (this.uniWebView == null);
            this.uniWebView = base.transform.GetOrAddComponent<UniWebView>();
            // edge must be set through SetRect or SetMergein before this call; otherwise the
            // default 10-unit insets apply.
            this.uniWebView.insets = edge;
            this.uniWebView.backButtonEnable = false;
            if(transparent)
            {
                this.uniWebView.SetBackgroundColor(new Color(255f / 255f, 255f / 255f, 255f / 255f, 0f));
            }
            if(isFirstLoad)
            this.uniWebView.OnReceivedMessage += (UniWebView webView, UniWebViewMessage message) => {
                if(string.Equals(message.path, "open"))
                {
                    Debug.Log(message.args["url"]);
                    Application.OpenURL(message.args["url"]);
                }
            };

            this.uniWebView.SetShowSpinnerWhenLoading(true);
            this.uniWebView.SetVerticalScrollBarShow(true);
            this.uniWebView.url = url;
            this.uniWebView.Load();
            this.uniWebView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
            // Returning true lets the view close, and clearing the field makes the next load treat
            // the view as new again.
            this.uniWebView.OnWebViewShouldClose += (UniWebView x) => {
                this.uniWebView = null;
                return true;
            };
        }
    }
}
