/*
 * Edits one deck entry's supporter card and two accessories, and shows the support point total
 * against its limit. SetupData stores the entry and the owning SelectPairPage, fills the three
 * slot components and selects the supporter slot. Clicking a slot makes it the selected one and
 * switches the page's thumbnail list between cards and accessories. A tapped thumbnail reaches
 * SelectCard, which writes its id into the selected slot through SetData, refreshes the gauge and
 * publishes the id on AsDataSetObservable. selectedSlot is the shared state that ties clicks, taps
 * and glow highlighting together, and parentObject must be set before any slot logic runs because
 * CheckAndDisableSlot always calls parentObject.RefreshSelection.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using DRAVILOR.Data;
using System.Collections.Generic;
using DRAVILOR.View;
using DRAVILOR.View.Thumb;
using System;
using Y3.Utils;
using System.Linq;
using Y3.Scene;
using Y3.Tutorial;
using Y3.Data;
using Y3.Deck;
using Y3.View.Thumb;

namespace DRAVILOR.Deck
{
    public class DeckChangeSupporter : MonoBehaviour
    {
        /// <summary>
        /// Maps each slot type to the component that shows and holds that slot; only SUPPORTER,
        /// ACC_1 and ACC_2 are read here.
        /// </summary>
        [SerializeField]
        [Header("Components")]
        SlotComponentDic slots;

        [SerializeField]
        Text currentSp;

        [SerializeField]
        Text maxSp;

        [SerializeField]
        Text spOverLabel;

        [SerializeField]
        Image barGauge;

        [SerializeField]
        Image barOverGauge;

        [SerializeField]
        Button okBtn;

        [SerializeField]
        Button cancelBtn;


        SelectPairPage parentObject;

        DeckCardData data;
        /// <summary>
        /// Main card id captured in SetupData and compared by CheckSameCharacter.
        /// </summary>
        long? mainCardId;

		public Y3.Data.DeckCardData DeckData { get { return data; } }

		/// <summary>
		/// Both ids fall back to 0 when no entry is set or the slot is empty.
		/// </summary>
		public long MainId { get { return  data == null || !data.user_card_id.HasValue ? 0 : data.user_card_id.Value; } }
		public long SupportId { get { return  data == null || !data.support_user_card_id.HasValue ? 0 : data.support_user_card_id.Value; } }

		public DeckSlot selectedSlot;
        /// <summary>
        /// Cleared by SetupTutorial; UpdateSPBar ANDs it into the OK button state, so an OK
        /// disabled for the tutorial stays disabled even when the cost fits.
        /// </summary>
        bool isInteractive = true;

        /// <summary>
        /// Emits the id written by each SetData that gets past its duplicate check; null means a
        /// slot was cleared.
        /// </summary>
        Subject<long?> onDataSetObserver = new Subject<long?>();

        public IObservable<long?> AsDataSetObservable()
        {
            return onDataSetObserver.AsObservable();
        }

        void Awake()
        {
            barGauge.fillAmount = 0;
            // Fades the overflow gauge to transparent white and back forever; it is only visible
            // while UpdateSPBar finds the total over the limit.
            barOverGauge.DOColor(new Color(1f, 1f, 1f, 0), 1f)
                .SetLoops(-1, LoopType.Yoyo);

            // Pulses the overflow label between its own color and a darker one: a white label
            // (1,1,1,1) scaled by .7 gives (.7,.7,.7,.7), then red and alpha are forced to 1,
            // giving (1,.7,.7,1).
            var tmp = spOverLabel.color * .7f;
            tmp.r = tmp.a = 1;
            spOverLabel.DOColor(tmp, 1)
                .SetLoops(-1, LoopType.Yoyo);
        }

        void Start()
        {
            // For a tutee the slot click handlers are never wired, so the slot choice comes only
            // from SetupData.
            if (TutorialRootController.Tutee)
            {
                return;
            }

            // Choosing the supporter slot shows the card list and marks the supporter's current
            // card as the page's selection.
            slots[DeckConstants.SlotType.SUPPORTER].Slot
                .AsClickObservable()
                .Subscribe(obj =>
                {
                    var slot = slots[DeckConstants.SlotType.SUPPORTER].Slot;
        			selectedSlot = slot;
        			parentObject.SelectedCardId = slot.Id.Value;
        			parentObject.SwitchThumbnailListType(SelectPairPage.ThumbnailListType.CARD);
                    CheckAndDisableSlot(slot);
        			slot.SetActive(true);
        		});

            // Accessory slots switch to the accessory list and clear the page's selected card id.
            slots[DeckConstants.SlotType.ACC_1].Slot
                .AsClickObservable()
                .Subscribe(obj =>
                {
                    var slot = slots[DeckConstants.SlotType.ACC_1].Slot;
                    selectedSlot = slot;
                    parentObject.SelectedCardId = null;
                    parentObject.SwitchThumbnailListType(SelectPairPage.ThumbnailListType.ACCESSORY);
                    CheckAndDisableSlot(slot);
                    slot.SetActive(true);
                });

            slots[DeckConstants.SlotType.ACC_2].Slot
               .AsClickObservable()
               .Subscribe(obj =>
               {
                    var slot = slots[DeckConstants.SlotType.ACC_2].Slot;
                    selectedSlot = slot;
                    parentObject.SelectedCardId = null;
                    parentObject.SwitchThumbnailListType(SelectPairPage.ThumbnailListType.ACCESSORY);
                    CheckAndDisableSlot(slot);
                    slot.SetActive(true);
               });
        }

        /// <summary>
        /// Makes slot, or the current selection when slot is null, the only candidate for
        /// highlight: the previous selection and every other slot are switched off, and IsSelected
        /// records whether anything is selected. It does not light slot itself, so callers follow
        /// it with SetActive(true).
        /// </summary>
        public void CheckAndDisableSlot(DeckSlot slot)
        {
            if(selectedSlot != null)
            {
                selectedSlot.SetActive(false);
            }

            // A null argument keeps the current selection after a data refresh; selectedSlot was
            // already switched off above and is re-lit by the caller.
            if (slot == null)
            {
                slot = selectedSlot;
            }

            IsSelected = slot != null;

            foreach (var i in slots.Values)
            {
                if (i != null && i.Slot != null && i.Slot != slot)
                {
                    i.Slot.SetActive(false);
                }
            }

            parentObject.RefreshSelection();
        }

        /// <summary>
        /// True when the last CheckAndDisableSlot had a slot to keep.
        /// </summary>
        public bool IsSelected {get; private set;}

        /// <summary>
        /// Redraws all three slots from data and re-applies the highlight; data must already be
        /// set.
        /// </summary>
        void UpdateDetails()
        {
            // Accessory ids are positional: index 0 fills ACC_1 and index 1 fills ACC_2, and a
            // missing or shorter array leaves that slot empty.
            long? acc1 = data.accessory_ids != null && data.accessory_ids.Length >= 1 ? data.accessory_ids[0] : (long?)null;
            long? acc2 = data.accessory_ids != null && data.accessory_ids.Length >= 2 ? data.accessory_ids[1] : (long?)null;

			CardData mainCardData = null;
			// With no main card the key -1 is looked up; the evolution count taken from the main
			// card decides which slots are LOCKED and which UNUSED.
			DataStore.CardData.TryGetValue(data.user_card_id == null ? -1 : data.user_card_id.Value, out mainCardData);
			int evolveCount = LogicUtil.CheckOpenSlotByEvolution(mainCardData);

			slots[DeckConstants.SlotType.SUPPORTER].Setup(data.support_user_card_id);
			// Must follow Setup, since Setup resets the cost text's color and outline that
			// SetupFamiliarLevel sets for a friendship bonus.
			slots[DeckConstants.SlotType.SUPPORTER].SetupFamiliarLevel(data.support_user_card_id, data.user_card_id);
			slots[DeckConstants.SlotType.SUPPORTER].SetLockType(LogicUtil.CheckIsSlotOpen(DeckConstants.SlotType.SUPPORTER, evolveCount) ? DeckSlot.Status.UNUSED : DeckSlot.Status.LOCKED);

			slots[DeckConstants.SlotType.ACC_1].Setup(acc1, true);
			slots[DeckConstants.SlotType.ACC_1].SetLockType(LogicUtil.CheckIsSlotOpen(DeckConstants.SlotType.ACC_1, evolveCount) ? DeckSlot.Status.UNUSED : DeckSlot.Status.LOCKED);

			slots[DeckConstants.SlotType.ACC_2].Setup(acc2, true);
			slots[DeckConstants.SlotType.ACC_2].SetLockType(LogicUtil.CheckIsSlotOpen(DeckConstants.SlotType.ACC_2, evolveCount) ? DeckSlot.Status.UNUSED : DeckSlot.Status.LOCKED);

			CheckAndDisableSlot(null);

			// Disable all slot glow
            foreach (var i in slots.Values)
			{
				if (i != null && i.Slot != null)
				{
					i.Slot.SetActive(false);
				}
			}
			// Only the selected slot glows after the refresh.
			if (selectedSlot != null)
			{
				selectedSlot.SetActive(true);
			}

            UpdateSPBar();
        }

        /// <summary>
        /// Reads (current, limit) from CalcSupportPoint and animates the gauge toward their ratio
        /// over half a second.
        /// </summary>
        public void UpdateSPBar()
        {
            var prevAmount = barGauge.fillAmount;

            var result = DeckConstants.CalcSupportPoint(data);
            currentSp.text = result.Item1.ToString();
            maxSp.text = result.Item2.ToString();

            // The float cast keeps the division fractional, so 7 of 10 fills 0.7, while 12 of 10
            // clamps to 1.
            var fillVal = Mathf.Clamp01(result.Item1 / (float)result.Item2);

            barGauge.DOFillAmount(fillVal, 0.5f)
                .SetEase(Ease.OutSine);

            // Over the limit, the overflow gauge and label show, the number turns red and OK is
            // disabled.
            var isOver = result.Item1 > result.Item2;

            barOverGauge.SetActiveExt(isOver);
            spOverLabel.gameObject.SetActive(isOver);
            okBtn.interactable = !isOver && isInteractive;
            currentSp.color = isOver ? Color.red : Color.black;
        }

        /// <summary>
        /// parentObject is set before UpdateDetails because the refresh calls back into it;
        /// mainCardId is taken afterwards from the same entry.
        /// </summary>
        public void SetupData(DeckCardData d, SelectPairPage parent)
        {
            parentObject = parent;

            data = d;

            // detail
            UpdateDetails();

            mainCardId = d.user_card_id;

            // Every setup starts with the supporter slot selected and the card list showing.
            var slot = slots[DeckConstants.SlotType.SUPPORTER].Slot;
			selectedSlot = slot;
			parentObject.SelectedCardId = slot.Id.Value;
			parentObject.SwitchThumbnailListType(SelectPairPage.ThumbnailListType.CARD);
            CheckAndDisableSlot(slot);
			slot.SetActive(true);
        }

        /// <summary>
        /// Reverse lookup from a slot to its type; null when no component holds that slot.
        /// </summary>
        DeckConstants.SlotType? GetSlotType(DeckSlot slot)
        {
            foreach (var i in slots)
            {
                if (i.Value == null) continue;
                if (i.Value.Slot == slot)
                {
                    return i.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// Applies id to the slot of the given type and to the entry passed by ref. MAIN is never
        /// changed here and returns with no refresh or event.
        /// </summary>
        void SetData(DeckConstants.SlotType type, long? id, ref DeckCardData d)
        {
            switch (type)
            {
                case DeckConstants.SlotType.MAIN:
                    return;

                case DeckConstants.SlotType.SUPPORTER:
                    d.support_user_card_id = id;
                    slots[DeckConstants.SlotType.SUPPORTER].Setup(id);
                    slots[DeckConstants.SlotType.SUPPORTER].SetupFamiliarLevel(d.support_user_card_id, d.user_card_id);
                    parentObject.SelectedCardId = id;
                    break;

                case DeckConstants.SlotType.ACC_1:
                    // An accessory already in the other slot is rejected, returning with no
                    // refresh or event; null is always let through so a slot can be cleared.
                    if(slots[DeckConstants.SlotType.ACC_2].Slot.GetId() == id && id != null)
                    {
                        return;
                    }
                    slots[DeckConstants.SlotType.ACC_1].Setup(id, true);
                    break;

                case DeckConstants.SlotType.ACC_2:
                    if (slots[DeckConstants.SlotType.ACC_1].Slot.GetId() == id && id != null)
                    {
                        return;
                    }
                    slots[DeckConstants.SlotType.ACC_2].Setup(id, true);
                    break;

                default:
                    break;
            }

            // Rebuilds accessory_ids from the slots, skipping empty ones (a null id fails the > 0
            // test), so the list is compacted: ACC_1 empty and ACC_2 holding 55 yields [55], which
            // UpdateDetails would then show in ACC_1. No accessories gives null rather than an
            // empty array.
            if (type == DeckConstants.SlotType.ACC_1 || type == DeckConstants.SlotType.ACC_2)
            {
                var accs = new List<long?>();

                if (slots[DeckConstants.SlotType.ACC_1].Slot.GetId() > 0)
                {
                    accs.Add(slots[DeckConstants.SlotType.ACC_1].Slot.GetId());
                }
                if (slots[DeckConstants.SlotType.ACC_2].Slot.GetId() > 0)
                {
                    accs.Add(slots[DeckConstants.SlotType.ACC_2].Slot.GetId());
                }

                d.accessory_ids = accs.Count > 0 ? accs.ToArray() : null;
            }

            // Null keeps the current selection while clearing other highlights; the selected slot
            // is re-lit below.
            CheckAndDisableSlot(null);
            UpdateSPBar();

			if (selectedSlot != null)
			{
				selectedSlot.SetActive(true);
			}

            parentObject.RefreshSelection();

            onDataSetObserver.OnNext(id);
        }

        void OpenOverCostDialog()
        {
            
        }

        /// <summary>
        /// Does nothing when the selected slot is not one of the known slots or no entry is set.
        /// </summary>
        void SelectCard(long? id)
        {
            var d = data;

            var type = GetSlotType(selectedSlot);

            if (type != null && d != null)
            {
                SetData(type.Value, id, ref d);
            }
        }

        /// <summary>
        /// prev, if given, receives the selected slot's id before it changes, or 0 when that slot
        /// is empty; a tap with no data clears the slot.
        /// </summary>
        public void SelectCard(BaseThumbnailListController<AccessoryData>.TapObject tapData, Action<long> prev)
        {
            long? id = tapData.data != null ? (long?)tapData.data.id : null;
            if (prev != null)
            {
                var type = GetSlotType(selectedSlot);
                var v = slots[type.Value].Slot.Id.Value;
                prev(v == null ? 0 : v.Value);
            }

            SelectCard(id);
        }

        /// <summary>
        /// Like the accessory overload, but prev always gets the supporter slot's previous id,
        /// whichever slot is selected.
        /// </summary>
        public void SelectCard(BaseThumbnailListController<CardData>.TapObject tapData, Action<long> prev)
        {
            long? id = tapData.data != null ? (long?)tapData.data.id : null;
            if (prev != null)
            {
                var v = slots[DeckConstants.SlotType.SUPPORTER].Slot.Id.Value;
                prev(v == null ? 0 : v.Value);
            }

            SelectCard(id);
        }

        /// <summary>
        /// With no entry every id counts as used. For cards the main card always counts and the
        /// supporter only when checkSupport is set; for accessories only the first two ids are
        /// checked, so accessory_ids [10, 20] with id 20 returns true.
        /// </summary>
        public bool CheckIfUsed(long id, bool checkSupport = false, bool isAccessory = false)
        {
            var d = data;

            if (d == null) return true;

            if (!isAccessory)
            {
                if (d.user_card_id == id && d.user_card_id != null)
                {
                    return true;
                }

                if (d.support_user_card_id == id && d.support_user_card_id != null)
                {
                    if (checkSupport)
                        return true;
                }
            }
            else
            {
                if (d.accessory_ids != null)
                {
                    if (d.accessory_ids.Length > 0 && d.accessory_ids[0] == id && d.accessory_ids[0] != null)
                    {
                        return true;
                    }

                    if (d.accessory_ids.Length > 1 && d.accessory_ids[1] == id && d.accessory_ids[1] != null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

		/// <summary>
		/// Returns true only when the main card and the accessory both load and their elements
		/// differ; with no main card it returns false.
		/// </summary>
		public bool CheckIfSameElement(long id)
		{
			var d = data;

            if (d.user_card_id != null)
            {
                var main = DataStore.GetCardData(d.user_card_id);

                if (main != null)
                {
                    var acc = DataStore.GetAccessoryData(id);

                    if (acc != null)
                    {
                        if (main.MasterData().element != (int)acc.MasterData().element)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
		}

        public DeckCardData[] GetAllCardData()
        {
            return null;
        }

        /// <summary>
        /// Compares character ids against the main card captured in SetupData; false if either card
        /// cannot be loaded.
        /// </summary>
        public bool CheckSameCharacter(long id)
        {
            var card = DataStore.GetCardData(id);
            var mainCard = DataStore.GetCardData(mainCardId);
            
            if (card != null && mainCard != null)
            {
                if(mainCard.MasterData().character_id == card.MasterData().character_id)
                {
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// A null id locks the screen for the tutorial with OK disabled; with an id, OK is enabled
        /// and shown through the scene's DeckRootController. Cancel is disabled either way.
        /// </summary>
        public void SetupTutorial(long? id = null)
        {
            isInteractive = id.HasValue;
            okBtn.interactable = isInteractive;

            if (isInteractive)
            {
                SceneTransfer.GetSceneRootController<DeckRootController>(gameObject.scene).ShowUI(okBtn.gameObject);
            }

            cancelBtn.interactable = false;
        }
    }

}
