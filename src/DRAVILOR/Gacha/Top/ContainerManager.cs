/*
 * Drives the gacha top screen's tabs. Awake wires each tab button to TapTabButton, hides all tabs
 * and containers, and shows the loading indicator. Prepeare then reveals the requested container
 * while data is fetched. Setup needs the controller's Gachas to be set already: it hides loading,
 * initializes every container and opens the first tab. The current Kind is what the scene cache
 * saves and what a draw result records.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using Y3.Scene;
using DRAVILOR.Data;
using Y3.Entities;
using Y3.Utils;
using DRAVILOR.Sound;
using Y3.Tutorial;

namespace DRAVILOR.Gacha.Top
{
    public class ContainerManager : MonoBehaviour
    {
        [SerializeField]
        EnumTabButtonDictionary tabButtons;
        [SerializeField]
        EnumContainerDictionary containers;

        [SerializeField]
        CommonPartsView commonPartsView;

        [SerializeField]
        Y3.Utils.UILoading uiloading;

        GachaTopController _controller;
        /// <summary>
        /// Resolved lazily from the root controller of this object's scene and kept after the first
        /// lookup.
        /// </summary>
        protected GachaTopController controller
        {
            get
            {
                if (_controller == null)
                {
                    _controller = Y3.Scene.SceneTransfer.GetSceneRootController<GachaTopController>(gameObject.scene);
                }
                return _controller;
            }
        }

        TabButton currentButton = null;
        BaseContainer currentContainer = null;
        /// <summary>
        /// Keeps the first tab change silent, because Setup makes that change rather than a tap.
        /// </summary>
        bool isFirstSE = true;

        public Kind Kind
        {
            get;
            private set;
        }

        void Awake()
        {
            foreach (var kv in tabButtons)
            {
                var key = kv.Key;
                var button = kv.Value;
                button.OnClickAsObservable().Subscribe(_ =>
                {
                    TapTabButton(key);
                });
                button.IsCurrent(false);
                containers[key].SetActive(false);
            }

            uiloading.SetLoading(true);
        }

        public void Prepeare(Kind kind)
        {
            containers[kind].SetActive(true);
        }

        public void Setup(Kind firstViewConsumeType)
        {
            uiloading.SetLoading(false);
            foreach (var kv in containers)
            {
                var container = kv.Value;
                container.Initialize();
            }
            TapTabButton(firstViewConsumeType);

            if (TutorialRootController.Tutee)
            {
                controller.SetupTutorial();
            }
        }

        void PlayButtonSE()
        {
            if (!isFirstSE)
            {
                Y3.Sound.Conductor.PlaySE(DRAVILOR.Sound.SEList.system_se_common_button);
            }
            isFirstSE = false;
        }

        void TapTabButton(Kind type)
        {
            // Kind and the click sound update even when the current tab is tapped again, since
            // both come before the early return.
            this.Kind = type;
            PlayButtonSE();
            var tap = tabButtons[type];
            if (currentButton == tap)
            {
                return;
            }
            if (currentButton != null) currentButton.IsCurrent(false);
            tap.IsCurrent(true);
            currentButton = tap;

            if (currentContainer != null) currentContainer.SetActive(false);
            var container = containers[type];
            container.SetActive(true);
            currentContainer = container;

            // Null when no product has this kind; the shared parts view receives either that null
            // or the first match.
            var a = controller.Gachas.Where(g => g.kind == type).FirstOrDefault();
            commonPartsView.SetConsumeType(a);
        }

        public void SetTutorial()
        {
            // Turns off the Billing tab's button component so it ignores clicks during the
            // tutorial.
            tabButtons[DRAVILOR.Gacha.Kind.Billing].enabled = false;
            commonPartsView.SetInteractive(false);
        }

        public GachaPlayButtonView GetSingleButton()
        {
            // Assumes the Friend container holds at least one play button; the tutorial highlights
            // its first one.
            return containers[DRAVILOR.Gacha.Kind.Friend].Buttons[0];
        }

    }

    [Serializable]
    public class EnumTabButtonDictionary : SerializableDictionaryBase<Kind, TabButton> { }

    [Serializable]
    public class EnumContainerDictionary : SerializableDictionaryBase<Kind, BaseContainer> { }

}
