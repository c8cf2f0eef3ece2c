using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using biscuit.Utils;
using Y3.Utils;

/// <summary>
/// The dialogs' canvas, kept across scenes. Open dialogs lie in it in the order they opened, newest on
/// top and URGENT ones above the others, each over a full-screen background that closes it when tapped
/// (unless it is set not to). While a dialog is open the back key is blocked (and then left as it was),
/// unless a scene has taken the back key over (IsCompleteBlockBackKeyNoChange).
/// </summary>
[RequireComponent(typeof(Canvas))]
public class ModalController : SingletonMonoBehaviour<ModalController>
{
    public enum SortingLayerModeType { Normal, Battle }

    sealed class Background : MonoBehaviour, IPointerClickHandler
    {
        public ModalObject modal;
        public void OnPointerClick(PointerEventData eventData) => modal.TapOutside();
    }

    readonly List<ModalObject> open = new List<ModalObject>();
    SortingLayerModeType sortingLayerMode;
    bool backKeyWasBlocked;

    public bool IsCompleteBlockBackKeyNoChange { get; set; }

    public Vector2 CanvasSize => ((RectTransform)transform).sizeDelta;

    public Camera CanvasCamera
    {
        get { return GetComponent<Canvas>().worldCamera; }
        set
        {
            var canvas = GetComponent<Canvas>();
            canvas.worldCamera = value;
            canvas.renderMode = value == null ? RenderMode.ScreenSpaceOverlay : RenderMode.ScreenSpaceCamera;
        }
    }

    /// <summary>In battle the dialogs go on the battle's sorting layer.</summary>
    public SortingLayerModeType SortingLayerMode
    {
        get { return sortingLayerMode; }
        set
        {
            sortingLayerMode = value;
            GetComponent<Canvas>().sortingLayerName = value == SortingLayerModeType.Battle ? "Battle" : "Default";
        }
    }

    void Awake()
    {
        GetComponent<Canvas>().sortingOrder = 100;
        ((RectTransform)transform).sizeDelta = new Vector2(Screen.width, Screen.height);
    }

    /// <summary>Makes the dialog's background and puts both in their place; the dialog goes in after it.</summary>
    internal GameObject Opened(ModalObject modal)
    {
        int place = modal.Priority == ModalObject.ModalPriority.URGENT ? open.Count : open.FindAll(m => m.Priority != ModalObject.ModalPriority.URGENT).Count;
        open.Insert(place, modal);
        if (open.Count == 1 && !IsCompleteBlockBackKeyNoChange)
        {
            backKeyWasBlocked = BackKeyManager.Instance.BlockBackKey;
            BackKeyManager.Instance.BlockBackKey = true;
        }
        var background = new GameObject("ModalBackground", typeof(RectTransform));
        background.transform.SetParent(transform, false);
        background.AddComponent<Background>().modal = modal;
        return background;
    }

    /// <summary>Orders the dialogs' objects as the list is ordered.</summary>
    internal void Arrange()
    {
        int index = 0;
        foreach (var modal in open)
            foreach (var part in modal.Objects())
                if (part != null) part.transform.SetSiblingIndex(index++);
    }

    internal void Closed(ModalObject modal)
    {
        if (open.Remove(modal) && open.Count == 0 && !IsCompleteBlockBackKeyNoChange) BackKeyManager.Instance.BlockBackKey = backKeyWasBlocked;
    }

    internal void Fade(GameObject target, float from, float to, bool blockInput, Action onComplete) =>
        StartCoroutine(FadeRoutine(target, from, to, blockInput, onComplete));

    IEnumerator FadeRoutine(GameObject target, float from, float to, bool blockInput, Action onComplete)
    {
        const float seconds = 0.2f;
        var group = target.GetComponent<CanvasGroup>();
        if (group == null) group = target.AddComponent<CanvasGroup>();
        group.blocksRaycasts = !blockInput;
        for (float t = 0; t < seconds && target != null; t += Time.deltaTime)
        {
            group.alpha = Mathf.Lerp(from, to, t / seconds);
            yield return null;
        }
        if (target != null)
        {
            group.alpha = to;
            group.blocksRaycasts = true;
        }
        onComplete?.Invoke();
    }

    internal void Later(float seconds, Action action) => StartCoroutine(LaterRoutine(seconds, action));

    IEnumerator LaterRoutine(float seconds, Action action)
    {
        if (seconds > 0) yield return new WaitForSeconds(seconds);
        else yield return null;
        action();
    }
}
