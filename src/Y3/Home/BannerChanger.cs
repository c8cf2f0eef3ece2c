using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Y3.Scene;
using biscuit.Utils;

namespace Y3.Home
{
    /// <summary>
    /// The home screen's banners, changing by themselves; a tap on the banner opens the screen it names
    /// (its transition_screen_kind, as ScenePathList reads it) or else its web page.
    /// </summary>
    public class BannerChanger : Utils.BaseImageChanger
    {
        [SerializeField]
        Button bannerButton;

        BannerEntity data;

        void Awake()
        {
            bannerButton.onClick.AddListener(Open);
        }

        public void SetData(BannerEntity data)
        {
            this.data = data;
            SetImages(data.banners.Select(b => SingletonMonoBehaviour<GameResourceManager>.Instance.GetEventBannerImage(b.image_id)).ToList());
        }

        void Open()
        {
            if (data == null || currentIndex >= data.banners.Count) return;
            var banner = data.banners[currentIndex];
            var info = ScenePathList.GetSceneInfo(banner.transition_screen_kind);
            if (!string.IsNullOrEmpty(info.scenePath)) SceneTransfer.LoadSceneAdditive(info.scenePath, null, info.sceneParam);
            else if (!string.IsNullOrEmpty(banner.transition_url)) Application.OpenURL(banner.transition_url);
        }
    }
}
