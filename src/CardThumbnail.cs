/*
 * Drives a card thumbnail prefab that is loaded from Resources and instantiated by Create.
 * SetData(CardData) first calls Reset to hide every badge. An empty or invalid card then gets the
 * removal state. Otherwise CommonProcess fills the master-derived art, element, frame and rarity
 * backgrounds, then the instance level, potential and evolution stars are filled in, and onSetData
 * subscribers are notified. SetDisplayMode, SetEvolutionState and UpdateBottomText are meant to
 * run after SetData and adjust that state; UpdateBottomText re-reads the card from DataStore using
 * the CardId stored there.
 */
using System.Linq;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Y3;
using Y3.Data;
using Y3.Utils;
using Y3.View.Thumb;
using DRAVILOR.View.Thumb;

public class CardThumbnail : BaseThumb<CardData>
{
    public const string prefabPath = "Layouts/Prefabs/Card/CardThumbnail";
    /// <summary>
    /// Emits the card after SetData(CardData) has finished updating the visuals; empty or invalid
    /// data never emits.
    /// </summary>
    protected Subject<CardData> onSetData = new Subject<CardData>();

    [SerializeField] private Image mainImage;
    [SerializeField] private Text  potential;
    [SerializeField] private Image bg;
    [SerializeField] private Text  lv;
    [SerializeField] private Text  lvMax;
    [SerializeField] private Image currentlyInUseIcon;
    [SerializeField] private Image[] evoltionIcons;
    [SerializeField] private Image[] evoltionBgs;
    [SerializeField] private Sprite[] elementIcons;
    [SerializeField] private Image    elementIcon;
    [SerializeField] private Sprite[] frameImgs;
    [SerializeField] private Image    frameImg;
    [SerializeField] private Text     distanceTxt;
    [SerializeField] private Transform upIcon;
    [SerializeField] private Image     removeIcon;
    // スロット未設定であることを示す
    [SerializeField] private Image     unitNotSetIcon;
    [SerializeField] private RectTransform basePSD;
    [SerializeField] private GameObject grayOutImage;

    /// <summary>
    /// Looked up on first SetData(CardData) call and reused afterwards; SetAvailable depends on it
    /// being assigned there first.
    /// </summary>
    private Selectable selectable;

    public static CardThumbnail Create(Transform parent, bool worldPositionStays = false)
    {
        CardThumbnail res = Resources.Load<CardThumbnail>(prefabPath);
        return Instantiate(res, parent, worldPositionStays);
    }

    public IObservable<CardData> OnSetData()
    {
        return onSetData.AsObservable();
    }

    public Image MainImage
    {
        get
        {
            return mainImage;
        }
    }

    public object Slot { get; set; }
    public long CardId { get; private set; }
    public long MasterCardId { get; private set; }

    #region ステータス更新

    /// <summary>
    /// Shows a silhouette by blacking out the main image after a full Reset.
    /// </summary>
    public void SetUnknown(bool isSizeL = true)
    {
        Reset();
        upIcon.gameObject.SetActive(false);
        mainImage.color = Color.black;
    }

    public override void Reset()
    {
        // All stops at the first false, so the lambda returns true to make it visit every element.
        evoltionIcons.All(arg =>
                          {
                              arg.gameObject.SetActive(false);
                              return true;
                          });
        evoltionBgs.All(arg =>
                        {
                            arg.gameObject.SetActive(false);
                            return true;
                        });

        // Every update path starts from this baseline; callers that show a card turn
        // unitNotSetIcon back off right after.
        unitNotSetIcon.gameObject.SetActive(true);
        currentlyInUseIcon.gameObject.SetActive(false);
        lv.gameObject.SetActive(false);
        lvMax.gameObject.SetActive(false);
        potential.gameObject.SetActive(false);
        upIcon.gameObject.SetActive(false);
        removeIcon.gameObject.SetActive(false);
        basePSD.gameObject.SetActive(true);
        mainImage.color = Color.white;

        UpdateLeaderIcon(false);
    }

    public void UpdateLeaderIcon(bool leadership)
    {
    }

    #region SetDatas
    public override void SetData(CardData data)
    {
        Reset();
        unitNotSetIcon.gameObject.SetActive(false);

        // A null card or a master_id of 0 or less is an empty slot: CardId becomes -1, the card
        // body hides and only the remove icon shows.
        if (data == null || data.master_id <= 0)
        {
            CardId = -1;
            basePSD.gameObject.SetActive(false);
            removeIcon.gameObject.SetActive(true);
            return;
        }

        CardId = data.id;

        MasterCardData master = data.MasterData();

        CommonProcess(master);

        // 潜在解放
        potential.gameObject.SetActive(true);
        potential.text = data.PotentialDisplayName();
        // レベル
        lv.gameObject.SetActive(true);
        lv.text = "Lv " + data.level;
        // レベル最大
        lvMax.gameObject.SetActive(data.level >= master.max_level);
        // 進化済 ☆
        int num = Mathf.Min(data.evolution_level - 1, evoltionIcons.Length);
        for (int i = 0; i < num; i++)
        {
            evoltionIcons[i].gameObject.SetActive(true);
        }

        if (selectable == null)
        {
            selectable = GetComponent<Selectable>();
        }
        // Points the Selectable's transition effects at the background image.
        selectable.targetGraphic = bg;

        onSetData.OnNext(data);
    }

    public void UpdateBottomText(CardThumbListController.SortType type = CardThumbListController.SortType.Level)
    {
        CardData cardData;
        // A CardId with no entry in DataStore leaves cardData null and the text unchanged.
        DataStore.CardData.TryGetValue(CardId, out cardData);
        if (cardData == null)
            return;

        // Reuses the level label to show whichever stat the list is sorted by; unknown sort types
        // fall back to the level text.
        switch (type)
        {
            case CardThumbListController.SortType.Level:
                lv.text = "Lv " + cardData.level;
                break;
            case CardThumbListController.SortType.Attack:
                lv.text = cardData.attack.ToString();
                break;
            case CardThumbListController.SortType.Cost:
                lv.text = cardData.cost.ToString();
                break;
            case CardThumbListController.SortType.Critical:
                lv.text = cardData.CriticalDisplayName();
                break;
            case CardThumbListController.SortType.Weight:
                lv.text = cardData.WeightDisplayName();
                break;
            case CardThumbListController.SortType.Speed:
                lv.text = cardData.AgilityDisplayName();
                break;
            case CardThumbListController.SortType.SP:
                lv.text = cardData.support_point.ToString();
                break;
            case CardThumbListController.SortType.Hp:
                lv.text = cardData.hit_point.ToString();
                break;
            default:
                lv.text = "Lv " + cardData.level;
                break;
        }
    }

    private void CommonProcess(MasterCardData m)
    {
        MasterCardId = m.id;

        // A failed icon lookup is logged with the master data and leaves the previous sprite in
        // place.
        try
        {
            mainImage.sprite = GameResourceManager.Instance.GetCardIcon(m.image_id);
        }
        catch
        {
            Debug.Log(m);
        }

        // elementIcons and frameImgs must have an entry for every index these methods return.
        elementIcon.sprite = elementIcons[m.IndexElement()];
        frameImg.sprite = frameImgs[m.IndexRarity()];
        // Shows only the first character of the attack name, so the name must be non-empty.
        distanceTxt.text = m.GetAttackName().Substring(0, 1);
        // Needs at least four background entries; rarity index 2, for example, shows backgrounds 0
        // to 2 and hides 3.
        evoltionBgs[0].gameObject.SetActive(true);
        evoltionBgs[1].gameObject.SetActive(m.IndexRarity() >= 1);
        evoltionBgs[2].gameObject.SetActive(m.IndexRarity() >= 2);
        evoltionBgs[3].gameObject.SetActive(m.IndexRarity() >= 3);
    }

    /// <summary>
    /// Shows master data only; level, potential and stars stay hidden from Reset, and CardId is not
    /// changed.
    /// </summary>
    public void SetData(MasterCardData m)
    {
        Reset();
        unitNotSetIcon.gameObject.SetActive(false);

        CommonProcess(m);
    }

    public void SetEvolutionState(EvolutionState state)
    {
        // Only AvailableAttention keeps the thumbnail interactable and adds the up arrow;
        // Available and Unavailable both disable and gray it, and other states change nothing.
        switch (state)
        {
            case EvolutionState.Available:
            case EvolutionState.Unavailable:
                SetAvailable(false);
                break;
            case EvolutionState.AvailableAttention:
                SetAvailable(true);
                upIcon.gameObject.SetActive(true);
                break;
        }
    }

    private void SetAvailable(bool available)
    {
        selectable.interactable = available;
        SetGrayOut(!available);
    }

    public void SetDisplayMode(DisplayMode mode)
    {
        // Evolution and Tutorial fall through with no change; List re-shows the level label but
        // leaves lvMax as SetData set it.
        switch (mode)
        {
            case DisplayMode.List:
                lv.gameObject.SetActive(true);
                break;
            case DisplayMode.Enhancement:
                lv.gameObject.SetActive(false);
                lvMax.gameObject.SetActive(false);
                break;
            case DisplayMode.Gacha:
                lv.gameObject.SetActive(false);
                lvMax.gameObject.SetActive(false);
                break;
            case DisplayMode.Shop:
                lv.gameObject.SetActive(false);
                lvMax.gameObject.SetActive(false);
                potential.gameObject.SetActive(false);
                break;
        }
    }

    public bool SetCurrentyInUsed(bool selected)
    {
        // Grays the remove icon while the card is in use.
        if (removeIcon != null)
        {
            removeIcon.color = selected ? Color.grey : Color.white;
        }
        currentlyInUseIcon.SetActiveExt(selected);
        return false;
    }

    public bool GetCurrentlyInUsed()
    {
        return grayOutImage.gameObject.activeSelf;
    }

    public bool GetCurrentlyInParty()
    {
        return currentlyInUseIcon.gameObject.activeSelf;
    }

    public void SetGrayOut(bool active)
    {
        grayOutImage.SetActive(active);
    }

    /// <summary>
    /// Lights the first num stars and hides the rest, e.g. num 2 shows icons 0 and 1; num at or
    /// above the length shows all.
    /// </summary>
    public void SetEvolutionIcons(int num)
    {
        for (int i = 0; i < evoltionIcons.Length; i++)
        {
            evoltionIcons[i].gameObject.SetActive(i < num);
        }
    }

    public void SetEvolutionBgs(bool active)
    {
        foreach (var evolutionBg in evoltionBgs)
        {
            evolutionBg.gameObject.SetActive(active);
        }
    }
    #endregion
    #endregion

    /// <summary>
    /// List through Gacha take 0 to 4, while Tutorial is set to 100.
    /// </summary>
    public enum DisplayMode
    {
        List,
        Enhancement,
        Evolution,
        Shop,
        Gacha,
        Tutorial = 100
    }
}
