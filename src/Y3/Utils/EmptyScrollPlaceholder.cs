/*
 * Shows a centred text object over a ScrollRect's viewport when the content has no active
 * children. It hides the text while the content has some, or while a UILoading on the same object
 * is active. Start merges content size changes with a manual trigger and runs CheckChild at the
 * end of the frame. CheckChild may hook the UILoading, counts active children and calls Show,
 * which builds the text object on first use. The extension method adds the component to a
 * ScrollRect if needed and runs Setup.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Y3.Utils
{
    /// <summary>
    /// ScrollRectの中身が空の場合には、表示位置に空データであることを表示するスクリプト
    /// ※attach対象は、ScrollRectと同じにすること
    /// </summary>
    public class EmptyScrollPlaceholder : MonoBehaviour
    {
        private ScrollRect scroll;

        [SerializeField]
        private TextData.IDs warningId = TextData.IDs.NothingToShowDefault;
        private UILoading loading;
        private bool init;

        /// <summary>
        /// CheckChild looks for UILoading while checkCnt-- &gt;= 0, that is on at most four calls
        /// (3, 2, 1, 0), then stops looking.
        /// </summary>
        private int checkCnt = 3;

        RectTransform emptyItem;

        /// <summary>
        /// Reruns the check through the same end-of-frame pipeline; it fires when the loading
        /// indicator turns off.
        /// </summary>
        Subject<Unit> trigger = new Subject<Unit>();

        // Start is called before the first frame update
        private void Start()
        {
            scroll = GetComponent<ScrollRect>();

            if (scroll.content != null &&
                scroll.viewport != null)
            {
                var content = scroll.content;

                content.OnRectTransformDimensionsChangeAsObservable()
                    .Merge(trigger.AsObservable())
                    .DelayFrame(0, FrameCountType.EndOfFrame)
                    .Subscribe(_ =>
                    {
                        init = true;
                        CheckChild();
                    })
                    .AddTo(this);

                trigger.AddTo(this);
            }
        }

        private void CheckChild()
        {
            // init becomes true only after the first notification, so a Setup call before then
            // does nothing.
            if (!init || scroll == null)
            {
                return;
            }

            if (loading == null)
            {
                if (checkCnt-- >= 0)
                {
                    loading = GetComponent<UILoading>();
                    if (loading != null)
                    {
                        // All listeners on the event are cleared first, so repeated hooking leaves
                        // only one handler; this pass then returns without counting.
                        loading.OnActiveChanged.RemoveAllListeners();
                        loading.OnActiveChanged.AddListener(arg0 =>
                    { 
                        if(arg0)
                            Show(false);
                        else
                            trigger.OnNext(Unit.Default);
                    });
                        return;

                    }
                }
            }
            else if(loading.IsActive)
            {
                Show(false);
                return ;
            }

            
            var content = scroll.content;
            var childCnt = content.childCount;
            var realChild = childCnt;
            // Inactive children do not count: three children with two inactive leave realChild at
            // 1 and hide the text.
            for (var i = 0; i < childCnt; i++)
            {
                if (content.GetChild(i).gameObject.activeSelf == false)
                    realChild--;
            }

            Show(realChild == 0);
        }

        public void Setup(TextData.IDs? id)
        {
            if (id != null)
            {
                // A null id keeps the serialized id; the id reaches the text only when the object
                // is first created.
                warningId = id.Value;
            }
            CheckChild();
        }

        public void Show(bool show)
        {
            if (emptyItem == null)
            {
                // Anchors spanning 0 to 1 with a zero sizeDelta make the text fill the viewport.
                emptyItem = new GameObject("empty[auto]", typeof(Y3.UI.ExText)).transform as RectTransform;
                emptyItem.anchorMin = new Vector2(0, 0);
                emptyItem.anchorMax = new Vector2(1, 1);
                emptyItem.position = new Vector2(0, 0);
                emptyItem.sizeDelta = new Vector2(0, 0);
                emptyItem.SetParent(scroll.viewport, false);

                var t = emptyItem.GetComponent<Y3.UI.ExText>();
                t.font = Resources.Load<Font>("Fonts/FOT-HummingStd-E");

                t.fontSize = 32;
                t.color = Y3.Data.ColorPreset.Black;
                t.alignment = TextAnchor.MiddleCenter;
                t.TextDataId = warningId;

            }
            if (emptyItem.gameObject.activeSelf == show)
            {
                return;
            }

            emptyItem.gameObject.SetActive(show);
        }
    }

    public static class EmptyScrollPlaceholderExtension
    {
        public static void SetupPlaceHolder(this ScrollRect rect, TextData.IDs? id = null)
        {
            var placeholder = rect.GetOrAddComponent<EmptyScrollPlaceholder>();

            placeholder.Setup(id);
        }
    }
}
