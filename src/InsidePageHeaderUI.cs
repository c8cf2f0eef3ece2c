/*
 * Extends HeaderUI with the screen title and a back button. Initialize also refreshes the title at
 * start and after each scene load. The back button calls FooterManager.Back only while its image
 * is fully opaque. UpdateScreenName skips empty names, unchanged names and the home screen's name.
 * Otherwise it fades the title out over 0.25 s, swaps the text, and fades it in over 0.4 s,
 * killing any earlier sequence without completing it.
 */
#region using reference

using System;
using Y3.Scene;
using biscuit.Utils;
using Y3.View;
using Y3.Data;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Y3.Utils;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Y3.Entities;
using UniRx;

#endregion


public class InsidePageHeaderUI : HeaderUI
{

    #region property & field

    public Button BackButton { get { return backButton; } }

    [SerializeField]
    private Text screenName;

    [SerializeField]
    private Button backButton;

    [SerializeField]
    private Image shinjuImage;

    Sequence textSeq;

    OutGameDebug debug;

    #endregion property & field

    protected override void Initialize()
    {
        base.Initialize();

        UpdateScreenName();

	SceneTransfer.OnLoadComplete +=UpdateScreenName;

        backButton.onClick.AsObservable().Where(_=> backButton.GetComponent<Image>().color.a >= 1.0f).Subscribe(_ =>
        {
            FooterManager.Instance.Back();
        });

    }

    void UpdateScreenName() {
        var str = ScenePathList.GetDisplayName();
        var homeName = ScenePathList.GetDisplayName(ScenePathList.ShortCuts.Home);
        if (!String.IsNullOrEmpty (str) && str != screenName.text && screenName != null && str != homeName) {

            if (textSeq != null) {
                textSeq.Kill (false);
            }
            textSeq = DOTween.Sequence ()
                .Append (Y3.Utils.MotionUtil.FadeOut (screenName.transform, 0.25f))
                .AppendCallback (delegate {
                screenName.text = str;
            })
                .Append (Y3.Utils.MotionUtil.FadeIn (screenName.transform, 0.4f));
        }
    }
    public override void SetupUI(HeaderEntity data)
    {
        base.SetupUI(data);
    }
}
