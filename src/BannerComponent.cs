/*
 * Fills a chapter banner from a ChapterData: the stamina bar, the banner sprite, the
 * remaining-time label and the reprint marker. Setup sets the visibility of each toggled element
 * on every call, so a reused banner drops the state of the previous chapter.
 */
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using Y3.Data;
using Y3.Entities;
using Y3.Scene;
using Y3.Utils;
using DG.Tweening;
using UnityEngine.UI;
using Y3.Sound;

/// <summary>
/// バナーコンポーネント.
/// </summary>
public class BannerComponent : MonoBehaviour
{
    [SerializeField, Tooltip("捧げものスタミナ")]
    SpecialStaminaBar staminaBar;

    [SerializeField, Tooltip("バナー")] 
    Image bannerImage;

    [SerializeField, Tooltip("残り日数ベース")]
    GameObject leftTimeBase;

    [SerializeField, Tooltip("残り日数")]
    Text leftTimeText;

    [SerializeField, Tooltip("再配布表示ベース")]
    public GameObject reprintBase;

    [SerializeField, Tooltip("バナーへのボタン")] 
    Button button;

    public Button Button
    {
        get { return button; }
        private set { button = value; }
    }

    /// <summary>
    /// The stamina bar is hidden first, and only event_type 1 turns it back on and sets it up.
    /// </summary>
    public void Setup(ChapterData data)
    {
        staminaBar.gameObject.SetActive(false);

        if (data.MasterData().event_type == 1)
        {
            staminaBar.gameObject.SetActive(true);

            staminaBar.Setup(data);
        }

        // The sprite is looked up by image_id on the StorySceneController that owns this object's
        // scene.
        if (bannerImage)
        {
            var controller = SceneTransfer.GetSceneRootController<StorySceneController>(gameObject.scene);
            bannerImage.sprite = controller.GetSprite(data.MasterData().image_id);
        }

        // 有効期限が設定されていない場合は無効化する
        ConvertUtil.SetActiveExt(leftTimeBase, data.end_at != 0);
        // activeSelf is read back after SetActiveExt, so the time text is built only when end_at
        // is nonzero.
        if (leftTimeBase.activeSelf)
        {
            ConvertUtil.SetText(leftTimeText , "あと" + TimeUtil.ConvertFuzzyRemainingTime((int)data.end_at, null, null, "F08300FF"));
        }

        // Hidden on every Setup; nothing in this method shows it, but the field is public.
        reprintBase.SetActive(false);
    }
}
