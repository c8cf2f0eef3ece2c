using UnityEngine;
using UnityEngine.UI;
using Coroutine = Y3.Utils.Coroutine;

/// <summary>
/// Showing and hiding only turn the GameObject on and off.
/// </summary>
public class SplashBasePanel : Y3.View.BaseView
{
    public void Show()
    {
        gameObject.SetActive( true );
    }
    public void Dissmiss()
    {
        gameObject.SetActive( false );
    }
}
