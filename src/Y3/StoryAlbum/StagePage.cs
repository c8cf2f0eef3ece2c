/*
 * Lists the scenarios of one adventure category as banners. OnAppearWindow shows a loading
 * indicator and asks the root controller to load the album list. Once the list is loaded, SetData
 * receives the AlbumData passed to this page. The character category is sent back to the top page.
 * Other categories build one ScenarioView per scenario from the controller's tree, and a tap moves
 * to the next page with that scenario's chapters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using Y3.Card;
using Y3.Utils;
using Y3.Scene;

namespace Y3.StoryAlbum {
    public class StagePage : BasePage
    {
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
        UILoading loadingItem;
        
        [SerializeField]
        ScrollRect stageList;

        [SerializeField]
        ScenarioView scenarioPrefab;

        string stageTitle;
        StoryAlbumRootController controller;
        /// <summary>
        /// The AlbumData shown last. It is compared by reference to skip rebuilding the list for
        /// the same instance.
        /// </summary>
        AlbumData latestData;

        public override void OnAppearWindow(object data)
        {
            base.OnAppearWindow(null);
            loadingItem.SetLoading(true);
            controller = SceneTransfer.GetSceneRootController<StoryAlbumRootController>(gameObject.scene);
            // When books are already cached, this callback runs once at once and again after the
            // request returns. The second SetData call finds the same data in latestData and skips
            // the rebuild.
            controller.LoadAlbumList(_ =>{
                this.SetData((AlbumData)data);
            });
        }

        void RemoveAllItem(Transform parent) {
            foreach (Transform item in parent) {
                UnityEngine.Object.Destroy (item.gameObject);
            }
        }

        void SwitchHeader(bool isTop) {
            backBtn.gameObject.SetActive(!isTop);
            title.gameObject.SetActive(isTop);
        }

        /// <summary>
        /// Remembers the current back label. A back tap plays the cancel sound and puts that label
        /// back.
        /// </summary>
        void SetBackBtn(string title, ScrollRect active) {
            var prevTitle = backTxt.text;
            backTxt.text = title;
            backBtn.onClick.RemoveAllListeners();
            backBtn.onClick.AddListener(() => {
                Sound.Conductor.PlaySE(DRAVILOR.Sound.SEList.system_se_cancel_button);
                backTxt.text = prevTitle;
            });
        }

        void SetData(AlbumData data) {
            loadingItem.SetLoading(false);
            SwitchHeader(true);
            titleTxt.text = data.title;
            if (data.categoryId == Data.AdventureCategory.Chara) {
                GotoTopPage();
            } else {
                if(latestData != data) {
                    CreateStageList(data);
                }
            }
            latestData = data;
        }

        void CreateStageList(AlbumData data) {
            RemoveAllItem(stageList.content);
            // The scenario tree exists only after LoadAlbumList has built it, which is why this
            // runs from the load callback.
            var tree = controller.GetScenarioTree(data.categoryId);
            tree.ForEach(obj => {
                var item = Instantiate(scenarioPrefab, stageList.content, false);
                item.SetData(obj);
                // AddTo(this) ends the subscription when this component is destroyed.
                item.button.OnClickAsObservable().Subscribe(_ => {
                    GotoNextPage(obj.chapters);
                    Sound.Conductor.PlaySE(DRAVILOR.Sound.SEList.system_se_common_button);
                }).AddTo(this);
            });
        }
    }
}
