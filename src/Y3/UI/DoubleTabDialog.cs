/*
 * A modal dialog with two toggle tabs that switch what the dialog shows. SetUpWebview creates a
 * web view and defers wiring to Start. At Start each toggle with a URL loads that URL into the web
 * view when it turns on, and the left URL is shown first. The SetUp overloads that take content
 * instead place one or two transforms under the scroll view; with two, the tab selection chooses
 * which one is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Sound;
using Y3.UI;
using Y3.Utils;
using UniRx;
using System.Linq;
using Y3.View;
using System;
using DRAVILOR.UI;
using DRAVILOR.Sound;

namespace Y3.UI
{
    public class DoubleTabDialog : RecycleScrollContainer, ModalBase
    {
        [SerializeField]
        public ExText title;
        [SerializeField]
        public ExText cautionLabel;
        [SerializeField]
        public ExText emptyCautionLabel;
        [SerializeField]
        public Toggle leftButton;
        [SerializeField]
        public Toggle rightButton;
        [SerializeField]
        public ToggleTab toggleTab;
        [SerializeField]
        public Button okButton;
        [SerializeField]
        public Button cancelButton;
        [SerializeField]
        public Image board;
        [SerializeField]
        public UILoading loading;

        private string leftUrl = string.Empty;
        private string rightUrl = string.Empty;

        private Y3.View.WebView webView;
        private Action onStart;

        private void Awake()
        {
        }
        /// <summary>
        /// Runs the deferred action once, so SetUpWebview has to be called before this object's
        /// Start, for example right after Instantiate.
        /// </summary>
        private void Start()
        {
            if (onStart != null)
            {
                onStart();
            }
        }
        public void SetUp(string leftTitle, string rightTitle)
        {
            // All stops at the first false, so the lambda returns true to visit every Text under
            // the toggle.
            leftButton.GetComponentsInChildren<Text>().All(t =>
            {
                t.text = leftTitle;
                return true;
            });
            rightButton.GetComponentsInChildren<Text>().All(t =>
            {
                t.text = rightTitle;
                return true;
            });
        }

        public void SetUpWebview(string leftTitle, string rightTitle,string lurl, string rurl,Rect rect)
        {
            SetUp(leftTitle,rightTitle);
            this.leftUrl = lurl;
            this.rightUrl = rurl;
            Y3.View.WebView wv = Resources.Load<Y3.View.WebView>("Layouts/Prefabs/Common/WebView");
            webView = Instantiate(wv, this.transform, false);
            webView.SetRect(rect);
            onStart = OnWebViewStart;
        }
        private bool isFirstSE = true;
        /// <summary>
        /// UniRx's OnValueChangedAsObservable emits the current state on subscribe, so a toggle
        /// that is already on loads at once; the first call here stays silent, and later calls play
        /// the sound.
        /// </summary>
        private void PlayButtonSE()
        {
            if (!isFirstSE)
            {
                Conductor.PlaySE(SEList.system_se_common_button);
            }
            isFirstSE = false;
        }
        private void OnWebViewStart()
        {
            bool isLUrl = !string.IsNullOrEmpty(this.leftUrl);
            if (isLUrl)
            {
                // Where(arg => arg) reacts only when a toggle turns on, not when it turns off.
                // AddTo ties the subscription to this GameObject's lifetime.
                this.leftButton.OnValueChangedAsObservable().Where(arg => arg).Subscribe(x =>
                {
                    webView.Load(leftUrl, true);
                    PlayButtonSE();
                }).AddTo(this.gameObject);
            }
            if (!string.IsNullOrEmpty(this.rightUrl))
            {
                this.rightButton.OnValueChangedAsObservable().Where(arg => arg).Subscribe(x =>
                {
                    webView.Load(rightUrl, true);
                    PlayButtonSE();
                }).AddTo(this.gameObject);
            }
            if (isLUrl)
            {
                webView.LoadAndShow(leftUrl, true);
            }
            // Cleared so a later Start call cannot subscribe the toggles a second time.
            onStart = null;
        }

        public void SetUp(string leftTitle, string rightTitle,Transform content)
        {
            SetUp(leftTitle, rightTitle);
            var scroll = recScroll.GetComponentInChildren<ScrollRect>();
            content.SetParent(scroll.content, false);
        }
        /// <summary>
        /// Right content starts hidden; each tab change shows the content whose toggle equals the
        /// emitted value and hides the other.
        /// </summary>
        public void SetUp(string leftTitle, string rightTitle, Transform leftContent ,Transform rightContent)
        {
            SetUp(leftTitle, rightTitle);
            var scroll = recScroll.GetComponentInChildren<ScrollRect>();
            leftContent.SetParent(scroll.content, false);
            rightContent.SetParent(scroll.content, false);
            rightContent.gameObject.SetActive(false);

            toggleTab.OnPageChangedAsObservable().Subscribe(x =>
            {
                leftContent.gameObject.SetActive(x == leftButton);
                rightContent.gameObject.SetActive(x == rightButton);
            }).AddTo(this);
        }

        public RecycleScrollView GetRecycleScrollView()
        {
            return recScroll;
        }
    }

}
