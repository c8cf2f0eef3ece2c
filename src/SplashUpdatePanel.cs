using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 起動画面：更新通知
/// </summary>
public class SplashUpdatePanel : SplashBasePanel
{
    /// <summary>
    /// Exposed for the caller to attach its own click handling.
    /// </summary>
    [SerializeField] private Button linkButton;

    /// <summary>
    /// リンクボタン
    /// </summary>
    public Button LinkButton { get { return this.linkButton; } }

}
