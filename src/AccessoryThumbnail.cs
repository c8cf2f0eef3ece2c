/*
 * Shows one accessory as a thumbnail. SetData sets the id and then the master-data visuals:
 * element icon, rarity frame and background, and the cropped image. It also sets the level text
 * and the potential bar. The bar's full width is read from the prefab once, and each call animates
 * the fill from zero to the share of that width given by current over max. SetDisplayMode hides or
 * shows parts of the thumbnail for each screen that uses it. The two subjects report each SetData
 * call to subscribers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.Utils;
using Y3;
using DG.Tweening;
using Y3.View.Thumb;
using UniRx;
using biscuit.Utils;
using DRAVILOR.View.Thumb;

public class AccessoryThumbnail : BaseThumb<AccessoryData>
{
    public long AccessoryId { get; set; }
    public int Potential { get; private set; }
    public int MaxPotential { get; private set; }

    public const string prefabPath = "Layouts/Prefabs/Accessory/AccessoryThumbnail";

    [SerializeField] RectTransform lvContainer;
    [SerializeField] Text lvTxt;
    [SerializeField] Text lvMaxTxt;

    [SerializeField] RectTransform potentialContainer;
    [SerializeField] Text potentialTxt;
    [SerializeField] Image fill;
    [SerializeField] Sprite[] elementIcons;
    [SerializeField] Image elementIcon;
    [SerializeField] Sprite[] frameImgs;
    [SerializeField] Image frameImg;
    [SerializeField] Sprite[] bgImgs;
    [SerializeField] Image bgImg;

    [SerializeField] Transform enhanceIcon;
    [SerializeField] GameObject enhanceUp1;
    [SerializeField] GameObject enhanceUp2;
    [SerializeField] Transform stanby;
    [SerializeField] GameObject grayOutImage;
    [SerializeField] Image removeIcon;
    [SerializeField] RectTransform basePSD;
    [SerializeField] Image icon;

    /// <summary>
    /// Remembered so SetHighResolutionImage can load the larger image for the same accessory.
    /// </summary>
    long imageId;

    /// <summary>
    /// Full size of the potential bar, taken from the prefab on first use.
    /// </summary>
    Vector2? fillFullSize;

    /// <summary>
    /// Lets Awake skip its own Reset when Reset has already run on this instance.
    /// </summary>
    bool isReseted = false;

    #region EventObservers

    protected Subject<AccessoryData> onSetData = new Subject<AccessoryData>();
    protected Subject<MasterAccessoryData> onSetMasterData = new Subject<MasterAccessoryData>();

    public IObservable<AccessoryData> OnSetData()
    {
        // AddTo ties the subject's disposal to this component's lifetime.
        onSetData.AddTo(this);
        return onSetData.AsObservable();
    }

    public IObservable<MasterAccessoryData> OnSetMasterData()
    {
        onSetMasterData.AddTo(this);
        return onSetMasterData.AsObservable();
    }

    #endregion

    void Awake()
    {
        if (!isReseted) Reset();
    }

    /// <summary>
    /// The values are List 0, Gacha 2, Shop 3, HideBarAndAnimation 4, Profile 5, ShopComfirm 6 and
    /// Friend 7. Evolution shares 4, so SetDisplayMode handles it exactly like HideBarAndAnimation.
    /// </summary>
    public enum DisplayMode
    {
        List,
        Gacha = 2,
        Shop,
        HideBarAndAnimation,
        Evolution = HideBarAndAnimation,
        Profile,
        ShopComfirm,
        Friend,
    }

    public static AccessoryThumbnail Create(Transform parent, bool worldPositionStays = false)
    {
        // The prefab is loaded from Resources on every call.
        var prefab = Resources.Load<AccessoryThumbnail>(prefabPath);
        return Instantiate(prefab, parent, worldPositionStays);
    }

    public override void Reset()
    {
        isReseted = true;
        stanby.gameObject.SetActive(false);
        enhanceIcon.gameObject.SetActive(false);
        SetGrayOut(false);
        lvMaxTxt.text = potentialTxt.text = lvTxt.text = string.Empty;
        potentialContainer.gameObject.SetActive(false);
    }

    public override void SetData(AccessoryData data)
    {
        // A null entry shows the remove icon in place of the accessory and sets the id to -1.
        if (data == null)
        {
            AccessoryId = -1;
            basePSD.gameObject.SetActive(false);
            removeIcon.gameObject.SetActive(true);
            return;
        }
        AccessoryId = data.id;

        var master = data.MasterData();
        SetData(master);
        // When the data's own id is -1, the level text is left as it was and only the potential is
        // set.
        if (AccessoryId != -1)
        {
            lvTxt.text = "Lv" + data.level;
            lvMaxTxt.gameObject.SetActive(data.level >= master.max_level);
            SetPotential(data.quantity, data.next_quantity);
        }
        else
        {
            potentialTxt.text = string.Empty;
            SetPotential(data.quantity, data.next_quantity);
        }
        
        onSetData.OnNext(data);
    }

    public void SetData(MasterAccessoryData m)
    {
        basePSD.gameObject.SetActive(true);
        removeIcon.gameObject.SetActive(false);
        // Both indexes must fall inside the serialized sprite arrays.
        elementIcon.sprite = elementIcons[m.IndexElement()];
        frameImg.sprite = frameImgs[m.IndexRarity()];
        bgImg.sprite = bgImgs[m.IndexRarity()];
        SetImage(m.unique_id);
        onSetMasterData.OnNext(m);
    }

    /// <param name="current">現在本人が保有している数</param>
    /// <param name="max">強化アイテムに設定された最大強化可能ポテンシャル値</param>
    public void SetPotential(int previous, int current, int max)
    {
        potentialContainer.gameObject.SetActive(true);
        if (previous == current)
        {
            potentialTxt.text = string.Format("{0}/{1}", current, max);
        }
        else
        {
            Potential = current;
            MaxPotential = max;
        }
    }

    /// <param name="current">現在本人が保有している数</param>
    /// <param name="max">強化アイテムに設定された最大強化可能ポテンシャル値</param>
    void SetPotential(int current, int max)
    {
        Potential = current;
        MaxPotential = max;
        potentialContainer.gameObject.SetActive(true);
        // A max of zero or less is shown as "-", for example "3/-".
        var maxStr = max <= 0 ? "-" : max.ToString();
        potentialTxt.text = string.Format("{0}/{1}", current, maxStr);
        // The first call records the prefab's full fill size. Every later width is computed from
        // this value, not from the current size.
        if (fillFullSize == null) fillFullSize = fill.rectTransform.sizeDelta;
        // Stops any running resize so it cannot overwrite the new target.
        fill.rectTransform.DOKill();
        var size = fillFullSize.Value;
        try
        {
            if (max > 0)
            {
                fill.color = ColorPreset.Yellow;
                // For example, with current 3, max 5 and a full width of 200, per is 0.6 and the
                // bar grows from 0 to 120 over 0.5 seconds. With current 7 the ratio is capped at
                // 1, so the width is 200.
                var per= Mathf.Min((float)current / max , 1);
                // The fill is scaled from its full width, so running this again gives the same result.
                size.x = size.x * per;
                fill.rectTransform.sizeDelta = new Vector2(0, size.y);
                fill.rectTransform.DOSizeDelta(size, 0.5f);
                // The enhance icon shows once the held amount reaches max.
                enhanceIcon.gameObject.SetActive(current >= max);
            }
            else
            {
                Debug.Log(size);
                // With no usable max, the bar is shown full width in pink and is not animated.
                fill.color = ColorPreset.Pink;
                fill.rectTransform.sizeDelta = size;
                enhanceIcon.gameObject.SetActive(false);
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning(e);
            // On any exception the bar is collapsed to zero width and the enhance icon is hidden.
            fill.rectTransform.sizeDelta = new Vector2(0, size.y);
            enhanceIcon.gameObject.SetActive(false);
        }
    }

    void SetImage(long id)
    {
        imageId = id;
        icon.enabled = true;
        icon.sprite = GameResourceManager.Instance.GetAccessoryCropedImage(id);
    }

    public void SetHighResolutionImage()
    {
        // Children under the icon are destroyed first, and the sprite is cleared and disabled, so
        // the loaded icon is placed under the transform instead of beside the old image.
        foreach(Transform child in icon.transform)
        {
            Destroy(child.gameObject);
        }
        icon.enabled = false;
        icon.sprite = null;
        GameResourceManager.Instance.GetAccessoryIcon(imageId, icon.transform as RectTransform);
    }

    public void SetGrayOut(bool boo)
    {
        grayOutImage.SetActive(boo);
    }

    /// <summary>
    /// Shows the standby mark and grays out together. The return value is the constant false, not
    /// the new state.
    /// </summary>
    public bool SetCurrentyInUsed(bool selected)
    {
        stanby.gameObject.SetActive(selected);
        SetGrayOut(selected);
        return false;
    }

    public bool GetCurrentlyInUsed()
    {
        // Reads the gray-out object, so SetGrayOut(true) on its own also makes this report true.
        return grayOutImage.gameObject.activeSelf;
    }

    public void SetDisplayMode(DisplayMode mode)
    {
        // List only turns the level container on and leaves the other parts as they were.
        switch (mode)
        {
            case DisplayMode.List:
                lvContainer.gameObject.SetActive(true);
                break;
            case DisplayMode.Gacha:
                lvContainer.gameObject.SetActive(true);
                enhanceUp1.SetActive(false);
                enhanceUp2.SetActive(false);
                break;
            case DisplayMode.HideBarAndAnimation:
                lvContainer.gameObject.SetActive(false);
                enhanceIcon.gameObject.SetActive(false);
                break;
            case DisplayMode.Profile:
                lvContainer.gameObject.SetActive(false);
                enhanceIcon.gameObject.SetActive(false);
                stanby.gameObject.SetActive(false);
                potentialContainer.gameObject.SetActive(false);
                break;
            case DisplayMode.Shop:
                lvContainer.gameObject.SetActive(false);
                stanby.gameObject.SetActive(false);
                enhanceIcon.gameObject.SetActive(false);
                break;
            case DisplayMode.ShopComfirm:
                lvContainer.gameObject.SetActive(false);
                stanby.gameObject.SetActive(false);
                potentialContainer.gameObject.SetActive(false);
                enhanceIcon.gameObject.SetActive(false);
                break;
            case DisplayMode.Friend:
                lvContainer.gameObject.SetActive(true);
                stanby.gameObject.SetActive(false);
                potentialContainer.gameObject.SetActive(false);
                enhanceIcon.gameObject.SetActive(false);
                break;
        }
    }

    public void UpdateBottomText(AccessoryThumbnailListController.AccessorySortType type = AccessoryThumbnailListController.AccessorySortType.Level)
    {
        // Values are read from DataStore by AccessoryId, not from the data last given to SetData.
        // When there is no entry, the text is left unchanged.
        var data = DataStore.GetAccessoryData(AccessoryId);
        if (data == null) return;
        switch (type)
        {
            default:
                lvTxt.text = "Lv " + data.level;
                break;
            case AccessoryThumbnailListController.AccessorySortType.Level:
                lvTxt.text = "Lv " + data.level;
                break;
            case AccessoryThumbnailListController.AccessorySortType.Atk:
                lvTxt.text = data.attack.ToString();
                break;
            case AccessoryThumbnailListController.AccessorySortType.Cost:
                lvTxt.text = data.cost.ToString();
                break;
            case AccessoryThumbnailListController.AccessorySortType.HP:
                lvTxt.text = data.hit_point.ToString();
                break;
        }
    }
}
