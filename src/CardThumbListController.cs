/*
 * Shows a grid of card thumbnails and a settings modal for choosing an element filter, a range
 * filter and a sort key. SetData stores the cards and resets those choices. It also builds the
 * modal and renders through SetThumbnail. SetThumbnail copies the list, sorts and filters it, and
 * records the result in SortedData without its null entry. It then has the base class build
 * thumbnails and decorates each one by DisplayMode. The modal's callbacks change the choices live:
 * OnSuccess re-renders, and OnCancel restores the values snapshotted when the modal opened.
 * Refresh reloads each card from DataStore by ID and renders again.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using UniRx;

using Y3.Data;
using Y3.Sound;
using Y3.Utils;
using Y3.View.Thumb;
using DRAVILOR.View.Thumb;

public class CardThumbListController : BaseThumbnailListController<CardData> {
	/// <summary>
	/// Sort keys offered in the modal; every value needs a key in sortLabels, because SetData,
	/// OnSuccess and SettingView.InsertSortItem all index that dictionary by these values.
	/// </summary>
	public enum SortType {
		Level,
        Exp,
        Rarity,
        Potential,
        SP,
        Cost,
        Hp,
        Attack,
        Weight,
        Speed,
        Critical,
		DateRecieved
	}

    public enum DetailType
    {
        Normal,
        Enhancement,
    }

	[SerializeField]
	private CardThumbnail thumbnailPrefab = null;

	private BaseDetailView detailPrefab;

	/// <summary>
	/// Current filter and sort choices; SetData resets them to these same defaults, and the modal's
	/// button callbacks write them as the user taps.
	/// </summary>
	private Element attributeType = Element.All;
    private Range rangeType = Range.All;
	private SortType sortType = SortType.Rarity;

    /// <summary>
    /// When true, SetData keeps the view's own cell rect and spacing instead of the rect and
    /// spacing fields below.
    /// </summary>
    [SerializeField]
    private bool ignoreHardcoding = false; // デッキでは、ハードコーディングせず調整したいのでスイッチを用意

	/// <summary>
	/// SettingView.InsertSortItem looks up every Range enum value here, so each value needs a key
	/// or the lookup throws.
	/// </summary>
	Dictionary<Range, TextData.IDs> rangeLabels = new Dictionary<Range, TextData.IDs>() {
		{Range.All, TextData.IDs.All},
        {Range.Near, TextData.IDs.Deck_Sort_Near},
        {Range.Middle, TextData.IDs.Deck_Sort_Middle},
        {Range.Far, TextData.IDs.Deck_Sort_Far}
	};

	Dictionary<SortType, TextData.IDs> sortLabels = new Dictionary<SortType, TextData.IDs>() {
		{SortType.Level, TextData.IDs.Level},
        {SortType.Exp, TextData.IDs.ExpPt},
        {SortType.Rarity, TextData.IDs.Rarity},
        {SortType.Potential, TextData.IDs.Potential},
        {SortType.SP, TextData.IDs.Deck_Label_SP},
        {SortType.Cost, TextData.IDs.Deck_Label_Cost},
        {SortType.Hp, TextData.IDs.Deck_Label_HP},
        {SortType.Attack, TextData.IDs.Deck_Label_ATK},
        {SortType.Weight, TextData.IDs.Deck_Label_Funbari},
        {SortType.Speed, TextData.IDs.Deck_Label_Speed},
        {SortType.Critical, TextData.IDs.Deck_Label_Crit},
        {SortType.DateRecieved, TextData.IDs.Deck_Label_DateRecieved}
	};

    /// <summary>
    /// Sorted and filtered cards from the last render, without the null entry and before the
    /// evolution filter; exposed through SortedData.
    /// </summary>
    private List<CardData> sortedData = new List<CardData>();

    /// <summary>
    /// Fixed cell layout applied by SetData unless ignoreHardcoding is set.
    /// </summary>
    protected Vector2 spacing = new Vector2(8f, 40f);
    protected Rect rect = new Rect(-89f, 102f, 178f, 204f);

    public CardThumbnail.DisplayMode DisplayMode { get; set; }
    public long TutorialSelectId { get; set; }

    void Start() {
    }

    public List<CardData> Data {
        get { return this.data; }
    }

    public List<CardData> SortedData {
        get { return this.sortedData; }
    }

	public virtual void SetData(List<CardData> models) {
		string.Format("{0}<size = 32>/ {1} </ size>", models.Count, models.Count);
		if( ignoreHardcoding ) {
			view.SetLayout(view.Col, view.Row, view.Offset, view.CellRect, view.Spacing, view.Padding);
		} else {
			view.SetLayout(view.Col, view.Row, view.Offset, this.rect, this.spacing, view.Padding);
		}

        this.data = models;

        // Every call starts from no filter and rarity order, dropping any choices made for the
        // previous data.
        this.attributeType = Element.All;
        this.rangeType = Range.All;
        this.sortType = SortType.Rarity;

        view.SetMenu();
        SetThumbnail(data, thumbnailPrefab);

		view.SetOpenListDetailViewButtonText( sortLabels[sortType] );
        // Snapshots restored by OnCancel; OnInit retakes them on each opening, so a cancel returns
        // to the state at that opening, not the state at SetData.
        var currentsortType = sortType;
        var currentattributeType = attributeType;
        var currentrangeType = rangeType;

        view.settingView = new ModalObject(view.settingViewPrebfab.GetComponent<ModalComponent>())
            .OnInit((component, OnSuccess, OnFailure) => {
                currentsortType = sortType;
                currentattributeType = attributeType;
                currentrangeType = rangeType;
                // The groups are rebuilt on every opening; Clear destroys the groups from the
                // previous opening first.
                var settingView = component["base"].FetchComponent<SettingView>();
                settingView.Clear();

                // The callback only changes the field, so nothing is re-rendered until OnSuccess.
                settingView.InsertSortItem(
                    ConvertUtil.ConvertToString(TextData.IDs.Element),
                    SettingView.FilterButton,
                    SettingView.FilterColumn,
                    (Element t) => { attributeType = t; },
                    attributeType,
                    ConstsSettings.displayNames
                );

                settingView.InsertSortItem(
                    ConvertUtil.ConvertToString(TextData.IDs.Deck_Label_RangeType),
                    SettingView.FilterButton,
                    SettingView.FilterColumn,
                    (Range t) => { rangeType = t; },
                    rangeType,
                    rangeLabels
                );

                settingView.InsertSortItem(
                    ConvertUtil.ConvertToString(TextData.IDs.DisplayOrder),
                    SettingView.SortButton,
                    SettingView.SortColumn,
                    (SortType t) => { sortType = t; },
                    sortType,
                    sortLabels
                );
            })
            .OnSuccess((component) => {
                // Re-renders from the unsorted data with the choices the callbacks wrote, then
                // shows the new sort key on the button.
                SetThumbnail(this.data, thumbnailPrefab);
                view.SetOpenListDetailViewButtonText( sortLabels[sortType] );
            })
            .OnCancel(() => {
                sortType = currentsortType;
                attributeType = currentattributeType;
                rangeType = currentrangeType;
            });
	}

    protected override List<BaseThumb<CardData>> SetThumbnail(List<CardData> models, BaseThumb<CardData> prefab) {
        // コピー作る
        var sort = new List<CardData>(models);

        // ソート
        this.SortData(ref sort, sortType);
        // Filters run after sorting, and RemoveAll keeps the relative order, so the result stays
        // sorted.
        this.FilterData(ref sort, attributeType);
        this.FilterRange(ref sort, rangeType);
        // SortData orders nulls before cards and both filters keep nulls, so a null is at the
        // front here; one null is left out of sortedData and put back at index 0.
        bool containsNull = sort.Contains(null);
        if(containsNull) {
            sort.Remove(null);
        }
        sortedData.Clear();
        sortedData.AddRange(sort);
        Debug.Log("sorted " + sortedData.Count());
        if(containsNull) {
            sort.Insert(0, null);
        }

        // In Evolution mode, cards whose evolution_level is above MasterData().IndexEvolution()
        // are also dropped; sortedData is already filled, so it still lists them.
        if( this.DisplayMode == CardThumbnail.DisplayMode.Evolution) {
            FilterEvolutionMax(ref sort);
        }
        // Each thumbnail's DataIndex indexes into the list passed here, which is why the loop
        // below reads sort[cardThum.DataIndex].
        var thumblist = base.SetThumbnail(sort, prefab);

        // footer塗装
        foreach( var thumb in thumblist ) {
            var cardThum = (CardThumbnail)thumb;
            cardThum.UpdateBottomText(this.sortType);
            // A thumbnail can get new data later, so the footer is redrawn on OnSetData with the
            // sort key current at that time; AddTo ends the subscription when the thumbnail is
            // destroyed.
            cardThum.OnSetData().Subscribe(obj2 => {
                cardThum.UpdateBottomText(this.sortType);
            }).AddTo(cardThum);


            switch (this.DisplayMode) {
                case CardThumbnail.DisplayMode.Evolution:
                    cardThum.SetEvolutionState(sort[cardThum.DataIndex].GetEvolutionState());
                    cardThum.OnSetData().Subscribe(obj2 => {
                        cardThum.SetEvolutionState(obj2.GetEvolutionState());
                    }).AddTo(cardThum);
                    break;
                case CardThumbnail.DisplayMode.Tutorial:
                    // Tutorial mode greys out every card whose master id differs from
                    // TutorialSelectId.
                    cardThum.SetGrayOut(!sort[cardThum.DataIndex].MasterData().id.Equals(this.TutorialSelectId));
                    break;
            }
        }
        return thumblist;
	}

    /// <summary>
    /// まとめてDataIDを使ってDataStoreオブジェクトからカードデータを再入手する。更新するタイミングで呼んでね
    /// </summary>
    public void Refresh() {
        // Replaces every card with the DataStore object for the same ID and keeps the order; the
        // render below reuses the current filter and sort choices.
        this.data = this.data.Select(arg => {
            return DataStore.CardData[arg.ID()];
        }).ToList();
        SetThumbnail(this.data, thumbnailPrefab);
    }

    /// <summary>
    /// Keeps nulls and any card whose evolution_level is at most its master's IndexEvolution().
    /// </summary>
    private void FilterEvolutionMax(ref List<CardData> list) {
        list.RemoveAll(
            arg => {
                return arg != null && arg.evolution_level > arg.MasterData().IndexEvolution();
            }
        );
        return;
    }

    /// <summary>
    /// The type argument is only checked against All; the predicate reads the attributeType field,
    /// which is the value SetThumbnail passes in.
    /// </summary>
    private void FilterData(ref List<CardData> list, Element type) {
        if (type == Element.All) {
            return;
        }

        // 絶対属性
        list.RemoveAll(
            arg => {
                return arg != null && !arg.MasterData().element.Equals((int)attributeType);
            }
        );
        return;
    }

    /// <summary>
    /// Keeps nulls and cards whose master attack_type equals the Range value cast to int.
    /// </summary>
    private void FilterRange(ref List<CardData> list, Range type) {
        if (type == Range.All) {
            return;
        }

        list.RemoveAll(
            arg => {
                return arg != null && !arg.MasterData().attack_type.Equals((int)type);
            }
        );
        return;
    }

    /// <summary>
    /// The primary key for each SortType is compared by view.GetSortResult, which also sets the
    /// direction. Ties break on the master element and then on master_id, both ascending: two cards
    /// of equal rarity with elements 2 and 1 put the element-1 card first. A null is placed before
    /// any card.
    /// </summary>
    private void SortData(ref List<CardData> list, SortType type) {
        list.Sort(delegate (CardData a, CardData b) {
            int order = 0;

            if(a == null) {
                return -1;
            }
            if(b == null) {
                return 1;
            }

            switch (type) {
                case SortType.Level:
                    order = view.GetSortResult(a.level, b.level);
                    break;
                case SortType.Exp:
                    order = view.GetSortResult(a.exp, b.exp);
                    break;
                case SortType.Rarity:
                    order = view.GetSortResult(a.MasterData().rarity, b.MasterData().rarity);
                    break;
                case SortType.Potential:
                    order = view.GetSortResult(a.potential, b.potential);
                    break;
                case SortType.SP:
                    order = view.GetSortResult(a.support_point, b.support_point);
                    break;
                case SortType.Cost:
                    order = view.GetSortResult(a.cost, b.cost);
                    break;
                case SortType.Hp:
                    order = view.GetSortResult(a.hit_point, b.hit_point);
                    break;
                case SortType.Attack:
                    order = view.GetSortResult(a.attack, b.attack);
                    break;
                case SortType.Weight:
                    order = view.GetSortResult(a.weight, b.weight);
                    break;
                case SortType.Speed:
                    order = view.GetSortResult(a.agility, b.agility);
                    break;
                case SortType.Critical:
                    order = view.GetSortResult(a.critical, b.critical);
                    break;
                case SortType.DateRecieved:
                    // DateRecieved uses the card's id field as its key.
                    order = view.GetSortResult(a.id, b.id);
                    break;
            }

            if (order != 0) {
                return order;
            }

            order = a.MasterData().element.CompareTo(b.MasterData().element);
            if (order != 0) {
                return order;
            }
            order = a.master_id.CompareTo(b.master_id);
            return order;
        });
    }

    /// <summary>
    /// In Evolution mode, a tap on a card whose state is EvolutionState.Unavailable does nothing,
    /// with no sound and no event; every other mode uses the base behaviour.
    /// </summary>
    protected override void OnTap(CardData model, BaseThumb<CardData> thumb) {
        switch (DisplayMode) {
            case CardThumbnail.DisplayMode.Evolution:
                if (model.GetEvolutionState() != EvolutionState.Unavailable) {
                    base.OnTap(model, thumb);
                }
                break;
            default:
                base.OnTap(model, thumb);
                break;
        }
    }
}
