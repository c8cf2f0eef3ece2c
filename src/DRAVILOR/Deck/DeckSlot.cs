/*
 * Wraps one deck slot in the UI: the first time Setup receives data it creates a card or accessory
 * thumbnail from a shared prefab, and later calls only refresh, show or hide that thumbnail. Long
 * presses on the empty-slot image or on a thumbnail feed one click stream that callers read
 * through AsClickObservable. A long press on a non-friend thumbnail that emits true opens its
 * detail modal instead. The slot also carries a reactive id, a looping highlight and lock overlays
 * chosen by Status, and it passes in-use marks to whichever thumbnail was created last.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using Y3.Utils;

#pragma warning disable 0246, 0618

namespace DRAVILOR.Deck
{
  public class DeckSlot : MonoBehaviour
  {

    [SerializeField] private GameObject prefab;
    [SerializeField] private RectTransform slot;
    [SerializeField] private RectTransform unusedImage;
    [SerializeField] private RectTransform lockedImage;
    [SerializeField] private RectTransform activeImage;
    [SerializeField] private float scale = 1f;
    /// <summary>
    /// Reactive id of what the slot holds; null means nothing is held, which GetId reports as 0.
    /// </summary>
    public ReactiveProperty<long?> Id = new ReactiveProperty<long?>();

    public CardThumbnail CardThumb => cardThumb;
    public AccessoryThumbnail AccThumb => accThumb;
    CardThumbnail cardThumb = null;
    AccessoryThumbnail accThumb = null;
    /// <summary>
    /// Bound to SetCurrentyInUsed of the most recently created thumbnail; until the first Setup
    /// with data it stays null, so in-use calls before then do nothing. Its return value is
    /// ignored.
    /// </summary>
    Func<bool, bool> currentlyInUseFunc = null;

    /// <summary>
    /// Single outlet for presses from the empty image and from thumbnails; the bool is the value
    /// emitted by the long-pointer-down stream.
    /// </summary>
    Subject<bool> onClickObserver = new Subject<bool>();

    public enum Status
    {
      NORMAL,
      UNUSED,
      LOCKED,
      EMPTY
    }

    protected void Awake()
    {
      // Ties the subject's lifetime to this component, so it is disposed together with the
      // GameObject.
      onClickObserver.AddTo(this);
      
      unusedImage.GetOrAddComponent<Selectable>().targetGraphic = unusedImage.GetComponent<Image>();
      // The empty-slot image only emits while no thumbnail is visible, so presses on the slot
      // background pass through once a thumbnail is hidden.
      unusedImage
        .OnLongPointerDownAsObservable()
        .Where(_ => (cardThumb == null ||!cardThumb.gameObject.activeSelf) && (accThumb == null || !accThumb.gameObject.activeSelf))
        .Subscribe(obj => { onClickObserver.OnNext(obj); })
        .AddTo(this);

      activeImage.SetActiveExt(false);
      if (activeImage != null)
      {
        activeImage.localScale = new Vector3(0.98f, 0.98f, 1f);
        Image image = activeImage.GetComponent<Image>();
        Color c = image.color;
        c.a = 0.5f;
        image.color = c;


        // Pulses the highlight from alpha 0.5 and scale 0.98 up to full over one second, then
        // yoyos back, looping forever.
        Sequence seq = DOTween.Sequence();

        seq.Append(
          image.DOFade(1, 1)
          .SetEase(Ease.OutCubic));

        seq.Insert(0,
          activeImage.DOScale(new Vector3(1f, 1f, 1f), 1)
          .SetEase(Ease.OutCubic));

        seq.SetLoops(-1, LoopType.Yoyo);
      }
    }

    public void SetActive(bool act)
    {
      activeImage.SetActiveExt(act);
    }

    public void CheckAndSetActive(bool isTheOne)
    {
      SetActive(isTheOne);
      // Highlighting this slot marks its thumbnail as not in use, and clearing the highlight marks
      // it in use.
      currentlyInUseFunc?.Invoke(!isTheOne);
    }

    public IObservable<bool> AsClickObservable()
    {
      return onClickObserver.AsObservable();
    }

    public IObservable<long?> AsObservable()
    {
      return Id.AsObservable();
    }

    public void SetId(long? id)
    {
      Id.Value = id;
    }

    public long GetId()
    {
      return Id.Value == null ? 0 : Id.Value.Value;
    }

    /// <summary>
    /// UNUSED and LOCKED each show their own overlay; NORMAL and EMPTY hide both.
    /// </summary>
    public void SetLockType(Status stat = Status.NORMAL)
    {
      unusedImage.gameObject.SetActive(stat == Status.UNUSED);
      lockedImage.gameObject.SetActive(stat == Status.LOCKED);
    }

    public void Setup(Y3.Data.AccessoryData data = null, bool animateAlways = false, bool isFriend = false)
    {
      if (data != null)
      {
        // The first data creates the thumbnail and later calls reuse it. Creation forces
        // animateAlways, so the pop-in tween only runs when an existing thumbnail is refreshed.
        if (accThumb == null)
        {
          accThumb = Instantiate(prefab, transform, false).GetComponent<AccessoryThumbnail>();
          var rect = (RectTransform)accThumb.transform;
          rect.pivot = rect.anchorMax = rect.anchorMin = new Vector2(0.5f, 0.5f);
          // The offset grows with the slot scale: at scale 0.5 the thumbnail sits 9 units below
          // centre.
          rect.anchoredPosition = new Vector2(0, -18) * scale;
          rect.localScale = new Vector3(scale, scale);
          
          rect
            .OnLongPointerDownAsObservable()
            .Where(_ => !Y3.Scene.SceneTransfer.SceneIsTransferring)
            .Subscribe(obj =>
            {
              // A non-friend press emitting true opens the accessory detail modal; friend slots
              // and false emissions go to the click stream instead.
              if (!isFriend && obj)
              {
                Y3.Utils.ModalUtil.AccessoryOpen(Y3.Data.DataStore.GetAccessoryData(accThumb.AccessoryId), AccessoryThumbnail.DisplayMode.Gacha);
              }
              else
                onClickObserver.OnNext(obj);
            })
            .AddTo(this);

          currentlyInUseFunc = accThumb.SetCurrentyInUsed;
          animateAlways = true;
        }
        accThumb.gameObject.SetActive(true);
        accThumb.SetData(data);
        accThumb.SetDisplayMode(AccessoryThumbnail.DisplayMode.HideBarAndAnimation);
        if (!animateAlways)
        {
          // From() starts the thumbnail at 1.1 and tweens it back to its current local scale over
          // 0.3 seconds.
          accThumb.transform.DOScale(1.1f, 0.3f).From();
        }
      }
      else
      {
        // Null data hides the thumbnail but keeps it for reuse.
        if (accThumb != null)
          accThumb.gameObject.SetActive(false);
      }
    }
    
    
    public void Setup(Y3.Data.CardData data = null, bool animateAlways = false, bool isFriend = false)
    {
      if (data != null)
      {
        if (cardThumb == null)
        {
          // Uses the same prefab as the accessory path; here its CardThumbnail component is taken.
          cardThumb = Instantiate(prefab, transform, false).GetComponent<CardThumbnail>();
          var rect = (RectTransform)cardThumb.transform;
          rect.pivot = rect.anchorMax = rect.anchorMin = new Vector2(0.5f, 0.5f);
          rect.anchoredPosition = new Vector2(0, -16) * scale;
          rect.localScale = new Vector3(scale, scale);
          
          rect
            .OnLongPointerDownAsObservable()
            .Where(_ => !Y3.Scene.SceneTransfer.SceneIsTransferring)
            .Subscribe(obj =>
            {
              if (!isFriend && obj)
              {
                Y3.Utils.ModalUtil.CardOpne(Y3.Data.DataStore.GetCardData(cardThumb.CardId));
              }
              else
                onClickObserver.OnNext(obj);
            })
            .AddTo(this);

          currentlyInUseFunc = cardThumb.SetCurrentyInUsed;
          animateAlways = true;
        }
        cardThumb.gameObject.SetActive(true);
        cardThumb.SetData(data);
        if (!animateAlways)
        {
          // The start size is multiplied by scale, so at scale 0.8 the card shrinks in from 0.88.
          cardThumb.transform.DOScale(1.1f * scale, 0.4f).From().SetEase(Ease.OutSine);
        }
      }
      else
      {
        if (cardThumb != null)
          cardThumb.gameObject.SetActive(false);
      }
    }


    public void SetInUse(bool inUse)
    {
      currentlyInUseFunc?.Invoke(inUse);
    }
  }
}
