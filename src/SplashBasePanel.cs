/*
 * Shows or hides the panel by toggling its GameObject's active state.
 */
using UnityEngine;
using UnityEngine.UI;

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
