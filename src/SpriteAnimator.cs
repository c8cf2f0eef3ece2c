/*
 * Cycles an Image through a sprite array on a frame timer, and StartAnimation and EndAnimation
 * start and stop one shared subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

[RequireComponent(typeof(Image))]
public class SpriteAnimator : MonoBehaviour
{
    [SerializeField]
    private Image image;
    [SerializeField]
    private Sprite[] spriteAnimation;
    //アニメーション用のindex
    int index;

    System.IDisposable animationDisposable;

    public void Start()
    {
        if (image == null)
        {
            image = GetComponent<Image>();
        }
        index = 0;
    }


    public void StartAnimation()
    {
        // Disposing the previous subscription keeps only one timer running; index is not reset, so
        // a restart continues from the frame where it stopped.
        if (animationDisposable != null)
        {
            animationDisposable.Dispose();
        }

        animationDisposable = Observable.IntervalFrame(4, FrameCountType.FixedUpdate).Subscribe(_ =>
        {
            image.sprite = spriteAnimation[index];
            // SetNativeSize resizes the image to the frame's pixel size, and the pivot is then
            // normalized from pixels, e.g. pivot (32, 0) on a 64×128 sprite gives (0.5, 0).
            image.SetNativeSize();
            (image.transform as RectTransform).pivot = new Vector2(
            image.sprite.pivot.x / image.sprite.rect.width,
            image.sprite.pivot.y / image.sprite.rect.height
            );

            index++;
            //最後までいったら最初に戻る
            if (index >= spriteAnimation.Length)
            {
                index = 0;
            }
        }).AddTo(this);
    }

    public void EndAnimation()
    {
        if (animationDisposable != null)
        {
            animationDisposable.Dispose();
        }
    }
}
