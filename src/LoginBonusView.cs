/*
 * Builds the board of one login bonus entry, replacing each inspector-placed SlotPlacement with a
 * LoginBonusSlot filled from the entry's items. After the slots exist, each SpecializeInstruction
 * receives the view to apply its own setup. The character then starts its dialogue with
 * NextProcess as the callback. NextProcess highlights the slot after the received one a second
 * later, unless the root controller's next-item signal cancels the timer first.
 */
using UniRx;
using System.Collections.Generic;
using UnityEngine;
using Y3.Entities;
using Y3.UI;
using Y3.Scene;
using System;
using Y3.Data;

/// <summary>
/// Extension hook placed on a view; its SetupInstruction runs after all slots are built, so Slots,
/// CharacterItem and Data are already filled.
/// </summary>
public abstract class SpecializeInstruction : MonoBehaviour
{
	public abstract void SetupInstruction(LoginBonusView baseItem);
}

public class LoginBonusView : MonoBehaviour
{
	#region memberVariable
	private List<LoginBonusSlot> slotItems = new List<LoginBonusSlot>();
	#endregion

	#region serialize
	[SerializeField]
	private SlotPlacement[] slotPlacement = null;

	[SerializeField]
	private LoginBonusCharacter characterItem = null;
	#endregion

	#region privatevariable
	private LoginBonusData data = null;
	private int nextItemId = 0;
	#endregion
    
    #region serizlie
    [SerializeField]
    SpecializeInstruction[] specializeInstructionList = null;
    #endregion
    
	private IDisposable timerStream;

	#region Properties
	public List<LoginBonusSlot> Slots { get { return slotItems; } }
	public LoginBonusCharacter CharacterItem { get { return characterItem; } }
	public LoginBonusData Data { get { return data; } }
	#endregion

	void Awake()
	{
		SceneTransfer
			.GetSceneRootController<LoginBonusRootController>(gameObject.scene)
			.AsNextItemObservable()
			.Subscribe(_ =>
			{
				if (timerStream != null)
				{
					timerStream.Dispose();
				}
			});
	}

	public virtual void SetupData(LoginBonusData logindata, LoginBonusSlot slotPrefab)
	{
		this.data = logindata;
		var dataSlotCount = data.items.Length;
		slotItems.Clear();
		int nextBoxIndex = 0;
		for (int i = 0; i < slotPlacement.Length; i++)
		{
			SlotPlacement placement = slotPlacement[i];
			// Placements past the item count are hidden; the rest map one to one onto slotItems,
			// so slotItems[k] belongs to placement k.
			if (i >= dataSlotCount) // exclude.
			{
				placement.gameObject.SetActive(false);
				continue;
			}
			var placementTrans = placement.transform as RectTransform;
			LoginBonusSlot slot = GameObject.Instantiate(slotPrefab, placementTrans.localPosition, Quaternion.identity, placement.transform.parent) as LoginBonusSlot;
			slotItems.Add(slot);
			slot.name = slot.name + placement.DataIndex;
			slot.gameObject.SetActive(true);
			(slot.transform as RectTransform).anchoredPosition = placementTrans.anchoredPosition;
			slot.SlotIndex = placement.DataIndex;
            
			// DataIndex is 1-based, so each used placement needs a value from 1 to items.Length.
			LoginBonusData.BonusItem loginBonusData = data.items[slot.SlotIndex - 1];
			slot.SetupData(loginBonusData, slot.SlotIndex);
			// The placement only supplies a position, so it is destroyed once the slot has copied
			// it.
			DestroyObject(placement.gameObject);

			if (loginBonusData.aquired_status == 1) // 受取可能
			{
				nextBoxIndex = i;
				// With several receivable items the last one wins; nextItemId points at the slot
				// after it, so a receivable item at i=2 highlights slotItems[3]. With none,
				// nextItemId stays 0 and the first slot is highlighted.
				nextItemId = i + 1;
			}
		}

        if (specializeInstructionList != null)
        {
            foreach (var v in specializeInstructionList)
            {
                v.SetupInstruction(this);
            }
        }
        characterItem.SetupData(logindata, nextBoxIndex, NextProcess);
	}


	private void NextProcess()
	{
		// Nothing is highlighted when the received item sits in the last slot.
		if (nextItemId >= slotItems.Count)
		{
			return;
		}

		timerStream = Observable.Timer(TimeSpan.FromMilliseconds(1000))
             .Subscribe(_ =>
             {
				 slotItems[nextItemId].EnableNextItemAnim();
				 timerStream = null;
             }).AddTo(this);
	}
}
