/*
 * Opens detail popups for cards and accessories and a generic message popup through ModalObject,
 * then publishes each popup's component dictionary on a static subject once its init callback has
 * filled it. Card and accessory popups can be given a list of neighbouring items. In that case
 * they show previous and next buttons and accept flicks. A hop slides the current view off-screen,
 * closes it with OnSuccess and opens a new popup for the neighbour, passing the same list and a
 * direction so the new view slides in from the matching side. Cards and accessories may be mixed
 * in one list, since each hop picks the opener by the neighbour's runtime type.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Y3.Card;
using Y3.Data;
using biscuit.Utils;
using System.Collections.Generic;
using System.Linq;
using Y3.Sound;
using UniRx;
using DG.Tweening;
using UniRx.Triggers;
using DRAVILOR.Sound;

namespace Y3.Utils
{
    public static class ModalUtil
    {
        /// <summary>
        /// Static subjects are shared by every caller. A subscriber sees only popups initialized
        /// after it subscribed.
        /// </summary>
        static Subject<Dictionary<string, ModalComponent>> onCardInitObservable = new Subject<Dictionary<string, ModalComponent>>();
        static Subject<Dictionary<string, ModalComponent>> onAccessoryInitObservable = new Subject<Dictionary<string, ModalComponent>>();
        static Subject<Dictionary<string, ModalComponent>> onItemInitObservable = new Subject<Dictionary<string, ModalComponent>>();

        /// <summary>
        /// AsObservable exposes the stream without letting outside code push values into the
        /// subject.
        /// </summary>
        static public IObservable<Dictionary<string, ModalComponent>> AsCardInitObservable()
        {
            return onCardInitObservable.AsObservable();
        }

        static public IObservable<Dictionary<string, ModalComponent>> AsAccessoryInitObservable()
        {
            return onAccessoryInitObservable.AsObservable();
        }

        static public IObservable<Dictionary<string, ModalComponent>> AsItemInitObservable()
        {
            return onItemInitObservable.AsObservable();
        }

        /// <summary>
        /// Builds a fresh CardData from the master id and opens it with no list, so no paging
        /// controls are wired.
        /// </summary>
        static public ModalObject CardOpne(long master_id)
        {
            return CardOpne(new CardData(master_id));
        }

        /// <summary>
        /// Cast and ToList build a new list. The Remove(null) done later therefore leaves the
        /// caller's list untouched.
        /// </summary>
        static public ModalObject CardOpne(CardData card, List<CardData> listOfCards)
        {
            return CardOpne(card, listOfCards.Cast<object>().ToList());
        }

        // カードモーダル生成
        static public ModalObject CardOpne(CardData card, List<object> listOfCards = null, int flickType = 0)
        {
            ModalObject modal = new ModalObject("Layouts/Prefabs/Modal/Card/CardDetailView");
            // The open sound plays only when the popup is opened directly. Popups reached by a
            // flick get flickType 1 or -1 and skip it.
            modal.playOpenSE = (flickType == 0);
            modal.playSuccessCloseSE = false;
            modal.OnInit((component, OnSuccess, OnFailure) =>
            {
                CardDetailView cardDetailView = component["base"].FetchComponent<CardDetailView>();
                cardDetailView.SetData(card);
                // Subscribers receive the dictionary after the view has its data but before the
                // paging buttons and flick handling are wired.
                onCardInitObservable.OnNext(component);
                if (listOfCards != null)
                {
                    listOfCards.Remove(null); // IndexOfでnullが存在すると処理がとまるためnull入ってるものは削除
                    var cardDetailVIewET = component["base"].FetchComponent<CardDetailView>();
                    var buttonList = cardDetailVIewET.FlickButton;
                    // Button visibility follows the position. At index 0 of 3, previous is hidden
                    // and next is shown. At index 2 of 3 the reverse holds. With one item, both
                    // are hidden. If the card is absent, index is -1, so only next shows when the
                    // list is non-empty.
                    var index = listOfCards.IndexOf(card);
                    var cnt = listOfCards.Count;
                    // Item1 acts as "previous" and Item2 as "next", as wired below. Both are made
                    // interactable again before their visibility is decided.
                    buttonList.Item2.GetComponent<PageScrollButton>().interactable = buttonList.Item1.GetComponent<PageScrollButton>().interactable = true;
                    buttonList.Item1.gameObject.SetActiveExt(index > 0 && cnt > 1);
                    buttonList.Item2.gameObject.SetActiveExt((index + 1 < cnt) && cnt > 1);

                    RectTransform trans = component["base"].transform as RectTransform;

                    // A positive flickType means this popup follows a move to the next item. It
                    // starts two canvas widths to the right and slides to 0 over 0.3 s. A negative
                    // value enters from the left, and 0 stays in place.
                    if (flickType > 0)
                    {
                        trans.anchoredPosition = new Vector2(ModalController.Instance.CanvasSize.x * 2, 0);
                        trans.DOAnchorPosX(0, 0.3f);
                    }
                    else if (flickType < 0)
                    {
                        trans.anchoredPosition = new Vector2(-ModalController.Instance.CanvasSize.x * 2, 0);
                        trans.DOAnchorPosX(0, 0.3f);
                    }

                    // Once one hop has started, later flicks and clicks on this popup are ignored.
                    // Only one neighbour popup is then opened while the slide-out runs.
                    bool flicked = false;
                    Action<FlickType> flickFunc = obj =>
                    {
                        if (flicked) return;
                        modal.playFailCloseSE = false;
                        // The index is looked up again in the list on every attempt. cnt stays as
                        // captured when the popup initialized.
                        index = listOfCards.IndexOf(card);
                        // A left flick moves to the next item. On the last item it does nothing.
                        if ((obj & FlickType.LEFT) == FlickType.LEFT)
                        {
                            Debug.Log("next left");
                            if (index + 1 < cnt)
                            {
                                index += 1;
                                flicked = true;
                                var next = listOfCards[index];
                                // After the 0.3 s slide-out, the swipe sound plays, this popup
                                // closes, and the neighbour opens with direction 1. Example: with
                                // [cardA, accB], flicking left on cardA opens accB through
                                // AccessoryOpen in List mode with isResult false.
                                trans.DOAnchorPosX(-ModalController.Instance.CanvasSize.x * 2, 0.3f)
                                .OnComplete(
                                    () =>
                                    {
                                        Conductor.PlaySE(SEList.system_se_common_swipe);
                                        OnSuccess();

                                        if (next is CardData)
                                        {
                                            CardOpne(next as CardData, listOfCards, 1);
                                        }
                                        else if (next is AccessoryData)
                                        {
                                            AccessoryOpen(next as AccessoryData, false, AccessoryThumbnail.DisplayMode.List, listOfCards, 1);
                                        }
                                    }
                                );
                            }
                        }
                        else if ((obj & FlickType.RIGHT) == FlickType.RIGHT)
                        {
                            Debug.Log("next right");
                            // A right flick moves to the previous item and mirrors the left case.
                            // It slides out to the right and passes direction -1, so the neighbour
                            // enters from the left.
                            if (index - 1 >= 0)
                            {
                                index -= 1;
                                flicked = true;
                                var next = listOfCards[index];
                                trans.DOAnchorPosX(ModalController.Instance.CanvasSize.x * 2, 0.3f)
                                .OnComplete(
                                    () =>
                                    {
                                        Conductor.PlaySE(SEList.system_se_common_swipe);
                                        OnSuccess();

                                        if (next is CardData)
                                        {
                                            ModalUtil.CardOpne(next as CardData, listOfCards, -1);
                                        }
                                        else if (next is AccessoryData)
                                        {
                                            AccessoryOpen(next as AccessoryData, false, AccessoryThumbnail.DisplayMode.List, listOfCards, -1);
                                        }
                                    }
                                );
                            }
                        }
                    };

                    // A click on previous counts as a right flick, and a click on next as a left
                    // flick. Both share the flicked guard.
                    buttonList.Item1.OnClickAsObservable().Subscribe(_ => flickFunc(FlickType.RIGHT));
                    buttonList.Item2.OnClickAsObservable().Subscribe(_ => flickFunc(FlickType.LEFT));

                    // The flick subscription is bound to the view's lifetime through AddTo.
                    cardDetailVIewET.transform.OnFlickAsObservable().Subscribe(flickFunc).AddTo(cardDetailVIewET);
                }
            });
            // Every close of a card popup stops all voice playback, including the close made by a
            // flick hop.
            modal.OnClose(new ModalObject.OnCloseDelegate(() =>
            {
                Conductor.StopAllVOICE();
            }));
            // The popup is shown only after its init and close handlers are registered. The caller
            // receives the same ModalObject.
            modal.ShowPopup();
            return modal;
        }

        static public ModalObject AccessoryOpen(long master_id)
        {
            return AccessoryOpen(new AccessoryData(master_id), false);
        }

        static public ModalObject AccessoryOpen(AccessoryData accessory, AccessoryThumbnail.DisplayMode displayMode)
        {
            return AccessoryOpen(accessory, false, displayMode);
        }

        /// <summary>
        /// isResult is passed to the view's SetData and kept across accessory-to-accessory hops.
        /// </summary>
        static public ModalObject AccessoryOpen(AccessoryData accessory, bool isResult = false)
        {
            return AccessoryOpen(accessory, isResult, AccessoryThumbnail.DisplayMode.List);
        }

        static public ModalObject AccessoryOpen(AccessoryData accessory, bool isResult, AccessoryThumbnail.DisplayMode displayMode, List<AccessoryData> listOfAcc)
        {
            // Copies into a new List<object>, so null removal and paging never change the caller's
            // list.
            return AccessoryOpen(accessory, isResult, displayMode, listOfAcc.Cast<object>().ToList());
        }

        // アクセサリーモーダル生成
        static public ModalObject AccessoryOpen(AccessoryData accessory, bool isResult, AccessoryThumbnail.DisplayMode displayMode, List<object> listOfAcc = null, int flickType = 0)
        {
            ModalObject modal = new ModalObject("Layouts/Prefabs/Accessory/AccessoryDetailView");
            modal.playSuccessCloseSE = false;
            // Both the modal mode and SetDontDissmissOnTap depend on CanEnhancement. An
            // enhanceable accessory gets 备考卡片装备 and passes true to SetDontDissmissOnTap. Any other
            // accessory gets 备考卡片装备_不可强化 and false.
            modal.OnSetModalMode(accessory.CanEnhancement() ? ModalObject.ModalMode.备考卡片装备 : ModalObject.ModalMode.备考卡片装备_不可强化)
            .OnInit((component, OnSuccess, OnFailure) =>
            {
                AccessoryDetailView accessoryDetailView = component["base"].FetchComponent<AccessoryDetailView>();
                accessoryDetailView.SetData(accessory, isResult);
                // The display mode is applied after the data and carried over to neighbouring
                // accessory popups.
                accessoryDetailView.SetDisplayMode(displayMode);
                onAccessoryInitObservable.OnNext(component);
                Debug.Log(listOfAcc);
                if (listOfAcc != null)
                {
                    listOfAcc.Remove(null); // IndexOfでnullが存在すると処理がとまるためnull入ってるものは削除
                    var buttonList = accessoryDetailView.FlickButton;
                    Debug.Log(listOfAcc.Count);
                    // Button visibility uses the same index rules as the card popup, e.g. index 0
                    // of 2 shows only next.
                    var index = listOfAcc.IndexOf(accessory);
                    var cnt = listOfAcc.Count;
                    buttonList.Item2.GetComponent<PageScrollButton>().interactable = buttonList.Item1.GetComponent<PageScrollButton>().interactable = true;
                    buttonList.Item1.gameObject.SetActiveExt(index > 0 && cnt > 1);
                    buttonList.Item2.gameObject.SetActiveExt((index + 1 < cnt) && cnt > 1);
                    
                    RectTransform trans = component["base"].transform as RectTransform;

                    if (flickType > 0)
                    {
                        trans.anchoredPosition = new Vector2(ModalController.Instance.CanvasSize.x * 2, 0);
                        trans.DOAnchorPosX(0, 0.3f);
                    }
                    else if (flickType < 0)
                    {
                        trans.anchoredPosition = new Vector2(-ModalController.Instance.CanvasSize.x * 2, 0);
                        trans.DOAnchorPosX(0, 0.3f);
                    }

                    bool flicked = false;
                    // Works like the card flick handler, except no swipe sound is played and
                    // playFailCloseSE is left as it is. Neighbouring accessories keep this popup's
                    // isResult and displayMode. Neighbouring cards get CardOpne's defaults apart
                    // from the list and the direction.
                    Action<FlickType> flickFunc = (obj) =>
                    {
                        if (flicked) return;
                        index = listOfAcc.IndexOf(accessory);
                        if ((obj & FlickType.LEFT) == FlickType.LEFT)
                        {
                            Debug.Log("next left");

                            if (index + 1 < cnt)
                            {
                                index += 1;
                                flicked = true;
                                var next = listOfAcc[index];
                                trans.DOAnchorPosX(-ModalController.Instance.CanvasSize.x * 2, 0.3f)
                                .OnComplete(
                                    () =>
                                    {
                                        OnSuccess();

                                        // Accessory hops send cards to CardOpne with the shared
                                        // list, so a mixed list can be paged from either kind of
                                        // popup.
                                        if (next is CardData)
                                        {
                                            CardOpne(next as CardData, listOfAcc, 1);
                                        }
                                        else if (next is AccessoryData)
                                        {
                                            AccessoryOpen(next as AccessoryData, isResult, displayMode, listOfAcc, 1);
                                        }
                                    }
                                );
                            }
                        }
                        else if ((obj & FlickType.RIGHT) == FlickType.RIGHT)
                        {
                            Debug.Log("next right");
                            if (index - 1 >= 0)
                            {
                                index -= 1;
                                flicked = true;
                                var next = listOfAcc[index];
                                trans.DOAnchorPosX(ModalController.Instance.CanvasSize.x * 2, 0.3f)
                                .OnComplete(
                                    () =>
                                    {
                                        OnSuccess();
                                        if (next is CardData)
                                        {
                                            CardOpne(next as CardData, listOfAcc, -1);
                                        }
                                        else if(next is AccessoryData)
                                        {
                                            AccessoryOpen(next as AccessoryData, isResult, displayMode, listOfAcc, -1);
                                        }
                                    }
                                );
                            }
                        }
                    };

                    buttonList.Item1.OnClickAsObservable().Subscribe(_ => flickFunc(FlickType.RIGHT));
                    buttonList.Item2.OnClickAsObservable().Subscribe(_ => flickFunc(FlickType.LEFT));

                    accessoryDetailView.transform.OnFlickAsObservable().Subscribe(flickFunc).AddTo(accessoryDetailView);
                }
            }).SetDontDissmissOnTap(accessory.CanEnhancement()).ShowPopup();
            // ShowPopup is called inside the chain, so the popup is already shown when the caller
            // receives it.
            return modal;
        }

        /// <summary>
        /// Opens a message box whose dictionary must contain "title" and "label" entries with Text
        /// components. Subscribers are notified after both texts are set.
        /// </summary>
        static public ModalObject ItemOpen(string title, string label)
        {
            ModalObject modal = new ModalObject("Layouts/Prefabs/Modal/GenericMsgBoxCancel");
            modal.OnInit((component, OnSuccess, OnFailure) =>
            {
                component["title"].FetchComponent<Text>().text = title;
                component["label"].FetchComponent<Text>().text = label;
                onItemInitObservable.OnNext(component);
            }).ShowPopup();
            return modal;
        }
    }
}
