/*
 * A single footer controller tracks the FooterButtons under its container and highlights the one
 * whose scene matches the current scene. Start collects the buttons, sets the initial highlight,
 * applies the tutorial lock and unloads the footer scene. OnLoaded keeps the manager's object
 * alive with DontDestroyOnLoad. SetButtonInteractable records a scene path in currentScene, which
 * OnLoadComplete then prefers over the latest history entry. DoAnimation and SetActive slide the
 * base window in and out of view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using biscuit.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Y3.Scene;
using Y3.Tutorial;
using Y3.Utils;

[System.Serializable]
public class FooterButtonPositionDictionary : SerializableDictionaryBase<ScenePathList.ShortCuts, float> { }


public class FooterManager : SceneRootController
{
    private const string HolderPath = "Layouts/Prefabs/Home/";
    private const string FooterButtonPath = "FooterButton";
    private const string FooterImageStockerPath = "FooterImageStocker";

    public static FooterManager Instance { get; private set; }
    public RectTransform BaseWindow
    {
        get
        {
            return baseWindow;
        }
    }
    
    public List<FooterButton> Buttons
    {
        get { return buttons; }
    }

    [SerializeField]
    private FooterButtonPositionDictionary iconImagePositionY;
    [SerializeField]
    private FooterButtonPositionDictionary txtPositionX;

    [SerializeField]
    private Transform buttonContainer; // ScrollRect内のTransform

    private Tweener                footerTween;
    private ScenePathList.ShortCuts[] shortcuts;
    private string currentScene;

    [SerializeField]
    private RectTransform baseWindow;

    private List<FooterButton>  buttons;
    private FooterButton _sceneButton;
    /// <summary>
    /// Loads the button prefab from Layouts/Prefabs/Home/FooterButton on first access and caches
    /// it.
    /// </summary>
    private FooterButton sceneButton
    {
        get
        {
            if (_sceneButton == null)
            {
                _sceneButton = Resources.Load<FooterButton>(GetImagePath(FooterButtonPath));
            }
            return _sceneButton;
        }
    }

    private FooterImageStocker _imageStocker;
    private FooterImageStocker imageStocker
    {
        get
        {
            if (_imageStocker == null)
            {
                _imageStocker = Resources.Load<FooterImageStocker>(GetImagePath(FooterImageStockerPath));
            }
            return _imageStocker;
        }
    }

    /// <summary>
    /// The dictionary indexer throws if the shortcut has no sprite entry.
    /// </summary>
    private Sprite GetActiveSpriteImage(ScenePathList.ShortCuts id)
    {
        return imageStocker.onSprites[id];
    }

    private Sprite GetNonActiveSpriteImage(ScenePathList.ShortCuts id)
    {
        return imageStocker.offSprites[id];
    }

    #region MonoBehaviour/SceneRootController

    void Awake()
    {
        // A leftover instance is replaced with a warning, so the newest manager always becomes
        // Instance.
        if (Instance != null)
        {
            Instance = null;
            Debug.LogWarning("FooterManagerが適切に破棄されていません");
        }
        Instance = this;
    }

    void Start()
    {
        // Buttons stay null until Start runs; SetCurrent and SetupTurorial need them, while
        // OnLoadComplete and SetButtonInteractable return early instead.
        buttons = buttonContainer.GetComponentsInChildren<FooterButton>().ToList();
        
        // With no scene history, the first button is highlighted by default.
        if (SceneTransfer.History == null)
        {
            buttons.First().SetCurrent(true);
        }
        else
        {
            OnLoadComplete();
        }
        
        SetupTurorial(TutorialRootController.Tutee);

        // Unloads the footer scene once setup is done; the manager's object is marked
        // DontDestroyOnLoad in OnLoaded.
        SceneManager.UnloadScene("App/Scenes/Common/Footer");
    }

    public void SetActive(bool active)
    {
        // Showing slides in and re-highlights the current button; hiding switches the window off
        // at once without the slide.
        if (active)
        {
            DoAnimation(active);
            OnLoadComplete();
        }
        baseWindow.gameObject.SetActive(active);
    }

    public void DoAnimation(bool show)
    {
        if (footerTween != null)
        {
            // Completing the running tween first applies its end state, including a hide's
            // deactivation, before the new slide starts.
            footerTween.Kill(true);
        }
        var trans = (RectTransform) baseWindow.transform;
        if (show)
        {
            baseWindow.SetActiveExt(true);
            footerTween = trans.DOAnchorPosY(0f, 0.5f)
                               .SetEase(Ease.OutCirc);
        }
        else
        {
            // Slides 112 units below its resting position and deactivates the window when done.
            footerTween = trans.DOAnchorPosY(-112f, 0.5f)
                               .SetEase(Ease.OutCirc)
                               .OnComplete(() => { baseWindow.SetActiveExt(false); });
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }
    #endregion

    private void OnLoadComplete()
    {
        if (buttons == null || SceneTransfer.History.Count < 1)
        {
            return;
        }
        // A path recorded by SetButtonInteractable takes precedence over the latest history entry.
        var path = currentScene ?? SceneTransfer.LatestScenePath;
        SetCurrent(path);
    }

    public void SetCurrent(string path)
    {
        // Every button is visited: the one whose sceneName equals the path turns on and all others
        // turn off, so an unmatched path clears the highlight.
        buttons.All(i =>
        {
            var c = (i.sceneName == path);
            i.SetCurrent(c);
            return true;
        });
    }

    public void SetButtonInteractable(string path)
    {
        if (buttons == null)
        {
            return;
        }
        foreach (FooterButton b in buttons)
        {
            // Stops at the first button whose shortcut resolves to the path; an unmatched path
            // changes nothing.
            if (ScenePathList.GetScenePath(b.sortcuts) == path)
            {
                currentScene = path;
                OnLoadComplete();
                break;
            }
        }
    }

    public void Back()
    {
        BackKeyManager.Instance.DoBack();
    }

    private string GetImagePath(string imgPath)
    {
        return string.Format("{0}{1}", HolderPath, imgPath);
    }

    internal override void OnLoaded(object data = null)
    {
        base.OnLoaded(data);
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// 設定値は固定値とする
    /// </summary>
    /// <param name="isEnable"></param>
    public void SetupTurorial(bool isEnable)
    {
        // Disables both the FooterButton and its Button component while the tutorial runs, and
        // re-enables them otherwise.
        buttons.All(i =>
                    {
                        i.enabled = !isEnable;
                        i.GetComponent<Button>().enabled = !isEnable;
                        return true;
                    });
    }
}
