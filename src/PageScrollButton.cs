/*
 * Wraps the Button used as a page arrow: setting interactable also plays or pauses an endlessly
 * looping tween that slides the button 18 units right, or left when right is false.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Button))]
public class PageScrollButton : MonoBehaviour
{
    public Button button;
    public bool right = true;
    private Sequence seq;

    void Awake()
    {
        button = GetComponent<Button>();
    }

    //ボタンを操作可能になるか
    public bool interactable
    {
        get
        {
            return this.button.interactable;
        }
        set
        {
            this.button.interactable = value;
            Blink(value);
        }
    }

    private void Blink(bool isActive)
    {
        if (seq == null)
        {
            // Built once, on the first set, from the local x at that moment; later calls only play
            // or pause it.
            seq = DOTween.Sequence();
            int d = 1;
            if (right == false)
            {
                d = -1;
            }
            seq.Append(this.transform.DOLocalMoveX(this.transform.localPosition.x + 18 * d, 0.8f));
            seq.SetLoops(-1);
        }
        if (isActive)
        {
            seq.Play();
        }
        else
        {
            seq.Pause();
        }
    }
}
