/*
 * Tab button that, while current, ignores clicks and shows its graphic.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabButton : Button
{
    public void IsCurrent(bool boo)
    {
        enabled = !boo;
        targetGraphic.gameObject.SetActive(boo);
    }
}
