/*
 * Holds the album API entities, the view models the pages show, and the scene's root controller.
 * LoadAlbumList fetches the user's adventure books and caches them. SelectAdventureData then
 * groups the books into a tree of category, then scenario by sub category, then chapter by
 * episode, then adventures. Pages read that tree through GetScenarioTree and GetChapterData.
 * SendWatchedAdv reports an adventure as read, and ShowScenario opens the scenario scene, which
 * then returns to this scene. changeType tells TopPage which tab to reopen; it comes from the
 * restored cache or from OnLoaded.
 */
using System;
using System.Collections.Generic;
using Y3.Data;
using Y3.Entities;
using Y3.Scene;
using Sound = Y3.Sound;
using UnityEngine;

namespace Y3.StoryAlbum {
    // APIエンティティ
    public class AlbumListEntity : BaseEntity<AlbumListEntity> {
        /// <summary>
        /// Only the values are used; the string keys play no part in grouping.
        /// </summary>
        public Dictionary<string, BookData> adventure_books;
    }

    public class AlbumReadEntity : BaseEntity<AlbumReadEntity> {
        public BookData adventure_book;
        public class Request : EntityRequest {
            public long id;

            public Request(long id) {
                this.id = id;
            }
            /// <summary>
            /// The configured apiPath for this entity is used as a format string, and id fills its
            /// placeholder. For example, a path ending in {0} with id 42 ends in 42.
            /// </summary>
            public override string ApiFullURL() {
                return string.Format(configs[typeof(AlbumReadEntity)].apiPath, id);
            }
        }
    }

    /// <summary>
    /// Describes the category page that TopPage opens: its header title, category, and sub
    /// category.
    /// </summary>
    public class AlbumData {
        public string title;

        public AdventureCategory categoryId;
        public long subCategoryId;
    }

    /// <summary>
    /// One sub category within a category. SelectAdventureData fills chapters in the order books
    /// are first seen.
    /// </summary>
    public class ScenarioData {
        public string title;

        public long subCategoryId;
        public long categoryId;
        public List<ChapterData> chapters = new List<ChapterData>();

        public ScenarioData(long subCategoryId, string title, long categoryId) {
            this.subCategoryId = subCategoryId;
            this.title = title;
            this.categoryId = categoryId;
        }
    }

    public class ChapterData {
        public string label;
        public string title;
        public long id;

        public List<IADVData> advs = new List<IADVData>();

        public ChapterData(long id, string title, string label) {
            this.id = id;
            this.title = title;
            this.label = label;
        }

        /// <summary>
        /// True as soon as any adventure is unwatched; false for a chapter with no adventures.
        /// </summary>
        public bool HasNotYetWatched {
            get {
                foreach (IADVData data in advs) {
                    if (!data.watched) return true;
                }
                return false;
            }
        }
    }

    /// <summary>
    /// Wraps a master adventure record with the server's book id and watched flag. Label, title and
    /// file id are read from the master record on every access.
    /// </summary>
    public class ADVData : IADVData {
        public ADVData(MasterAdventureData masterData, long id, bool watched) {
            this.masterData = masterData;
            this.id = id;
            this.watched = watched;
        }
        public virtual string label => masterData.label;
        public virtual string title => masterData.display_name;
        public string file_id => masterData.file_id;
        public long id { get; private set; }
        public bool watched { get; private set; }
        public MasterAdventureData masterData { get; private set; }
    }

    /// <summary>
    /// Behaves exactly like ADVData. Its type marks adventures of the character category.
    /// </summary>
    public class CharacterADVData : ADVData {
        public CharacterADVData(MasterAdventureData masterData, long id, bool watched) : base(masterData, id, watched) {}
    }

    // ルートコントローラー
    public class StoryAlbumRootController : GlobalNavSceneRootController, ICacheable {
        public enum ChangeType {
            None,
            ToMemories,
            ToEvent,
            ToStage,
            ToCharacter,
        }

        public ChangeType changeType { get; set; }

        // ストーリータブを開いたとき、デイリーを開いたとき、イベントを開いたとき、キャラストーリーを開いたとき。
        Dictionary<string, BookData> adventureBookCache;
        /// <summary>
        /// Stays null until the first successful LoadAlbumList. After that it always has keys Day,
        /// Story, Chara and Event.
        /// </summary>
        Dictionary<AdventureCategory, List<ScenarioData>> scenarioTree;

        void Awake() {
            changeType = ChangeType.None;
        }

        public CacheObject Cache { get; set; }

        /// <summary>
        /// TopPage stores a boxed ChangeType in cache.value, and it is unboxed through int. A null
        /// value leaves changeType as set in Awake.
        /// </summary>
        public void OnRestore(CacheObject cache) {
            if (cache.value != null) {
                changeType = (ChangeType)(int)cache.value;
            }
        }


        // Start is called before the first frame update
        void Start()
        {
            // BGM再生
            Sound.SoundUtil.PlayHomeBGM();

            // Unless the scene has this name, the start scene is loaded additively alongside it.
            if (gameObject.scene.name != "App/Scenes/StoryAlbum/StoryAlbumScene") {
                // シーン遷移
                SceneTransfer.LoadSceneAdditive(
                    "App/Scenes/StartScene",
                    null,
                    null,
                    true,
                    false,
                    true
                );
            }
        }

        /// <summary>
        /// Only the int 1 selects ToMemories. Other ints and other types leave changeType
        /// unchanged.
        /// </summary>
        internal override void OnLoaded(object data) {
            base.OnLoaded(data);

            if (data != null && data is int) {
                var dataType = (int)data;
                switch (dataType) {
                    case 1: changeType = ChangeType.ToMemories; break;
                }
            }
        }

        /// <summary>
        /// Returns null when the category has no scenario with that sub category.
        /// </summary>
        internal List<ChapterData> GetChapterData(AdventureCategory category, long subCategoryId){
            var chapters = scenarioTree[category].Find((obj) => obj.subCategoryId == subCategoryId);
            if (chapters == null) return null;
            return chapters.chapters;
        }

        internal List<ScenarioData> GetScenarioTree(AdventureCategory category){
            return scenarioTree[category];
        }

        /// <summary>
        /// Rebuilds the tree from scratch on every call. Books without a master record are skipped.
        /// Scenarios and chapters are created the first time they are seen. For example, two books
        /// with sub category 5 and episode 2 end up as one scenario holding one chapter with both
        /// adventures. A chapter's title comes from the sub category name and its label from the
        /// episode.
        /// </summary>
        void SelectAdventureData(Dictionary<string, BookData> books) {
            scenarioTree = new Dictionary<AdventureCategory, List<ScenarioData>>();
            scenarioTree.Add(AdventureCategory.Day, new List<ScenarioData>());
            scenarioTree.Add(AdventureCategory.Story, new List<ScenarioData>());
            scenarioTree.Add(AdventureCategory.Chara, new List<ScenarioData>());
            scenarioTree.Add(AdventureCategory.Event, new List<ScenarioData>());

            foreach (var item in books.Values) {
                var mAdv = MasterDataStore.GetAdventureData(item.master_id);
                if(mAdv != null){
                    var adv = mAdv.GetCategoryId() == AdventureCategory.Chara ? (IADVData)new CharacterADVData(mAdv, item.id, item.watched) : new ADVData(mAdv, item.id, item.watched);

                    var scenario = scenarioTree[mAdv.GetCategoryId()].Find((s) => s.subCategoryId == mAdv.sub_category_id);
                    if(scenario == null) {
                        scenario = new ScenarioData(mAdv.sub_category_id, mAdv.sub_category, mAdv.category_id);
                        scenarioTree[mAdv.GetCategoryId()].Add(scenario);
                    }
                    var chapter = scenario.chapters.Find(c => c.id == mAdv.episode_id);
                    if (chapter == null) {
                        chapter = new ChapterData(mAdv.episode_id, mAdv.sub_category, mAdv.episode);
                        scenario.chapters.Add(chapter);
                    }
                    chapter.advs.Add(adv);
                }
            }
        }

        /// <summary>
        /// With useCache set and books cached, onSuccess runs at once with the cached books, and a
        /// fresh request is still sent. The success handler replaces the cache, rebuilds the tree,
        /// and calls onSuccess again.
        /// </summary>
        public void LoadAlbumList(Action<Dictionary<string, BookData>> onSuccess, bool useCache = true){
            if (useCache && adventureBookCache != null) {
                onSuccess(adventureBookCache);
            }
            BaseEntity<AlbumListEntity>.Get((obj) => {
                adventureBookCache = obj.adventure_books;
                SelectAdventureData(adventureBookCache);
                onSuccess(adventureBookCache);
            },
            ApiErrorCallback,
            ApiTimeoutCallback);
        }


        /// <summary>
        /// onSuccess is optional and receives the updated book from the server.
        /// </summary>
        public void SendWatchedAdv(long id, Action<BookData> onSuccess = null) {
            BaseEntity<AlbumReadEntity>.Put(new AlbumReadEntity.Request(id), 
            (obj) => {
                onSuccess?.Invoke(obj.adventure_book);
            },
            ApiErrorCallback,
            ApiTimeoutCallback);
        }

        /// <summary>
        /// Looks up the master record for the book to get the scenario file id. Both the previous
        /// and next scenes are set to this album scene.
        /// </summary>
        public void ShowScenario(BookData adv) {
            var mAdv = MasterDataStore.GetAdventureData(adv.master_id);
            var setting = new DownloadSetting();
            setting.ScenarioID = mAdv.file_id;
            setting.PrevScene = "App/Scenes/StoryAlbum/StoryAlbumScene";
            setting.NextScene = "App/Scenes/StoryAlbum/StoryAlbumScene";

            // シーン遷移
            SceneTransfer.LoadSceneSingle(
                "App/Scenes/Scenario/ScenarioViewScene",
                null,
                setting,
                false,
                false
            );
        }

        public void PlayCancelSE(){
        }
    }
}
