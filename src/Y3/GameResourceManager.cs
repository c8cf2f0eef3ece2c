/*
 * Serves game art and models from downloaded asset bundles through one scene-wide singleton.
 * Bundle work is forwarded to a DownloadManager component that is added lazily and set up for
 * RESOURCE_TYPE on first use, and Clean drops it so the next access builds a fresh one. Most
 * getters build a bundle name and an asset name from the zero-padded id, then load the bundle.
 * When a bundle is missing, they mostly return the placeholder sprite from Resources, or a 360×420
 * Image object holding it. Small character sprites come from Resources instead and are cached per
 * id until CleanSDImages.
 */
using System;
using System.Collections.Generic;
using Battle.BattleMain;
using Y3;
using Y3.Download;
using Y3.Utils;
using biscuit.ABControl;
using biscuit.Network;
using UnityEngine;
using UnityEngine.UI;

namespace Y3
{
    public class GameResourceManager : biscuit.Utils.SingletonMonoBehaviour<GameResourceManager>
    {
        #region Properties

        private DownloadManager downloader;
        /// <summary>
        /// Every forwarding method below goes through this getter, so none of them needs Setup to
        /// be called by hand. After Clean sets the field to null, the next access adds another
        /// DownloadManager component to this object.
        /// </summary>
        private DownloadManager Downloader
        {
            get
            {
                if (downloader == null)
                {
                    downloader = gameObject.AddComponent<DownloadManager>();
                    downloader.Setup(ResouceTypeExtension.ToString(RESOURCE_TYPE));
                }
                return downloader;
            }
        }

        /// <summary>
        /// Cache for GetSDCharacterImage, keyed by character id. It can hold null for a sprite that
        /// was not found, and that null stays cached until CleanSDImages.
        /// </summary>
        private readonly Dictionary<long, Sprite> sdImages = new Dictionary<long, Sprite>();

        #endregion

        #region Methods

        public void Clean()
        {
            // If no manager exists yet, this access first creates and sets one up before cleaning
            // it.
            Downloader.Clean();
            downloader = null;
            CleanSDImages();
        }

        public void CleanSDImages()
        {
            // Null entries are skipped, and for the rest both the sprite and its texture are
            // unloaded. The cache is then emptied so later lookups load again.
            foreach (var value in sdImages.Values)
            {
                if (value == null) continue;
                Resources.UnloadAsset(value.texture);
                Resources.UnloadAsset(value);
            }
            sdImages.Clear();
        }

        public bool IsLoadLocalManifest()
        {
            return Downloader.IsLoadLocalManifest();
        }
        public void SaveVersionInfo(bool clearLocalReference = false)
        {
            Downloader.SaveVersionInfo(clearLocalReference);
        }

        public void ResourceListCheck(GameResourceVersionEntity local, GameResourceVersionEntity server, DownloadManager.ListCheckendCallback checkCallback, Action<APIClient.ErrorInfo> errorCallback)
        {
            Downloader.ResourceListCheck(local, server, checkCallback, errorCallback);
        }

        public void ExecuteDownload(DownloadManager.FileDownloadCallback callback, Action<AssetBundleInfo> assetbundle_callback, Action<string, float> progressCallback, Action allComplete, Action disconnect)
        {
            Downloader.ExecuteDownload(callback, assetbundle_callback, progressCallback, allComplete, disconnect);
        }

        public void SaveAssetBundleManifest()
        {
            Downloader.SaveAssetBundleManifest();
        }

        public void LoadAssetBundleAsync(string bundleName, Action<string> callback)
        {
            Downloader.LoadAssetBundleAsync(bundleName, callback);
        }
        /// <summary>
        /// Returns the manager's path string for the bundle; the getters below treat null or empty
        /// as a missing bundle.
        /// </summary>
        public string LoadAssetBundle(string bundleName)
        {
            return Downloader.LoadAssetBundle(bundleName);
        }

        public T GetResource<T>(string bundleName, string resourceName) where T : UnityEngine.Object
        {
            return Downloader.GetResource<T>(bundleName, resourceName);
        }
        public void GetResourceAsync<T>(string bundleName, string resourceName, Action<T> cb) where T : UnityEngine.Object
        {
            Downloader.GetResourceAsync(bundleName, resourceName, cb);
        }

        public void UnloadAssetBundle(string bundleName)
        {
            Downloader.UnloadAssetBundle(bundleName);
        }
        public void UnloadAllAssetBundles()
        {
            Downloader.UnloadAllAssetBundles();
        }

        /// <summary>
        /// Needs two bundles: the shared accessory_common one, whose absence returns the
        /// placeholder at once, and the per-id one, whose absence is only logged before the sprite
        /// lookup is tried anyway. For example, id 7 gives bundle "accessory/0007" and sprite
        /// "accessory_crop_0007". The 0000 format pads but does not cut, so id 12345 gives
        /// "accessory/12345". A null sprite also falls back to the placeholder.
        /// </summary>
        public Sprite GetAccessoryCropedImage(long id)
        {
            var bundleName = "accessory/accessory_common";
            var loadPath = LoadAssetBundle(bundleName);
            if (string.IsNullOrEmpty(loadPath))
            {
                Debug.LogWarningFormat("AssetBundleFile NotFound : {0}", bundleName);
                return Resources.Load<Sprite>("Textures/NotFondTexture/card_icon_404");
            }

            bundleName = string.Format("accessory/{0:0000}", id);
            loadPath = LoadAssetBundle(bundleName);
            if (string.IsNullOrEmpty(loadPath))
            {
                Debug.LogWarningFormat("AssetBundleFile NotFound : {0}", bundleName);
            }

            var resourceName = string.Format("accessory_crop_{0:0000}", id);
            var resource = GetResource<Sprite>(bundleName, resourceName);
            if (resource == null) {
                Debug.LogWarningFormat("AssetBundleImage NotFound : {0}", resourceName);
                return Resources.Load<Sprite>("Textures/NotFondTexture/card_icon_404");
            }

            return resource;
        }
        /// <summary>
        /// Same steps as GetAccessoryCropedImage, but the sprite is "accessory_battle_" plus the
        /// padded id.
        /// </summary>
        public Sprite GetAccessoryBattleImage(long id)
        {
            var bundleName = "accessory/accessory_common";
            var loadPath = LoadAssetBundle(bundleName);
            if (string.IsNullOrEmpty(loadPath))
            {
                Debug.LogWarningFormat("AssetBundleFile NotFound : {0}", bundleName);
                return Resources.Load<Sprite>("Textures/NotFondTexture/card_icon_404");
            }

            bundleName = string.Format("accessory/{0:0000}", id);
            loadPath = LoadAssetBundle(bundleName);
            if (string.IsNullOrEmpty(loadPath))
            {
                Debug.LogWarningFormat("AssetBundleFile NotFound : {0}", bundleName);
            }

            var resourceName = string.Format("accessory_battle_{0:0000}", id);
            var resource = GetResource<Sprite>(bundleName, resourceName);
            if (resource == null) {
                Debug.LogWarningFormat("AssetBundleImage NotFound : {0}", resourceName);
                return Resources.Load<Sprite>("Textures/NotFondTexture/card_icon_404");
            }

            return resource;
        }
        public GameObject GetAccessoryIcon(long id)
        {
            var bundleName = "accessory/accessory_common";
            var loadPath = LoadAssetBundle(bundleName);
            if (string.IsNullOrEmpty(loadPath))
            {
                Debug.LogWarningFormat("AssetBundleFile NotFound : {0}", bundleName);
                // Adding Image also adds a RectTransform, which is then sized 360 by 420. The
                // placeholder object is new and has no parent.
                GameObject obj1 = new GameObject();
                Image img1 = obj1.AddComponent<Image>();
                img1.sprite = Resources.Load<Sprite>("Textures/NotFondTexture/card_icon_404");
                RectTransform rect1 = obj1.GetComponent<RectTransform>();
                rect1.sizeDelta = new Vector2(360, 420);

                return obj1;
            }

            bundleName = string.Format("accessory/{0:0000}", id);
            loadPath = LoadAssetBundle(bundleName);
            if (string.IsNullOrEmpty(loadPath))
            {
                Debug.LogWarningFormat("AssetBundleFile NotFound : {0}", bundleName);
                GameObject obj1 = new GameObject();
                Image img1 = obj1.AddComponent<Image>();
                img1.sprite = Resources.Load<Sprite>("Textures/NotFondTexture/card_icon_404");
                RectTransform rect1 = obj1.GetComponent<RectTransform>();
                rect1.sizeDelta = new Vector2(360, 420);

                return obj1;
            }

            // The prefab from the bundle is cloned with Instantiate, so each call gives the caller
            // a new object.
            var resourceName = string.Format("accessory_icon_{0:0000}", id);
            var resource = GetResource<GameObject>(bundleName, resourceName);
            return GameObject.Instantiate(resource);
        }
        /// <summary>
        /// Parents the icon without keeping its world position, then scales it evenly so its width
        /// matches the parent's. For example, a 180-wide parent and the 360-wide placeholder give
        /// scale 0.5.
        /// </summary>
        public GameObject GetAccessoryIcon(long id, RectTransform parent)
        {
            GameObject obj1 = GetAccessoryIcon(id);
            obj1.transform.SetParent(parent, false);
            float parent_width;
            parent_width = parent.sizeDelta.x;
            float scale = parent_width / obj1.GetComponent<RectTransform>().sizeDelta.x;
            obj1.transform.localScale = new Vector3(scale, scale, 1f);
            return obj1;

        }
        /// <summary>
        /// Unlike GetAccessoryIcon, only the per-id bundle is loaded, and its absence returns the
        /// placeholder object.
        /// </summary>
        public GameObject GetAccessoryImage(long id)
        {
            var bundleName = string.Format("accessory/{0:0000}", id);
            var loadPath = LoadAssetBundle(bundleName);
            if (string.IsNullOrEmpty(loadPath))
            {
                Debug.LogWarningFormat("AssetBundleFile NotFound : {0}", bundleName);
                GameObject obj1 = new GameObject();
                Image img1 = obj1.AddComponent<Image>();
                img1.sprite = Resources.Load<Sprite>("Textures/NotFondTexture/card_icon_404");
                RectTransform rect1 = obj1.GetComponent<RectTransform>();
                rect1.sizeDelta = new Vector2(360, 420);

                return obj1;
            }

            var resourceName = string.Format("accessory_image_{0:0000}", id);
            var resource = GetResource<GameObject>(bundleName, resourceName);
            return GameObject.Instantiate(resource);
        }
        /// <summary>
        /// Same fitting as the icon overload: the scale is the parent's width over the image's own
        /// width.
        /// </summary>
        public GameObject GetAccessoryImage(long id, RectTransform parent)
        {
            GameObject obj1 = GetAccessoryImage(id);
            obj1.transform.SetParent(parent, false);
            float parent_width;
            parent_width = parent.sizeDelta.x;
            float scale = parent_width / obj1.GetComponent<RectTransform>().sizeDelta.x;
            obj1.transform.localScale = new Vector3(scale, scale, 1f);
            return obj1;
        }

        public Sprite GetCardIcon(long id)
        {
            // Bundle names pad to six digits but the sprite name to four: id 12 gives
            // "card/icon_000012" and "card_icon_0012". Only a missing bundle gets the placeholder;
            // the sprite from GetResource is returned as it comes.
            var bundleName = string.Format("card/icon_{0:000000}", id);
            var loadPath = LoadAssetBundle(bundleName);
            if (string.IsNullOrEmpty(loadPath))
            {
                Debug.LogWarningFormat("AssetBundleFile NotFound : {0}", bundleName);
                return Resources.Load<Sprite>("Textures/NotFondTexture/card_icon_404");
            }

            var resourceName = string.Format("card_icon_{0:0000}", id);
            return GetResource<Sprite>(bundleName, resourceName);
        }

        public GameObject GetCardBustup(long id)
        {
            // A card/image_ bundle holds the bustup prefab, the character sprite and the full-size
            // sprite for one card, told apart by the asset name prefix.
            var bundleName = string.Format("card/image_{0:000000}", id);
            var loadPath = LoadAssetBundle(bundleName);
            if (string.IsNullOrEmpty(loadPath))
            {
                Debug.LogWarningFormat("AssetBundleFile NotFound : {0}", bundleName);
                GameObject obj1 = new GameObject();
                Image img1 = obj1.AddComponent<Image>();
                img1.sprite = Resources.Load<Sprite>("Textures/NotFondTexture/card_icon_404");
                RectTransform rect1 = obj1.GetComponent<RectTransform>();
                rect1.sizeDelta = new Vector2(360, 420);

                return obj1;
            }

            var resourceName = string.Format("card_bustup_{0:0000}", id);
            return GameObject.Instantiate(GetResource<GameObject>(bundleName, resourceName));
        }
        public Sprite GetCardCharacterImage(long id)
        {
            var bundleName = string.Format("card/image_{0:000000}", id);
            var loadPath = LoadAssetBundle(bundleName);
            if (string.IsNullOrEmpty(loadPath))
            {
                Debug.LogWarningFormat("AssetBundleFile NotFound : {0}", bundleName);
                return Resources.Load<Sprite>("Textures/NotFondTexture/card_icon_404");
            }

            var resourceName = string.Format("card_character_{0:0000}", id);
            return GetResource<Sprite>(bundleName, resourceName);
        }

        public Sprite GetCardFullSizeImage(long id)
        {
            var bundleName = string.Format("card/image_{0:000000}", id);
            var loadPath = LoadAssetBundle(bundleName);
            if (string.IsNullOrEmpty(loadPath))
            {
                Debug.LogWarningFormat("AssetBundleFile NotFound : {0}", bundleName);
                return Resources.Load<Sprite>("Textures/NotFondTexture/card_icon_404");
            }

            var resourceName = string.Format("card_image_{0:0000}", id);
            return GetResource<Sprite>(bundleName, resourceName);
        }

        public GameObject GetCharacterModel(long id)
        {
            // Uses two-digit padding, so id 3 gives "battle/model_03". Every model bundle is read
            // for an asset named "CharacterModel". A missing bundle returns null here rather than
            // a placeholder.
            var bundleName = string.Format("battle/model_{0:00}", id);
            var loadPath = LoadAssetBundle(bundleName);
            if (string.IsNullOrEmpty(loadPath))
            {
                Debug.LogWarningFormat("AssetBundleFile NotFound : {0}", bundleName);
                return null;
            }

            var resourceName = "CharacterModel";
            return GetResource<GameObject>(bundleName, resourceName);
        }

        public Sprite GetNaviCharacterImage(NavigatorTextureContainer.NAVI_CATEGORY category)
        {
            // Served by NavigatorTextureContainer rather than by the bundles.
            return NavigatorTextureContainer.GetNaviCharacterImage(category);
        }

        public Sprite GetSDCharacterImage(long id)
        {
            // sdImages is checked first, so each id reaches Resources.Load once until the cache is
            // cleared.
            Sprite sprite;
            if (sdImages.TryGetValue(id, out sprite))
            {
                return sprite;
            }

            // The file name is the two-digit id, then the short name from SDCharacterName, then
            // "_sd_01". For example, id 5 with a short name X gives "05X_sd_01".
            var fileName = string.Format("{0:00}{1}_sd_01", id, SDCharacterName.GetCharacterShortName(id));
            sprite = Resources.Load<Sprite>("Textures/SDCharacter/" + fileName);
            // Add is reached only on a cache miss, so the key cannot already be present. The
            // result is stored even when it is null.
            sdImages.Add(id, sprite);
            return sprite;
        }

        public Sprite GetEnemyCutinImage(long enemyTypeId)
        {
            // The suffix from BattleConstants is appended to the bundle name only. The sprite name
            // is just the four-digit id, so 42 gives "0042".
            var bundleName = string.Format("battle/enemy_{0:0000}", enemyTypeId) + BattleConstants.ResourceSuffix();
            var loadPath = LoadAssetBundle(bundleName);
            if (string.IsNullOrEmpty(loadPath))
            {
                Debug.LogWarningFormat("AssetBundleFile NotFound : {0}", bundleName);
                return Resources.Load<Sprite>("Textures/NotFondTexture/card_icon_404");
            }

            var resourceName = string.Format("{0:0000}", enemyTypeId);
            return GetResource<Sprite>(bundleName, resourceName);
        }

        public Sprite GetGachaBannerImage(long id)
        {
            // Banner bundles and sprites pad to eight digits: id 123 gives "banner/gacha_00000123"
            // and "gacha_00000123".
            var bundleName = string.Format("banner/gacha_{0:00000000}", id);
            var loadPath = LoadAssetBundle(bundleName);
            if (string.IsNullOrEmpty(loadPath))
            {
                Debug.LogWarningFormat("AssetBundleFile NotFound : {0}", bundleName);
                return Resources.Load<Sprite>("Textures/NotFondTexture/card_icon_404");
            }

            var resourceName = string.Format("gacha_{0:00000000}", id);
            return GetResource<Sprite>(bundleName, resourceName);
        }

        public Sprite GetEventBannerImage(long id)
        {
            // Same eight-digit scheme with the "event_" prefix.
            var bundleName = string.Format("banner/event_{0:00000000}", id);
            var loadPath = LoadAssetBundle(bundleName);
            if (string.IsNullOrEmpty(loadPath))
            {
                Debug.LogWarningFormat("AssetBundleFile NotFound : {0}", bundleName);
                return Resources.Load<Sprite>("Textures/NotFondTexture/card_icon_404");
            }

            var resourceName = string.Format("event_{0:00000000}", id);
            return GetResource<Sprite>(bundleName, resourceName);
        }

        public Sprite GetStoryBackgroundImage(long id)
        {
            // Four-digit padding, as in "ui/story_bg_0001" and "story_bg_0001" for id 1.
            var bundleName = string.Format("ui/story_bg_{0:0000}", id);
            var loadPath = LoadAssetBundle(bundleName);
            if (string.IsNullOrEmpty(loadPath))
            {
                Debug.LogWarningFormat("AssetBundleFile NotFound : {0}", bundleName);
                return Resources.Load<Sprite>("Textures/NotFondTexture/card_icon_404");
            }

            var resourceName = string.Format("story_bg_{0:0000}", id);
            return GetResource<Sprite>(bundleName, resourceName);
        }

        public Sprite GetTutorialImage(long id)
        {
            // For id 1, bundle "tutorial/0001" is read for sprite "tutorial_0001".
            var bundleName = string.Format("tutorial/{0:0000}", id);
            var loadPath = LoadAssetBundle(bundleName);
            if (string.IsNullOrEmpty(loadPath))
            {
                Debug.LogWarningFormat("AssetBundleFile NotFound : {0}", bundleName);
                return Resources.Load<Sprite>("Textures/NotFondTexture/card_icon_404");
            }

            var resourceName = string.Format("tutorial_{0:0000}", id);
            return GetResource<Sprite>(bundleName, resourceName);
        }

        #endregion

        #region CONST

        /// <summary>
        /// Passed as a string to the DownloadManager's Setup in the lazy getter, so every bundle
        /// this class loads goes through a manager set up for this one resource type.
        /// </summary>
        public static readonly ResourceType RESOURCE_TYPE = ResourceType.ASSET_QUALITY;

        #endregion
    }
}
