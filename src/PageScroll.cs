/*
 * Makes a ScrollRect stop on whole pages along one axis and keeps an observable current page in
 * step with drags, Next/Prev buttons, optional page toggles and SetPage. Start checks the
 * ScrollRect and subscribes to its value changes and to size changes of the viewport and content,
 * which rerun CalculatePage one frame later. It also locks the scroll axis and wires the buttons.
 * CalculatePage derives the page count and the normalized distance per page; while dragging,
 * OnScrollChanged maps the live position to a candidate page that OnEndDrag commits. Every
 * committed change ends in ProcessMovement, which tweens or sets the normalized position.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using UniRx;
using UniRx.Triggers;
using Y3.Sound;
using DRAVILOR.Sound;

/// <summary>
/// 横Swipeスクロールをページごとに止まるように調整するコンポーネント
/// </summary>
[RequireComponent(typeof(ScrollRect))]
[AddComponentMenu("UI/Extensions/PageScroll")]
public class PageScroll : MonoBehaviour, IEventSystemHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    //スクロールするページの遷移を横にするか縦にするか
    public enum PageScrollType
    {
        HORIZONTAL,
        VERTICAL
    }

    [SerializeField]
    private ScrollRect scrollRect = null;

    [SerializeField]
    private Vector2 pageSize = Vector2.zero;

    //何ページで構成されるか
    private int pageCount;

    [SerializeField]
    private bool overridePageSize;

    /// <summary>
    /// Upper bound in seconds for the tween duration; ProcessMovement takes the smaller of this and
    /// a distance-based value.
    /// </summary>
    public float minDuration = 0.5f;

    /// <summary>
    /// Page chosen by OnScrollChanged from the live position; OnEndDrag commits it.
    /// </summary>
    private int tempPage;
    /// <summary>
    /// Normalized scroll distance between neighbouring pages, 1 / (pageCount - 1), or 1 for a
    /// single page.
    /// </summary>
    private float pageSpace;
    private float currentPos;
    private ReactiveProperty<int> currentPage = new ReactiveProperty<int>(0);

    public ReactiveProperty<int> CurrentPage
    {
        get { return currentPage; }
        private set { currentPage = value; }
    }

    private bool isDragging;
    private bool userInteracted;
    private bool leftRightButtonUsing;
    private bool autoSwipe;
    public bool playSE = true;

    public Action<Toggle[]> OnAutoCreateResult;
    
    private Subject<Unit> tryToScrollObservable = new Subject<Unit>();
    public IObservable<Unit> TryToScrollAsObservable()
    {
        return tryToScrollObservable.AsObservable();
    }

    [SerializeField]
    private PageScrollType scrollType = PageScrollType.HORIZONTAL;

    [SerializeField, Tooltip("CreatePageToggle")]
    private bool autoCreatePageToggle;

    //ページめくり管理するToggleの配置場所えお指定する
    [Tooltip("The gameobject that contains toggles which suggest pagination. (optional)")]
    public ToggleTab PageToggle;

    //　Nextボタンをセーブする
    [Tooltip("Button to go to the next page. (optional)")]
    public PageScrollButton NextButton;

    //　Prevボタンをセーブする
    [Tooltip("Button to go to the previous page. (optional)")]
    public PageScrollButton PrevButton;


    //　IsInteractableがFalseの場合にPrevボタンとNextボタンの表示を消す
    [Tooltip("ボタンを非表示する（）")]
    [SerializeField]
    public bool HideButtonWhenDisable;

    /// <summary>
    /// 操作可能フラグ
    /// </summary>
    public bool IsInteractableNextPrev = true;

    public RectTransform GetContent()
    {
        return scrollRect.content;
    }

    /// <summary>
    /// Reading returns whether the user touched the pager since the last read and clears the flag,
    /// so each interaction is reported once.
    /// </summary>
    public bool UserInteractedFlag
    {
        get
        {
            var ret = userInteracted;
            userInteracted = false;
            return ret;
        }
    }

    void Start()
    {
        if (scrollRect == null)
        {
            scrollRect = GetComponent<ScrollRect>();
        }

        if (scrollRect == null || scrollRect.content == null || scrollRect.viewport == null)
        {
            throw new UnityException("ScrollRectのContentまたはViewportがnullになってます");
        }

        scrollRect.OnValueChangedAsObservable().Subscribe(OnScrollChanged).AddTo(this);

        scrollRect.viewport.OnRectTransformDimensionsChangeAsObservable()
            .Do(obj =>
            {
                // Set at once, before the throttle, so OnScrollChanged emits no try-to-scroll
                // events until CalculatePage clears it.
                changedSize = true;
            }).ThrottleFrame(1)
            .Subscribe(obj =>
        {
            CalculatePage();
        }).AddTo(this);

        scrollRect.content.OnRectTransformDimensionsChangeAsObservable()
           .Do(obj =>
           {
               changedSize = true;
           }).ThrottleFrame(1)
           .Subscribe(obj =>
           {
               CalculatePage();
           }).AddTo(this);

        switch (scrollType)
        {
            case PageScrollType.HORIZONTAL:
                scrollRect.horizontal = true;
                scrollRect.vertical = false;
                break;
            case PageScrollType.VERTICAL:
                scrollRect.horizontal = false;
                scrollRect.vertical = true;
                break;
        }

        // The click filter drops clicks on the last page, so the page never passes pageCount - 1.
        if (NextButton != null)
        {
            //Nextボタンがクリガイベントを　Observeになって、
            NextButton.button.OnClickAsObservable()
                .Where( _ => currentPage.Value + 1 <= (pageCount - 1))
                .Subscribe(_ => { 

            userInteracted = true;

            //ページめくり管理するToggleのうちから操作が含まれるか判定する
            leftRightButtonUsing = true;
            currentPage.Value += 1;
            // With a toggle group the change is handed to PageToggle.SetChangePage; without one
            // the view scrolls directly.
            if (PageToggle != null)
            {
                PageToggle.SetChangePage(currentPage.Value);
            }
            else
            {
                ProcessMovement(currentPage.Value);
            }

            Conductor.PlaySE(SEList.system_se_common_swipe);

            // The flag is true only during this handler; the toggle handler in CalculatePage
            // checks it to skip its own button sound.
            leftRightButtonUsing = false;
        }).AddTo(this);

            //Nextボタンが操作可能かをアップデート
            currentPage.Select(arg => arg + 1 <= (pageCount - 1))
                .Subscribe(isInteractable =>
                {
                    // pageCount is read at each notification, so CalculatePage's forced notify
                    // refreshes the button after the page count changes.
                    NextButton.interactable = isInteractable && IsInteractableNextPrev;
                })
                .AddTo(NextButton);

            if (HideButtonWhenDisable)
            {
                currentPage.Select(arg => arg + 1 <= (pageCount - 1))
                    .Subscribe(active =>
                    {
                        NextButton.gameObject.SetActive(active);
                    })
                    .AddTo(NextButton);
            }
        }

        if (PrevButton != null)
        {
            //Prevボタンがクリガイベントを　Observeになって、
            PrevButton.button.OnClickAsObservable()
                .Where(_ => currentPage.Value > 0)
                .Subscribe(_ => { 

            userInteracted = true;

            //ページめくり管理するToggleのうちから操作が含まれるか判定する
            leftRightButtonUsing = true;
            currentPage.Value -= 1;
            if (PageToggle != null)
            {
                PageToggle.SetChangePage(currentPage.Value);
            }
            else
            {
                ProcessMovement(currentPage.Value);
            }

            Conductor.PlaySE(SEList.system_se_common_swipe);

            leftRightButtonUsing = false;
        }).AddTo(this);

        //Prevボタンが操作可能かをアップデート
        currentPage.Select(arg => arg > 0)
            .Subscribe(isInteractable =>{
                PrevButton.interactable = isInteractable && IsInteractableNextPrev;
            })
            .AddTo(PrevButton);

            if (HideButtonWhenDisable)
            {
                currentPage.Select(arg => arg > 0)
                    .Subscribe(active =>
                    {
                        PrevButton.gameObject.SetActive(active);
                    })
                    .AddTo(PrevButton);
            }
        }
        CalculatePage();
    }

    private bool changedSize;

    private void CalculatePage()
    {
        var contentSize = scrollRect.content.rect.size;
        // Zero-size content leaves the page count and spacing unchanged.
        if (contentSize.magnitude <= 0)
        {
            return;
        }

        pageSize = overridePageSize == false ? scrollRect.viewport.rect.size : pageSize;
        //　OverridePageSizeがfalseの場合に必ずPageSizeが設定したいので、
        //　Viewportのサイズが0になる時にScrollRectのサイズが設定する
        if (!overridePageSize)
        {
            if (Math.Abs(scrollRect.viewport.sizeDelta.sqrMagnitude) <= 0)
                pageSize = (scrollRect.transform as RectTransform).rect.size;
        }

        if (pageSize.magnitude <= 0)
        {
 
             return;
        }
        //ページ数と間を求める
        switch (scrollType)
        {
            case PageScrollType.HORIZONTAL:
                // Example: content 2500 wide with pages 1000 wide gives ceil(2.5) = 3 pages and
                // pageSpace 0.5; one page gives pageSpace 1, avoiding division by zero.
                pageCount = Mathf.CeilToInt(contentSize.x / pageSize.x);
                pageCount = pageCount == 0 ? 1 : pageCount;
                pageSpace = 1f / (pageCount -1 <= 0 ? 1 : pageCount -1);
                break;
            case PageScrollType.VERTICAL:
                pageCount = Mathf.CeilToInt(contentSize.y / pageSize.y);
                pageCount = pageCount == 0 ? 1 : pageCount;
                pageSpace = 1f / (pageCount - 1 <= 0 ? 1 : pageCount -1);
                break;
        }
        //初期化
        scrollRect.verticalNormalizedPosition = scrollRect.horizontalNormalizedPosition = 0;

        if (autoCreatePageToggle && PageToggle !=null)
        {
            var toggles = new List<Toggle>();
            // The toggles are rebuilt from scratch on each recalculation, one per page, labelled
            // from 1.
            PageToggle.ClearChild();
            //ページ数ごとにたとえば「1, 2…」みたいなトグル作る
            for (var i = 0; i < pageCount; i++)
            {
                toggles.Add(PageToggle.CreateToggle(i, i == currentPage.Value, (i + 1).ToString(), (pageCount == 1)));
            }
            //SE処理:トグルの状態が変わったらボタンのSEを流す
            PageToggle.OnPageChangedAsObservable().Where(_ => isDragging == false).Subscribe(obj =>
            {
                // Notifications for the page already shown do nothing.
                if (currentPage.Value == obj.PageNo) return;
                if (!leftRightButtonUsing && !autoSwipe && playSE)
                {
                    Conductor.PlaySE(SEList.system_se_common_button);
                }
                userInteracted = true;
                currentPage.Value = obj.PageNo;
                ProcessMovement(currentPage.Value);

            });

            if (OnAutoCreateResult !=null)
            {
                OnAutoCreateResult(toggles.ToArray());
            }
        }

        changedSize = false;
        // Forces a notification even when the page is unchanged, so the button subscriptions
        // re-evaluate against the new pageCount.
        currentPage.SetValueAndForceNotify(currentPage.Value);
        // After the reset to the start above, this jumps back to the current page without
        // animation.
        ProcessMovement(currentPage.Value, true);
        playSE = true;
    }

    private void OnScrollChanged(Vector2 pos)
    {
        switch (scrollType)
        {
            case PageScrollType.HORIZONTAL:
                currentPos = pos.x;
                break;
            case PageScrollType.VERTICAL:
                currentPos = pos.y;
                break;
        }

        //スムーズにページをスクロールできるための処理
        var pagePos = currentPos / pageSpace;
        // pagePos is the position in page units: with 3 pages, normalized 0.6 is page 1.2.
        var mod = pagePos - Mathf.FloorToInt(pagePos);

        var next = pagePos >= currentPage.Value;
        // Rounds up any fraction above about 0.01, so next2 reaches pageCount as soon as the view
        // passes the last page; with 3 pages, position 1.02 gives 2.04 and RoundToInt(2.53) = 3.
        var next2 = Mathf.RoundToInt(pagePos + 0.49f);

        // Biases rounding toward the drag direction. Example with 3 pages and current page 1:
        // position 0.6 gives 1.2, moving forward, plus 0.4 is 1.6, which rounds to page 2.
        // Position 0.4 gives 0.8, moving back, minus 0.4 is 0.4, which rounds to page 0.
        if (mod > 0 && mod < 0.5 && next)
        {
            pagePos += 0.4f;
        }
        else if (mod > 0.5 && mod <= 1 && !next)
        {
            pagePos -= 0.4f;
        }

        var page = Mathf.RoundToInt(pagePos);

        //値が残りではないページの場合に、tempPageに値を代入する
        if (next2 >= pageCount && !changedSize)
        {
            // Overscrolling past the last page, with no size change pending, is reported to
            // TryToScrollAsObservable subscribers.
            tryToScrollObservable.OnNext(Unit.Default);
        }
        // A page past the end keeps the previous tempPage.
        if (page >= pageCount)
        {
            return;
        }
        // Overscroll before the first page can give a negative value here; OnEndDrag ignores it.
        tempPage = page;

        //PageToggle.SetChangePage関数で移動するときにスムーズに実行できるために取得される動的なトグル
        //DOTweenが途中に「dragging=true」になる可能性があるため、それを対策するために、
        //誤ってSetChangePageが実行しないように
        if (isDragging && PageToggle !=null)
        {
            PageToggle.SetChangePage(tempPage);
        }
    }

    /// <summary>
    /// ページのアニメーション処理
    /// </summary>
    public void ProcessMovement(int page, bool noAnim = false)
    {
        // Negative pages are clamped to 0 before conversion to a normalized position.
        page = Mathf.Min(Mathf.Max(0, page), pageCount);
        var pos = page * pageSpace;
        // Remaining distance in pages times 2 seconds, capped by minDuration. With the default
        // cap, 0.1 page left gives 0.2 s and a full page gives min(2, 0.5) = 0.5 s.
        var duration = Math.Min(Mathf.Abs(pos - currentPos) / pageSpace / 0.5f, minDuration);

        //DOTweenを使ってページのスクロール移動を補間を付けて移動する
        switch (scrollType)
        {
            case PageScrollType.HORIZONTAL:
                // Without animation, only the axis component of normalizedPosition is replaced,
                // and it applies at once.
                if (noAnim) {
                    var pp = scrollRect.normalizedPosition;
                    pp.x = pos;
                    scrollRect.normalizedPosition = pp;
                }
                else
                    scrollRect.DOHorizontalNormalizedPos(pos, duration);
                break;
            case PageScrollType.VERTICAL:
                if (noAnim)
                {
                    var pp = scrollRect.normalizedPosition;
                    pp.y = pos;
                    scrollRect.normalizedPosition = pp;
                }
                else
                    scrollRect.DOVerticalNormalizedPos(pos, duration);
                break;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDragging = false;

        if (tempPage < 0 || tempPage >= pageCount)
        {
            return;
        }

        // The swipe sound plays only when the drag lands on a different page.
        if (currentPage.Value != tempPage)
        {
            Conductor.PlaySE(SEList.system_se_common_swipe);
        }
        currentPage.Value = tempPage;
        ProcessMovement(currentPage.Value);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        userInteracted = true;
        isDragging = true;
    }

    //手動でページをめくる
    public void SetPage(int page, bool force = true)
    {
        // autoSwipe is true only during this call, so the toggle handler skips its button sound
        // for programmatic page changes.
        autoSwipe = true;
        // Notifies even if the page is unchanged; force, true by default, moves without animation.
        currentPage.SetValueAndForceNotify(page);
        if (PageToggle !=null)
        {
            PageToggle.SetChangePage(currentPage.Value);
        }
        ProcessMovement(currentPage.Value, force);
        autoSwipe = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        //　NOP
    }
}
