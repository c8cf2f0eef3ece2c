/*
 * Plays the splash panels in order. Each panel sits under a black overlay that fades out to reveal
 * it, holds for three seconds, and fades back in over it; then the next panel follows. After the
 * last panel, StartScene loads. count and currentPanel track progress, and a skip cuts the hold
 * short with an early fade-out.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Y3.Scene;
using UniRx;

/// <summary>
/// Splashシーンのコントローラー
/// </summary>
public class SplashSceneController : SceneRootController
{
    private const float FadeTime = 0.6f;
    
    /// <summary>ロゴ表示時間</summary>
    private const float WaitTime = 3f;

    [SerializeField] private SplashBasePanel[] panels;
    [SerializeField] private GameObject panelContainer;
    [SerializeField] private Button skipButton;
    [SerializeField] private Image blackEffect;

    private SplashBasePanel currentPanel;
    private Coroutine coroutine;
    private bool isSkip;
    private int count;

    /// <summary>
    /// SetPanel makes the overlay opaque and shows the first panel before FadeIn reveals it.
    /// </summary>
    private void Awake()
    {
        // マルチタッチをオフ
        Input.multiTouchEnabled = false;

        SetButtonListener();
        SetPanel();
        FadeIn();
    }
    
    /// <summary>
    /// ボタンリスナーをセット
    /// </summary>
    private void SetButtonListener()
    {
        this.skipButton
            .OnClickAsObservable()
            .Subscribe(_ => SkipPanel());
    }

    /// <summary>
    /// スキップ
    /// </summary>
    private void SkipPanel()
    {
        // isSkip is set by each FadeIn and cleared here, so repeated taps on one panel trigger a
        // single fade-out.
        if(!this.isSkip) { return; }
        this.isSkip = false;

        // DOTween全てポーズ
        DOTween.PauseAll();

        // Fade演出
        FadeOut();

        // coroutine stays null if the skip comes during the very first fade-in.
        if (this.coroutine != null)
        {
            StopCoroutine(this.coroutine);
        }
    }
    
    /// <summary>
    /// パネル初期設定
    /// </summary>
    private void SetPanel()
    {
        blackEffect.color = Color.black;

        DismissPanelAll();
        // count starts at 0, so panels needs at least one entry.
        ShowPanel(panels[count]);
    }
    
    /// <summary>
    /// フェードイン開始
    /// </summary>
    private void FadeIn()
    {
        this.isSkip = true;
        
        // The hold timer starts only after the overlay reaches alpha 0.
        DOFade(0f, () =>
        {
            // ロゴ表示
            WaitStart();
        });
    }

    /// <summary>
    /// DOTween適応
    /// </summary>
    private void DOFade(float alpha, TweenCallback callBack)
    {
        this.blackEffect
            .DOFade(alpha, FadeTime)
            .SetEase(Ease.OutQuint)
            .OnComplete(callBack);
    }

    /// <summary>
    /// ロゴ表示演出開始
    /// </summary>
    private void WaitStart()
    {
        coroutine = StartCoroutine(CheckWaitStart());
    }

    /// <summary>
    /// ロゴ表示演出
    /// </summary>
    private IEnumerator CheckWaitStart()
    {
        // For example, at 60 fps about 180 frames pass before time reaches WaitTime.
        float time = 0f;

        while (true)
        {
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;

            if (time >= WaitTime)
            {
                // フェードアウト
                FadeOut();

                yield break;
            }
        }
    }

    /// <summary>
    /// フェードアウト
    /// </summary>
    private void FadeOut()
    {
        // The panel swap in CheckPanels runs only once the overlay fully covers the screen.
        DOFade(1f, () =>
        {
            CheckPanels();
        });
    }

    /// <summary>
    /// 次のパネルがあれば実行
    /// </summary>
    private void CheckPanels()
    {
        // With three panels, count goes 1, 2, then 3, and 3 ends the sequence with the scene load.
        count++;

        // まだパネルがあったら実行
        if (count < panels.Length)
        {
            ShowPanel(panels[count]);
            FadeIn();
        }
        else
        {
            CheckAppearPanel();
        }
    }

    /// <summary>
    /// スタートシーンへ遷移
    /// </summary>
    private void CheckAppearPanel()
    {
        SceneTransfer.LoadSceneSingle("App/Scenes/StartScene");
    }

    /// <summary>
    /// 指定したパネルを表示
    /// </summary>
    /// <param name="panel">表示したいパネル</param>
    private void ShowPanel(SplashBasePanel panel)
    {
        if (currentPanel)
        {
            // 他の表示してたパネルは消す
            currentPanel.Dissmiss();
        }

        panel.Show();
        currentPanel = panel;
    }

    /// <summary>
    /// 全てのパネル非表示
    /// </summary>
    private void DismissPanelAll()
    {
        // Every direct child of panelContainer needs a SplashBasePanel component.
        foreach (var panel in panelContainer.transform)
        {
            ((Transform)panel).GetComponent<SplashBasePanel>().Dissmiss();
        }
    }
}
