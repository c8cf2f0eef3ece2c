/*
 * Button that plays a click sound and moves to a target page through the scene's root controller,
 * optionally opening URLs first. DoAction needs a target page that carries the page interface. It
 * opens the fixed URL and the URL looked up from the label, each either in the system browser or
 * by handing it to the target's WebPage. It switches windows only when the browser option is off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Y3.LocalData;
using Y3.Scene;
using Y3.Sound;
using DRAVILOR.Sound;

namespace Y3.View
{
    public class PageViewButton : Button
    {
        [SerializeField]
        private MonoBehaviour selfPage;

        [SerializeField]
        private MonoBehaviour targetPage;

        [SerializeField]
        private string targetURL;

        [SerializeField]
        private bool openBrowser;
        
        [SerializeField]
        private bool addUserIdToUrl;

        [SerializeField]
        private string targetUrlLabel = string.Empty;

        protected override void Start()
        {
            base.Start();
            onClick.AddListener(DoAction);
        }

        public List<BaseView> GetListOfBaseView()
        {
            return null;
        }

        public void DoAction()
        {
            Conductor.PlaySE(SEList.system_se_common_button);
            if (targetPage == null) return;
            var root = SceneTransfer.GetSceneRootController(gameObject.scene);
            // The source page is optional; without it, SwitchWindow receives null as the previous
            // page.
            var selfPageView = null == selfPage ? null : selfPage.GetComponent<IPageViewInteface>();
            var targetPageView = targetPage.GetComponent<IPageViewInteface>();

            if (targetPageView == null)
            {
                Debug.LogWarning("To Page [" + targetPage + ":] dont have PageView component");
                return;
            }

            if (!string.IsNullOrEmpty(targetURL))
            {
                OpenUrl(targetURL);
            }
            // When both a URL and a label are set, both are opened in turn, so with the in-app
            // page the label's URL replaces the first.
            if (!string.IsNullOrEmpty(targetUrlLabel))
            {
                var url = ArticleEntity.GetPlainURL(targetUrlLabel);
                OpenUrl(url);
            }
            if (!openBrowser)
            {
                root.SwitchWindow(targetPageView.WindowId, (selfPageView != null) ? selfPageView.PageView : null);
            }
        }

        private void OpenUrl(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                var userGameData = biscuit.Utils.Singleton<UserGameData>.Instance;
                if (addUserIdToUrl && userGameData.IsLoaded())
                {
                    // The user code is added as a uid query parameter, and only once user data has
                    // loaded.
                    url = string.Format("{0}?uid={1}", url, userGameData.UserCode);
                }
                if (openBrowser)
                {
                    Application.OpenURL(url);
                }
                else
                {
                    targetPage.GetComponent<WebPage>().Url = url;
                }
            }
        }
    }
}
