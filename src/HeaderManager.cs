/*
 * Keeps one header object alive across scene loads and switches it between a short layout for the
 * home and start scenes and a full layout for every other scene. Awake registers the singleton,
 * hooks a scene-load handler that re-checks the layout, and snaps to the short layout. SetActive
 * shows or hides the header together with its camera, event object, base window and footer.
 * LoadData gets header data from the server, or from tutorial data during the tutorial, and
 * GetProcess passes it to the inside header UI and UserManager.
 */
#region using reference

using System;
using Y3.Scene;
using biscuit.Utils;
using Y3.View;
using Y3.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Y3;
using Y3.Itemlist;
using Y3.Sound;
using Y3.Entities;
using Y3.Tutorial;
using UniRx;
using UniRx.Triggers;

#endregion using reference

public class HeaderManager : SceneRootController
{
	#region property & field

	/// <summary>
	/// Assigned in Awake and cleared in OnDestroy; other code reaches the header through it.
	/// </summary>
	public static HeaderManager Instance { get; private set; }

	[SerializeField]
	RectTransform baseWindow;
	public RectTransform BaseWindow { get { return baseWindow; } }

	[SerializeField]
	private InsidePageHeaderUI insideHeaderUI;

	[SerializeField]
	private Button refleshButton;
	/// <summary>
	/// Holds the last HeaderEntity handed to SetEntitiy, so subscribers are notified on each load.
	/// </summary>
	public ReactiveProperty<HeaderEntity> Entity = new ReactiveProperty<HeaderEntity>();

	[SerializeField]
	RectTransform titleContainer;
	[SerializeField]
	RectTransform paramContainer;

	Sequence seq;
	/// <summary>
	/// True while the short layout is in place; both layout methods update it, so the checks in
	/// Awake and SetActive only animate on a real change.
	/// </summary>
	bool isShortHeader;

	[SerializeField]
	private Camera cam;

	public Camera MainCamera { get { return cam; } }

	[SerializeField]
	private GameObject eventObject = null;

	#endregion property & field

	#region private function

	private void SetEntitiy(HeaderEntity ent)
	{
		Entity.Value = ent;

		// ここで各データを表示する上でのUIの更新をかける
		insideHeaderUI.SetupUI(ent);
	}

	/// <summary>
	/// If an instance is still registered, it logs a warning and this one takes over. The load
	/// handler peeks at the newest history entry: for "App/Scenes/HomeScene", flg is true, and a
	/// full layout animates to short.
	/// </summary>
	private void Awake()
	{
		if (Instance != null)
		{
			Instance = null;
			Debug.LogWarning("HeaderManagerが適切に破棄されていません");
		}
		Instance = this;
		SceneTransfer.OnLoadComplete += () =>
		{
			if (SceneTransfer.History != null && SceneTransfer.History.Count > 0)
			{
				string path = SceneTransfer.History.Peek().scenePath;
				if (!string.IsNullOrEmpty(path))
				{
					bool flg = ("App/Scenes/HomeScene" == path || "App/Scenes/StartScene" == path);
					if (flg != isShortHeader)
					{
						ChangeHeaderUI(flg);
					}
				}
			}
		};

        ChangeHeaderUIImmidiatory(true);

		DontDestroyOnLoad(this.gameObject);

		// A long press on the refresh button reloads header data; the subscription is disposed
		// with this GameObject.
		refleshButton.transform.OnLongPointerDownAsObservable().Subscribe(x=>
				{
                    if (x)
                    {
                        Reflesh();
                    }
                }).AddTo(this.gameObject);
	}

	/// <summary>
	/// When the camera's state already matches, showing again only replays the slide-in for the
	/// header and footer. Otherwise, showing picks the layout from LatestScenePath (home or start
	/// means short, any other path means full, and an empty path or no history means short), then
	/// loads data and slides in. Hiding only deactivates the objects, with no slide-out.
	/// </summary>
	public void SetActive(bool active)
	{
        if(MainCamera.gameObject.activeSelf == active)
        {
            if( active)
            {
                DoAnimation(true);
                FooterManager.Instance.DoAnimation(true);
            }
            return;
        }

		if (active)
		{
			if (SceneTransfer.History != null && SceneTransfer.History.Count > 0)
			{
			    string path = SceneTransfer.LatestScenePath;
			    if (!string.IsNullOrEmpty(path))
			    {
			        bool flg = ("App/Scenes/HomeScene" == path || "App/Scenes/StartScene" == path);
			        if (flg != isShortHeader)
			        {
			            ChangeHeaderUI(flg);
			        }
			    }
                else
                {
                    if (!isShortHeader)
                    {
                        ChangeHeaderUI(true);
                    }
                }
			}
            else
            {
                if (!isShortHeader)
                {
                    ChangeHeaderUI(true);
                }
            }

			LoadData();
			DoAnimation (true);
		}
		MainCamera.gameObject.SetActive (active);
		eventObject.SetActive(active);
		baseWindow.gameObject.SetActive(active);
		FooterManager.Instance.SetActive(active);
	}

    /// <summary>
    /// When flg is true, the window and footer hide, the touch effect stops and the screen never
    /// sleeps; false undoes each of these.
    /// </summary>
    public void ChangeToBattle(bool flg)
    {
        baseWindow.gameObject.SetActive(!flg);
        FooterManager.Instance.SetActive(!flg);

        if (flg)
        {
            // ゲーム中はタッチエフェクトを出さない
            if (TouchEffect.Instance != null) TouchEffect.Instance.isActive = false;
            // ゲーム中はスリープさせない.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
        else
        {
            // ゲーム外はタッチエフェクトをだす
            if (TouchEffect.Instance != null) TouchEffect.Instance.isActive = true;
            // アプリを適切に設定にもどす.
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            // Leaving battle hands input back: the event system found in the scene is turned on.
            var eventSystem = FindObjectOfType<EventSystem>();
            eventSystem.enabled = true;
        }
    }

	/// <summary>
	/// 消えて欲しいアニメーション
	/// </summary>
	Tweener baseHeaderAnim;
	Tweener homeHeaderAnim;

	public void DoAnimation(bool show) {

		// Kill(true) completes a running tween, so a new call starts from that tween's end
		// position.
		if (baseHeaderAnim != null) {
			baseHeaderAnim.Kill (true);
		}
		if (homeHeaderAnim != null) {
			homeHeaderAnim.Kill (true);
		}

		var rect = (RectTransform)(insideHeaderUI.transform);

		if (show) {
			insideHeaderUI.gameObject.SetActive (true);
			baseHeaderAnim = rect.DOAnchorPosY (0, 0.5f).SetEase (Ease.OutCirc);
		} else {
			// Hiding slides the header to anchored Y 123 over 0.5 s and deactivates it only once
			// the slide ends.
			baseHeaderAnim = rect.DOAnchorPosY (123, 0.5f).SetEase (Ease.OutCirc).OnComplete(()=>{
				insideHeaderUI.gameObject.SetActive(false);
			});
		}
	}

    public void ShowShop(string targetScene = null)
    {
        insideHeaderUI.LoadShop(targetScene);
    }

	/// <summary>
	/// ヘッダーの表示を即座に切り替える
	/// </summary>
	/// <param name="isShortHeader">If set to <c>true</c> is short header.</param>
	void ChangeHeaderUIImmidiatory(bool isShortHeader)
	{
        // Zero-length tweens snap the containers: short puts the title at x -1600 and params at
        // -790; full puts them at -790 and -404.
        if (isShortHeader)
        {
	    titleContainer.DOLocalMoveX( -1600, 0);
	    paramContainer.DOLocalMoveX(-790 , 0);
        }
        else
        {
	    titleContainer.DOLocalMoveX(-790, 0);
	    paramContainer.DOLocalMoveX(-404, 0);
        }
        this.isShortHeader = isShortHeader;
    }


	/// <summary>
	/// ヘッダーの表示を変化させる
	/// </summary>
	/// <param name="isShortHeader">If set to <c>true</c> is short header.</param>
	void ChangeHeaderUI(bool isShortHeader)
	{
		// The flag is set before animating, so checks made mid-tween see the target layout.
		// Killing without completing leaves the containers where they stopped, and the new tweens
		// start from there.
		this.isShortHeader = isShortHeader;
		if (seq != null)
		{
			seq.Kill (false);
		}
		if (isShortHeader)
		{
			// The title fades and moves to -850 within 0.4 s; the params move from 0.3 s to -790,
			// so the whole move ends at 1.1 s.
			seq = DOTween.Sequence()
				.Insert(0.0f, Y3.Utils.MotionUtil.FadeOut(titleContainer.transform, 0.4f))
				.Insert(0.0f, titleContainer.DOLocalMoveX( -850, 0.4f))
				.Insert(0.3f, paramContainer.DOLocalMoveX( -790, 0.8f))
				.SetEase(Ease.OutQuart);

		}
		else
		{
			// The title first snaps to -850, then slides to -790 from 0.4 s while its images and
			// texts fade back to full alpha, undoing the short-layout fade.
			titleContainer.DOLocalMoveX( -850, 0);
			seq = DOTween.Sequence()
				.Insert(0.0f, paramContainer.DOLocalMoveX(-404 , 0.9f))
				.SetEase(Ease.OutQuart)
				.Insert(0.4f, titleContainer.DOLocalMoveX( -790, 0.4f))
				.SetEase(Ease.OutQuart);
			foreach(var img in titleContainer.GetComponentsInChildren<Image>())
			{
				seq.Insert(0.4f, img.DOFade(1.0f, 0.4f).SetEase(Ease.Linear));
			}
			foreach(var txt in titleContainer.GetComponentsInChildren<Text>())
			{
				seq.Insert(0.4f, txt.DOFade(1.0f, 0.4f).SetEase(Ease.Linear));
			}
		}
	}

	internal override void OnLoaded(object data = null)
	{
		base.OnLoaded(data);
		SetActive(true);
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	void Start()
	{
		LoadData();
        SetupTurorial(TutorialRootController.Tutee);
		// DontDestroyOnLoad has already moved this object out of the header scene, so unloading
		// that scene leaves the manager alive.
		SceneManager.UnloadScene("App/Scenes/Common/Header");
	}

    void Reflesh()
    {
        LoadData();
    }

    /// <summary>
    /// Outside the tutorial, onSuccess runs only after a successful response; errors and timeouts
    /// go to their callbacks. In the tutorial, the entity comes from TutorialData with friend
    /// points and money overwritten.
    /// </summary>
    public void LoadData(Action<HeaderEntity> onSuccess = null)
    {
        if (!TutorialRootController.Tutee)
        {
            HeaderEntity.Get((res) =>
            {
                GetProcess(res, onSuccess);
            },
            ApiErrorCallback, ApiTimeoutCallback);
        }
        else
        {
            var ent = TutorialData.Header;
            ent.header.friend_point = TutorialData.FriendPoint;
            ent.header.money = TutorialData.GameCoinPoint;
            GetProcess(TutorialData.Header, onSuccess);
        }
    }

    void GetProcess(HeaderEntity res, Action<HeaderEntity> onSuccess = null)
    {
        // SetEntitiy also calls SetupUI, which writes the values that HeaderUI's subscriptions
        // render.
        SetEntitiy(res);
        UserManager.Instance.UpdateData(res.header);
        if (onSuccess != null)
        {
            onSuccess(res);
        }
    }

    /// <summary>
    /// Passing true disables the back, stamina and billing buttons.
    /// </summary>
    public void SetupTurorial(bool isEnable)
    {
        insideHeaderUI.BackButton.enabled = !isEnable;
        insideHeaderUI.StaminaButton.enabled = !isEnable;
        insideHeaderUI.BillingButton.enabled = !isEnable;
    }

    public void EnableEventSystem(bool isActive)
    {
        eventObject.SetActive(isActive);
    }
    #endregion private function
}
