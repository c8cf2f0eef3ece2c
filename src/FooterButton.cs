/*
 * A footer navigation button that switches between an off and an on look by cross-fading icon and
 * label pairs and filling a highlight image. Both transitions are DOTween sequences built once in
 * Awake and replayed by SetCurrent. SetShortCuts binds the button to a shortcut, its scene path
 * and its display name, which FooterManager later matches against the current scene.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Y3.Scene;
using Y3.Utils;

public class FooterButton : SceneButton
{
    [SerializeField]
    private Text    textOff;
    [SerializeField]
    private Text    textOn;
    [SerializeField]
    private Image   activeImage;
    [SerializeField]
    private Image   iconOFF;
    [SerializeField]
    private Image   iconON;
    [SerializeField]
    private Image   attention;

    private Sequence doActive;
    private Sequence doInactive;
    private bool isCurrent = false;

    void Awake()
    {
        // Starts with the on icon and label transparent and the highlight empty, so the button
        // looks inactive until doActive plays.
        iconON.color = textOn.color = new Color(1, 1, 1, 0f);
        activeImage.fillAmount = 0;
        SetTween();
    }

    public void SetShortCuts(ScenePathList.ShortCuts sortcuts)
    {
        this.sortcuts = sortcuts;
        sceneName = ScenePathList.GetScenePath(sortcuts);
        var str = ScenePathList.GetDisplayName(sortcuts);
        textOff.text = textOn.text = str;
    }

    public void SetCurrent(bool value)
    {
        // Ignores repeat calls so an already-shown state does not replay its animation.
        if (isCurrent == value)
        {
            return;
        }

        if (value)
        {
            doActive.Restart(true);
        }
        else
        {
            doInactive.Restart(true);
        }

        isCurrent = value;
    }

    public void SetIconImagePosition(float posY)
    {
    }

    public void SetTextPosition(float posX)
    {
    }

    private void SetPosition(MonoBehaviour target, float pos)
    {
        RectTransform rect = target.GetComponent<RectTransform>();
        Vector3 v = rect.localPosition;
        // Image targets move vertically, anything else horizontally.
        bool isY = (target.GetType() == typeof (Image));
        if (isY)
        {
            v.y = pos;
        }
        else
        {
            v.x = pos;
        }

        rect.localPosition = v;
    }

    private void SetTween()
    {
        // Activation staggers over 0.5s: off parts fade out from 0 to 0.3s, on parts fade in from
        // 0.1 to 0.4s, and the highlight fills from 0.2 to 0.5s.
        doActive = DOTween.Sequence();
        doActive.SetEase(Ease.Linear);
        doActive.Insert(0, iconOFF.DOFade(0, 0.3f));
        doActive.Insert(0, textOff.DOFade(0, 0.3f));
        doActive.Insert(0.1f, iconON.DOFade(1, 0.3f));
        doActive.Insert(0.1f, textOn.DOFade(1, 0.3f));
        doActive.Insert(0.2f, activeImage.DOFillAmount(1, 0.3f));
        // Kept alive and paused so Restart can replay the same sequence on every state change.
        doActive.SetAutoKill(false);
        doActive.Pause();

        doInactive = DOTween.Sequence();
        doInactive.SetEase(Ease.Linear);
        doInactive.Insert(0, iconOFF.DOFade(1, 0.3f));
        doInactive.Insert(0, textOff.DOFade(1, 0.3f));
        doInactive.Insert(0, iconON.DOFade(0, 0.3f));
        doInactive.Insert(0, textOn.DOFade(0, 0.3f));
        doInactive.Insert(0, activeImage.DOFillAmount(0, 0.3f));
        doInactive.SetAutoKill(false);
        doInactive.Pause();
    }

    /// <summary>
    /// Re-enables the component and plays the inactive look without changing isCurrent.
    /// </summary>
    public void SetupTutorial()
    {
        enabled = true;
        doInactive.Restart();
    }
}
