/*
 * Lets a UI window be dragged by adding each pointer drag delta to its anchored position.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIWindowBase : MonoBehaviour, IDragHandler
{
    public void OnDrag(PointerEventData eventData)
    {
        var view = transform as RectTransform;

        view.anchoredPosition += new Vector2(eventData.delta.x, eventData.delta.y);
    }
}
