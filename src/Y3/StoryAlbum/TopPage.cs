/*
 * Entry page of the story album with four category buttons. Story, day and event buttons move to
 * the next page with an AlbumData for their category and sub category 0. The character button
 * loads the album list and switches straight to listPage with the character chapters of sub
 * category 0. Each button writes its ChangeType into the controller's Cache so the tab can be
 * reopened later. OnAppearWindow reads controller.changeType, replays the matching button click
 * with the tap sound muted, and resets the value to None.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Card;
using Y3.Scene;

namespace Y3.StoryAlbum {
    public class TopPage : BasePage
    {
        [SerializeField]
        ListPage listPage;
        
        [SerializeField]
        Button storyBtn;
        
        [SerializeField]
        Button dayBtn;
        
        [SerializeField]
        Button eventBtn;
        
        [SerializeField]
        Button charaBtn;

        StoryAlbumRootController controller;
        /// <summary>
        /// When false, PlayTapSE makes no sound. This is used so that buttons clicked in code stay
        /// silent.
        /// </summary>
        bool playTapSE = true;

        /// <summary>
        /// The day button looks up the controller itself. The other handlers use the controller
        /// field set by OnAppearWindow.
        /// </summary>
        void Awake() {
            storyBtn.onClick.AddListener(GotoAdvList);
            dayBtn.onClick.AddListener(() => 
            {
                PlayTapSE();
                controller = SceneTransfer.GetSceneRootController<StoryAlbumRootController>(gameObject.scene);
                var cache = controller.Cache;
                // The ChangeType is boxed here and unboxed by the controller's OnRestore.
                cache.value = StoryAlbumRootController.ChangeType.ToMemories;
                controller.Cache = cache;

                GotoNextPage(new AlbumData(){
                    title = Utils.ConvertUtil.ConvertToString(Utils.TextData.IDs.Albm_Day),
                    categoryId = Data.AdventureCategory.Day,
                    subCategoryId = 0
                });
            });
            eventBtn.onClick.AddListener(() => 
            {
                PlayTapSE();
                var cache = controller.Cache;
                cache.value = StoryAlbumRootController.ChangeType.ToEvent;
                controller.Cache = cache;


                GotoNextPage(new AlbumData(){
                    title = Utils.ConvertUtil.ConvertToString(Utils.TextData.IDs.Albm_Event),
                    categoryId = Data.AdventureCategory.Event,
                    subCategoryId = 0
                });
            });
            charaBtn.onClick.AddListener(GotoCharaAdvList);
        }

        /// <summary>
        /// playTapSE is cleared before the replayed click and set back to true only when no change
        /// is pending. Resetting changeType to None means the replay happens once.
        /// </summary>
        public override void OnAppearWindow(object data)
        {
            controller = SceneTransfer.GetSceneRootController<StoryAlbumRootController>(gameObject.scene);
            playTapSE = false;
            switch (controller.changeType) {
                case StoryAlbumRootController.ChangeType.ToMemories: dayBtn.onClick.Invoke(); break;
                case StoryAlbumRootController.ChangeType.ToCharacter: charaBtn.onClick.Invoke(); break;
                case StoryAlbumRootController.ChangeType.ToEvent: eventBtn.onClick.Invoke(); break;
                case StoryAlbumRootController.ChangeType.ToStage: storyBtn.onClick.Invoke(); break;
                default: playTapSE = true; break;
            }
            controller.changeType = StoryAlbumRootController.ChangeType.None;
        }

        void GotoAdvList()
        {
            PlayTapSE();
            AlbumData obj = new AlbumData(){
                title = Utils.ConvertUtil.ConvertToString(Utils.TextData.IDs.Albm_Story),
                categoryId = Data.AdventureCategory.Story,
                subCategoryId = 0
            };
            // Unlike the day and event buttons, this one writes the cache after moving to the next
            // page.
            GotoNextPage(obj);
            var cache = controller.Cache;
            cache.value = StoryAlbumRootController.ChangeType.ToStage;
            controller.Cache = cache;
        }

        void GotoCharaAdvList()
        {
            PlayTapSE();
            // The window switch happens inside the load callback. With cached books it runs twice,
            // and the cache is written each time.
            controller.LoadAlbumList(_ =>{
                var chapters = controller.GetChapterData(Data.AdventureCategory.Chara, 0);
                controller.SwitchWindow(
                    listPage.WindowId,
                    controller.GetCurrentActiveWindow(),
                    chapters
                );
                var cache = controller.Cache;
                cache.value = StoryAlbumRootController.ChangeType.ToCharacter;
                controller.Cache = cache;
            });
        }

        void PlayTapSE() {
            if(playTapSE) Sound.Conductor.PlaySE(DRAVILOR.Sound.SEList.system_se_common_button);
        }

    }
}
