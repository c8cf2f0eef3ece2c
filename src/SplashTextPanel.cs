using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 起動画面：テキスト
/// </summary>
public class SplashTextPanel : SplashBasePanel
{

}
