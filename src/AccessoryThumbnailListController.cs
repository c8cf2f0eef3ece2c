/*
 * Shows the player's accessories in a thumbnail grid that the user can filter by element and
 * reorder by one of several keys. SetData stores the list, resets the filter and sort, sets the
 * layout and wires a settings modal whose choices are written straight into sortType and
 * attributeType. SetThumbnail then sorts, filters and hands the result to the base list. Refresh
 * looks every entry up again in DataStore before rebuilding. SortedData exposes the last list
 * shown, without its leading null entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Y3.Utils;
using DRAVILOR.Data;
using DRAVILOR.View.Thumb;
using DRAVILOR.UI;
using DRAVILOR.View;
using UniRx;
using UniRx.Triggers;
using Y3.Data;
using Y3.View.Thumb;

public class AccessoryThumbnailListController : BaseThumbnailListController<Y3.Data.AccessoryData>
{
	[SerializeField]
	private AccessoryThumbnail thumbnailPrefab;

	private Element attributeType;

	public enum AccessorySortType
	{
		Element,
		Level,
		Cost,
		Rarity,
		Quantity,
		HP,
		Atk,
		GetTime
	}

	/// <summary>
	/// Text IDs for each sort key, used for the label on the list's detail button and as the option
	/// names in the settings modal; every AccessorySortType value has an entry, so the lookups in
	/// SetData and OnSuccess find a label.
	/// </summary>
	Dictionary<AccessorySortType, TextData.IDs> sortLabels = new Dictionary<AccessorySortType, TextData.IDs>(){
		{AccessorySortType.Element, TextData.IDs.Element},
		{AccessorySortType.Level, TextData.IDs.Level},
		{AccessorySortType.Cost, TextData.IDs.Cost},
		{AccessorySortType.Rarity, TextData.IDs.Rarity},
		{AccessorySortType.Quantity, TextData.IDs.AcssQuantity},
		{AccessorySortType.HP, TextData.IDs.Deck_Label_HP},
		{AccessorySortType.Atk,TextData.IDs.Deck_Label_ATK},
		{AccessorySortType.GetTime,TextData.IDs.AcssGetTime},
	};

	private AccessorySortType sortType;

	private AccessoryData enhanceTarget;


	[SerializeField]
	private bool ignoreHardcoding = false;
	void Start(){
	}



	private Subject<AccessoryData> onStartEnhancement = new Subject<AccessoryData>();
	/// <summary>
	/// Outside code gets the subject only as an observable, so it can subscribe but cannot push
	/// values.
	/// </summary>
	public IObservable<AccessoryData> OnStartEnhancement()
	{
		return onStartEnhancement.AsObservable ();
	}

	/// <summary>
	/// Copy of the last sorted and filtered list, refilled on every SetThumbnail call after the
	/// first null has been taken out.
	/// </summary>
	List<AccessoryData> sortedData = new List<AccessoryData>();

	public List<AccessoryData> SortedData{ get{ return sortedData; } }

	protected override void OnTap(AccessoryData model, BaseThumb<AccessoryData> thumb)
	{
		base.OnTap (model, thumb);
	}


	public void SetData(List<AccessoryData> accessories)
	{
		data = accessories;

		// Each call resets the filter to all elements and the order to Element, so choices made
		// for an earlier list do not carry over.
		attributeType = Element.All;
		sortType = AccessorySortType.Element;

		// With ignoreHardcoding set, the inspector layout is passed back unchanged; otherwise the
		// cell rect is replaced by a fixed 190 by 204 cell at (-85, 102).
		if (ignoreHardcoding) {
			view.SetLayout (view.Col, view.Row, view.Offset, view.CellRect, view.Spacing, view.Padding);
		} else {
			var spacing = view.Spacing;
			spacing.x = 25;
			var padding = view.Padding;
			padding.left = 20;
		view.SetLayout (view.Col, view.Row, view.Offset, new Rect (-85, 102, 190, 204), view.Spacing, view.Padding);
		}
		view.SetMenu ();

		SetThumbnail (accessories, thumbnailPrefab);

		view.SetOpenListDetailViewButtonText (sortLabels[sortType]);

		// Snapshots of the choices, taken again each time the modal opens, so that cancelling can
		// undo what the option callbacks have already written into the fields.
		var currentsortType = sortType;
		var currentattributeType = attributeType;

		view.settingView = new ModalObject (view.settingViewPrebfab.GetComponent<ModalComponent>()).OnInit ((component, OnSuccess, OnFailure) => {
			currentsortType = sortType;
			currentattributeType = attributeType;
			var setting = component["base"].FetchComponent<SettingView>();
			setting.Clear ();

			var msgAttribute = ConvertUtil.ConvertToString (TextData.IDs.Element);
			// The option callbacks write to the fields at once, before the user confirms;
			// OnSuccess rebuilds the grid with them and OnCancel puts the snapshots back.
			setting.InsertSortItem<Element>(msgAttribute, 170, 6, t => {
				this.attributeType = t;
			}, attributeType, ConstsSettings.displayNames);

			var msgSort = ConvertUtil.ConvertToString (TextData.IDs.DisplayOrder);
			setting.InsertSortItem<AccessorySortType> (msgSort, 360, 3, t => {
				this.sortType = t;
			}, this.sortType, sortLabels);

		}).OnSuccess(component => {
			SetThumbnail (data, thumbnailPrefab);
			view.SetOpenListDetailViewButtonText(sortLabels[sortType]);
		}).OnCancel(() => {
			this.sortType = currentsortType;
			this.attributeType = currentattributeType;
		});
	}

	protected override List<BaseThumb<AccessoryData>> SetThumbnail(List<AccessoryData> models, BaseThumb<AccessoryData> prefab)
	{
		// Sorts first, then filters by element; while the filter is All, FilterData returns the
		// data field.
		models = SortData (models, sortType);
		models = FilterData (models, attributeType);

		// The first null, if any, is kept out of sortedData and then put back at index 0, so it is
		// the first cell handed to the base list.
		var isContainNull = models.Contains (null);
		if (isContainNull) {
			models.Remove (null);
		}
		sortedData.Clear ();
		sortedData.AddRange (models);
		if (isContainNull) {
			models.Insert (0, null);
		}

		var thumbs = base.SetThumbnail (models, prefab);
		// Each thumb's bottom text depends on the current sort key; the OnSetData subscription
		// redraws it whenever the thumb gets other data, and AddTo ends the subscription together
		// with the thumb's GameObject.
		foreach (var thum in thumbs) {
			AccessoryThumbnail thumb = thum as AccessoryThumbnail;
			thumb.UpdateBottomText (sortType);

			thumb.OnSetData ().Subscribe (obj => {
				thumb.UpdateBottomText (sortType);
			}).AddTo (thumb);
		}

		return thumbs;
	}


	/// この装備リストから、ユーザーデータを参照して新しいサムネイルリストを作成する.
	/// レベルが上がったり、情報が更新された装備を新しく取り直すために使用する.
	public void Refresh()
	{
		// Keeps the order and count of the list and swaps in the current DataStore entry for each
		// ID; SetThumbnail then sorts and filters again.
		data = data.Select (arg => {
			return DataStore.AccessoryData [arg.ID ()];
		}).ToList ();
		SetThumbnail (data, thumbnailPrefab);
	}

	void StartStrengthen()
	{
		onStartEnhancement.OnNext (enhanceTarget);
	}

	List<AccessoryData> FilterData(List<AccessoryData> list, Element type)
	{
		if (attributeType == Element.All) {
			return data;
		} 
		var list2 = new List<AccessoryData> (list);

		// Nulls stay in the list, and so do accessories whose master element equals attributeType;
		// all others are removed.
		list2.RemoveAll (arg => {
			if (arg != null && !arg.MasterData ().element.Equals (attributeType)) {
				return true;
			} else {
				return false;
			}
		});

		return list2;

	}


	List<AccessoryData> SortData(List<AccessoryData> list, AccessorySortType type)
	{
		// Sorts in place and returns the same list. A null a compares as smaller, so nulls go
		// first. The chosen key decides the order, and ties fall through element, rarity, level,
		// cost and finally master_id.
		list.Sort ((a, b) => {

			int result = 0;
			if (a == null) {
				return -1;
			} else if(b == null){
				return 1;
			}

			// Element has no case here, so for it result stays 0 and the element tie-break below
			// decides.
			switch (type) {
			case AccessorySortType.Quantity:
				// Compares fill ratios as floats, e.g. 3 of 5 gives 0.6 and 4 of 8 gives 0.5.
				result = view.GetSortResult<float> ((float)a.quantity / (float)a.next_quantity, (float)b.quantity / (float)b.next_quantity);
				break;
			case AccessorySortType.Level:
				result = view.GetSortResult<int> (a.level, b.level);
				break;
			case AccessorySortType.Cost:
				result = view.GetSortResult<int> (a.cost, b.cost);
				break;
			case AccessorySortType.Rarity:
				result = view.GetSortResult<int> ((int)a.MasterData ().rarity, (int)b.MasterData ().rarity);
				break;
			case AccessorySortType.GetTime:
				// GetTime orders by id.
				result = view.GetSortResult<long> (a.id, b.id);
				break;
			case AccessorySortType.Atk:
				result = view.GetSortResult<int> (a.attack, b.attack);
				break;	
			case AccessorySortType.HP:
				result = view.GetSortResult<int> (a.hit_point, b.hit_point);
				break;	
			}
			if (result == 0) {
				result = view.GetSortResult<int> ((int)a.MasterData ().element, (int)b.MasterData ().element);
			}
			if (result == 0) {
				result = view.GetSortResult<int> ((int)a.MasterData ().rarity, (int)b.MasterData ().rarity);
			}
			if (result == 0) {
				result = view.GetSortResult<int> (a.level, b.level);
			}
			if (result == 0) {
				result = view.GetSortResult<int> (a.cost, b.cost);
			}
			if (result == 0) {
				result = view.GetSortResult<long> (a.master_id, b.master_id);
			}
			return result;
		});

		return list;

	}
}
