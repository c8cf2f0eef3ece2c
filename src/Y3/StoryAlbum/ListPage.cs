/*
 * Shows the album entries behind a single page as two scroll lists, one of chapters and one of
 * adventures, with exactly one list visible at a time. SetData reads the category of the first
 * adventure in the first chapter. Character stories get a title header and go straight to an
 * adventure list built from that chapter. Other categories get a back header and a chapter list.
 * Tapping a chapter fills the adventure list and rewires the back button. Tapping an adventure
 * asks for confirmation, then has the root controller mark it watched and play it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using Y3.Card;
using Y3.UI;
using Y3.Utils;
using Y3.Scene;

namespace Y3.StoryAlbum {
    public class ListPage : BasePage {
        [SerializeField]
        Text backTxt;

        [SerializeField]
        Text titleTxt;
        
        [SerializeField]
        Transform title;

        [SerializeField]
        Button backBtn;
        
        [SerializeField]
        View.PageViewButton closeBtn;

        [SerializeField]
        BasicItemView itemPrefab;
        
        [SerializeField]
        ScrollRect chapterList;
        
        [SerializeField]
        ScrollRect advList;

        /// <summary>
        /// Text that the back label returns to when leaving an adventure list. It holds the
        /// category name for character stories, or the first adventure's chapter name otherwise.
        /// </summary>
        string topTitle;
        /// <summary>
        /// The list passed to the last SetData call. It is compared by reference, so showing the
        /// same list instance again neither rebuilds the chapter list nor resets the back button.
        /// </summary>
        List<ChapterData> latestData;
        StoryAlbumRootController controller;

        /// <summary>
        /// Destroys every child of parent. Unity's Destroy takes effect at the end of the frame, so
        /// old items still exist while new ones are instantiated in the same call.
        /// </summary>
        void RemoveAllItem(Transform parent) {
            foreach (Transform item in parent) {
                UnityEngine.GameObject.Destroy(item.gameObject);
            }
        }
        
        /// <summary>
        /// When isTop is true, the title shows and the back button hides; when false, the back
        /// button shows and the title hides.
        /// </summary>
        void SwitchHeader(bool isTop) {
            backBtn.gameObject.SetActive(!isTop);
            title.gameObject.SetActive(isTop);
        }

        /// <summary>
        /// Hides both lists before activating the given one, so only that one stays visible.
        /// </summary>
        void SwitchScrollRect(ScrollRect active) {
            chapterList.gameObject.SetActive(false);
            advList.gameObject.SetActive(false);
            active.gameObject.SetActive(true);
        }

        /// <summary>
        /// data must be a List&lt;ChapterData&gt; or null; any other type makes the cast throw.
        /// </summary>
        public override void OnAppearWindow(object data) {
            base.OnAppearWindow(null);
            SetData((List<ChapterData>)data);
        }

        /// <summary>
        /// A null or empty list is only recorded, and the on-screen lists stay as they were.
        /// Otherwise list[0].advs[0] decides the layout.
        /// </summary>
        void SetData(List<ChapterData> list) {
            controller = SceneTransfer.GetSceneRootController<StoryAlbumRootController>(gameObject.scene);
            if (list == null || list.Count <= 0) {
                latestData = list;
                return;
            }

            var adv = list[0].advs[0].masterData;

            // This branch rebuilds the adventure list on every call, even for the same list, and
            // uses only the first chapter.
            if (adv.GetCategoryId() == Data.AdventureCategory.Chara) {
                titleTxt.text = topTitle = adv.category;
                SwitchHeader(true);
                SwitchScrollRect(advList);
                CreateADVList(list[0].advs);      
            } else { 
                if(latestData != list){
                    backTxt.text = topTitle = adv.chapter_name;
                    SwitchHeader(false);
                    SwitchScrollRect(chapterList);
                    CreateChaperList(list);
                    // Clearing the listeners first leaves the back button with exactly one
                    // handler, which plays the cancel sound and leaves the page.
                    backBtn.onClick.RemoveAllListeners();
                    backBtn.onClick.AddListener(() => {
                        Sound.Conductor.PlaySE(DRAVILOR.Sound.SEList.system_se_cancel_button);
                        GotoBackPage();
                    });
                }
            }

            latestData = list;
        }

        /// <summary>
        /// Opens an OK/Cancel popup built from the adventure's label and title. Only OK sends the
        /// watched flag for data.id. When the server replies, ShowScenario loads the scenario scene
        /// for the returned book.
        /// </summary>
        void OnTapADV(IADVData data) {
            ModalObject.Popup(
                "Layouts/Prefabs/Modal/GenericMsgBoxOkCancel",
                data.label,
                data.title,
                Utils.ConvertUtil.ConvertToString(Utils.TextData.IDs.Ok),
                Utils.ConvertUtil.ConvertToString(Utils.TextData.IDs.Cancel),
                () => {
                    controller.SendWatchedAdv(data.id, controller.ShowScenario);
                }
            );
        }

        /// <summary>
        /// The back handler works in two stages. The first tap restores topTitle and the chapter
        /// list, then replaces itself with a handler that leaves the page. Back therefore steps
        /// from adventures to chapters, then to the previous page.
        /// </summary>
        void OnTapChapter(ChapterData data) {
            backTxt.text = data.title;
            CreateADVList(data.advs);
            SwitchScrollRect(advList);
            backBtn.onClick.RemoveAllListeners();
            backBtn.onClick.AddListener(() => {
                backTxt.text = topTitle;
                SwitchScrollRect(chapterList);
                backBtn.onClick.RemoveAllListeners();
                backBtn.onClick.AddListener(() => {
                    Sound.Conductor.PlaySE(DRAVILOR.Sound.SEList.system_se_cancel_button);
                    GotoBackPage();
                });
                Sound.Conductor.PlaySE(DRAVILOR.Sound.SEList.system_se_cancel_button);
            });
        }

        /// <summary>
        /// Each item shows its title and label, and the new marker is set when the adventure is not
        /// watched. Click subscriptions last as long as the page's GameObject.
        /// </summary>
        void CreateADVList(List<IADVData> advs) {
            RemoveAllItem(advList.content);
            advs.ForEach((x) => {
                var item = Instantiate(itemPrefab, advList.content, false);
                item.SetParam(x.title, x.label, !x.watched);
                item.button.OnClickAsObservable().Subscribe(obj => {
                    this.OnTapADV(x);
                    Sound.Conductor.PlaySE(DRAVILOR.Sound.SEList.system_se_common_button);
                }).AddTo(gameObject);
            });
        }

        /// <summary>
        /// A chapter item is flagged new when any of its adventures is unwatched.
        /// </summary>
        void CreateChaperList(List<ChapterData> chapters) {
            RemoveAllItem(chapterList.content);
            chapters.ForEach((c) => {
                var item = Instantiate(itemPrefab, chapterList.content, false);
                item.SetParam(c.title, c.label, c.HasNotYetWatched);
                item.button.OnClickAsObservable().Subscribe(obj => {
                    this.OnTapChapter(c);
                    Sound.Conductor.PlaySE(DRAVILOR.Sound.SEList.system_se_common_button);
                }).AddTo(gameObject);
            });
        }
    }
}
