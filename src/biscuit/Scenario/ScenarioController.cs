/*
 * Sets up and drives scenario playback together with the on-screen scenario menu.
 * InitializeScenario removes the debug log view and button, then starts the Initialize coroutine.
 * That coroutine waits until Start has seen an active base canvas, then rebuilds the
 * ScenarioInterpreter component and gives it the loader, asset manager, audio manager, default
 * pane and script text. It ends by invoking onInitialized. RunScenario and the handlers that
 * follow use the interpreter, so they depend on that setup having finished. CleanupScenario clears
 * the loader cache, cleans up the interpreter and destroys this GameObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using biscuit.Scenario.Common;
using biscuit.Scenario.UI;
using biscuit.Utils;

namespace biscuit.Scenario
{
    public class ScenarioController : MonoBehaviour
    {
        [SerializeField]
        private GameObject uiView;

        [SerializeField]
        private GameObject openMenuButton;
        [SerializeField]
        private GameObject menuButtons;
        
        [SerializeField]
        private ScenarioPane paneOriginal;

        [SerializeField]
        private ScenarioPane defaultPane;

        [SerializeField]
        private MessageLogView messageLogView;
        
        [SerializeField]
        private GameObject autoModeFinishButton;

        [SerializeField]
        private GameObject doramaModeFinishButton;

        /// <summary>
        /// Null until Initialize calls RemakeInterpreter, and replaced on every initialization, so
        /// any method reading it must run after setup.
        /// </summary>
        ScenarioInterpreter ip;

        [SerializeField]
        private Canvas baseCanvas;

        [SerializeField]
        private DebugLogView debugLogView;

        [SerializeField]
        private GameObject debugLogButton;

        /// <summary>
        /// Only Start sets this, and only when baseCanvas exists and is active and enabled;
        /// otherwise Initialize keeps polling it and never completes.
        /// </summary>
        private bool isShowed;

        public void InitializeScenario(Action<bool> onInitialized, IDataLoader loader, IAudioManager audio)
        {
            // Removing these before the coroutine starts makes the later debugLogView null checks
            // in Initialize, CleanupScenario and AddDebugLog skip their work.
            if (debugLogView != null)
            {
                DestroyImmediate(debugLogView);
                debugLogView = null;
            }

            if (debugLogButton != null)
            {
                DestroyImmediate(debugLogButton);
                debugLogButton = null;
            }

            StartCoroutine(Initialize(onInitialized, loader, audio));
        }

        public IEnumerator Initialize(Action<bool> onInitialized, IDataLoader loader, IAudioManager audio)
        {
            // Polls once per frame so that the canvas scale recorded in Start is in ScenarioConfig
            // before the interpreter is built.
            while (!this.isShowed)
            {
                yield return null;
            }

            // Rebuilding before Init gives each initialization a fresh interpreter, without state
            // left over from an earlier scenario.
            RemakeInterpreter();

            ip.Init();

            ip.SetAssetManager(ScenarioLoader.AssetManager);

            if (loader != null)
            {
                DataLoader.SetLoader(loader);
            } else
            {
                DataLoader.SetLoader(new DefaultDataLoader());
            }
            
            DataLoader.SetAssetManager(ScenarioLoader.AssetManager);

            // onFinish 通知を ScenarioLoaderに伝播
            ip.onFinish += (obj) =>
            {
                if (ScenarioLoader.OnScriptFinish != null)
                {
                    ScenarioLoader.OnScriptFinish.Invoke(obj);
                }
            };

            // Assigned before the default pane is created below.
            ScenarioPane.PaneOriginal = paneOriginal;

            // AudioManagerを外部からいれるなら
            if (audio != null)
            {
                ip.ChangeAudioManager(audio);
            }

            // DefaultPane を作る
            if (defaultPane == null)
            {
                // Reads ip._audio after the optional ChangeAudioManager call above, so a pane
                // created here gets the injected audio manager when one was passed.
                defaultPane = ScenarioPane.CreatePane("__DEFAULT_PANE__", ip._audio);
            }
            ip.SetDefaultPane(defaultPane);

            ip.SetCurrentPane(defaultPane);

            // Script text is loaded only after the default and current panes are set.
            ip.LoadText(ScenarioLoader.ScenarioFileData);

            ip.SetUIController(this);

            if (debugLogView)
            {
                debugLogView.ClearText();
                debugLogView.AddLogReceiver();
            }

            // The success callback is always invoked with true, and only at the end of this
            // coroutine.
            defaultPane.SetActiveCamera(false);
            onInitialized(true);
            yield break;
        }

        public void RunScenario()
        {
            ip.currentPane.SetActive(true);
            ip.Run();
        }

        public void CleanupScenario()
        {
            DataLoader.ClearCache();

            ip.Cleanup();
            // Destroy takes effect at the end of the frame, so debugLogView can still be reached
            // by the lines that follow.
            Destroy(gameObject);

            if (debugLogView != null)
            {
                debugLogView.RemoveLogReceiver();
            }
        }

        private void Start()
        {
            // Records the canvas's x scale as the shared CanvasScale and releases the wait in
            // Initialize.
            if (!isShowed && baseCanvas != null && baseCanvas.isActiveAndEnabled)
            {
                SingletonMonoBehaviour<ScenarioConfig>.Instance.CanvasScale = baseCanvas.transform.localScale.x;
                this.isShowed = true;
            }
        }

        private ScenarioInterpreter RemakeInterpreter()
        {
            // An existing interpreter is removed with DestroyImmediate so that AddComponent leaves
            // exactly one on the object.
            ip = GetComponent<ScenarioInterpreter>();
            if (ip != null)
            {
                DestroyImmediate(ip);
            }
            return ip = gameObject.AddComponent<ScenarioInterpreter>();
        }

        public void ChangeAudioManager(IAudioManager dest)
        {
            ip.ChangeAudioManager(dest);
        }

        public void OnOpenMenu()
        {
            menuButtons.SetActive(true);
            openMenuButton.SetActive(false);
        }

        public void OnHideMenu()
        {
            menuButtons.SetActive(false);
            openMenuButton.SetActive(true);
        }

        public void SetActiveUIMenu(bool flg)
        {
            uiView.SetActive(flg);
        }

        public void OnSkip()
        {
            ip.Finish("skip");
        }

        public void OnAutoModeStart()
        {
            // Starting auto mode also collapses the menu back to its open button.
            ip.currentPane.SetAutoMode(true);
            autoModeFinishButton.SetActive(true);
            this.OnHideMenu();
        }

        public void OnAutoModeFinish()
        {
            ip.currentPane.SetAutoMode(false);
            autoModeFinishButton.SetActive(false);
        }


        public void OnToggleMessageWindow()
        {
            ip.currentPane.OnToggleMessageWindow();
        }


        public void OnShowLogWindow()
        {
            // Processing stays paused while the log view is open and resumes only from its close
            // callback.
            ip.PauseProcess();
            this.messageLogView.ClearLog();
            // The view is cleared and refilled from the current pane's log on each opening, so
            // entries are not duplicated.
            foreach (var log in ip.currentPane.MessageLog)
            {
                this.messageLogView.AddMessageLog(log);
            }
            this.messageLogView.Show(true, () =>
            {
                this.ip.ResumeProcess();
            });
        }

        public void OnNextAction()
        {
            ip.currentPane.OnNextAction();
        }

        public void OnShowDebugLogWindow()
        {
            if (debugLogView != null)
            {
                debugLogView.OnShow();
            }
        }

        public void AddDebugLog(string text)
        {
            if (debugLogView != null)
            {
                debugLogView.AddLineText(text, "white");
            }
        }

        public void OnDoramaModeStart()
        {
            // Hides the message window and every menu control, turns auto mode on, and leaves only
            // the dorama finish button as a way out.
            ip.currentPane.SetActiveMessageWindow(false);
            ip.currentPane.SetAutoMode(true);
            doramaModeFinishButton.SetActive(true);
            autoModeFinishButton.SetActive(false);
            menuButtons.SetActive(false);
            openMenuButton.SetActive(false);

        }

        public void OnDoramaModeFinish()
        {
            // Turns auto mode off, shows the message window again, and returns the menu to its
            // collapsed state through OnHideMenu.
            ip.currentPane.SetAutoMode(false);
            ip.currentPane.SetActiveMessageWindow(true);
            doramaModeFinishButton.SetActive(false);
            this.OnHideMenu();
        }

        public bool IsDoramaMode()
        {
            // The mode is read from the finish button's active flag rather than from a separate
            // field.
            return doramaModeFinishButton.activeSelf;
        }
    }
}
