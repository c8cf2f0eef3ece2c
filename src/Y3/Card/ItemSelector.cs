/*
 * Stepper for choosing how many of one enhancement item to use. The max, plus and minus buttons
 * write NumUse, which clamps to Min..Max, updates the after-use count and fires onUpdateNum. Each
 * change to the reactive count reruns Setup, which refreshes the use label and the button states.
 * Initialize sets the bounds and clears the selector; SetData then loads an item.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using Y3.Utils;
using Y3.Data;
using Y3.Sound;
using DRAVILOR.Sound;

namespace Y3.Card
{
	public class ItemSelector : MonoBehaviour
	{
		[SerializeField]
		private Button maxButton;

		[SerializeField]
		private Button plusButton;

		[SerializeField]
		private Button minusButton;

		[SerializeField]
		private Text beforCount;

		[SerializeField]
		private Text afterCount;

		[SerializeField]
		private Text useCount;

		[SerializeField]
		private Text itemName;

		[SerializeField]
		private RectTransform thumbTarget;

		private int max;
		private int min;
		private int displayMaxquantity = int.MaxValue;


		/// <summary>
		/// Awake subscribes Setup to this value, so labels and buttons follow each change.
		/// </summary>
		private ReactiveProperty<int> _mumUse = new ReactiveProperty<int>();

		public long ID{ get; set; }

		public int NumUse{
			get{ return _mumUse.Value; }
			set{ 
				// Min is checked before max, so if Min exceeds Max the result is Max; with min 1
				// and max 5, setting 7 gives 5 and 0 gives 1.
				if (value <= min) {
					value = min;
				}
				if (value >= max) {
					value = max;
				}
				// Shows Stock minus the use count, capped at displayMaxquantity: stock 20, use 3,
				// cap 10 shows 10.
				afterCount.text = Mathf.Min( displayMaxquantity, Stock - value).ToString();
				// Forced notify reruns Setup even when clamping leaves the value unchanged.
				_mumUse.SetValueAndForceNotify (value); 
			}
		}

		UpdateNum update = new UpdateNum ();

		public UpdateNum onUpdateNum{ get { return update; } set { update = value; } }

		public int Max{
			get{ return max; }
			set{max = value;}
		}

		public int Min{
			get{ return min; }
			set{min = value;}
		}

		public int Stock{ get; set; }

		void Awake ()
		{
			_mumUse.Subscribe (val => {
				Setup ();
			});
		}

		void Setup ()
		{
			// ID -1, set by Reset, means no item is loaded and keeps every button disabled.
			bool idNotMinus =  0 <= ID;

			// Minus is off at or below min; plus and max are off at or above max.
			minusButton.interactable =_mumUse.Value <= min ? false : idNotMinus;
			plusButton.interactable = maxButton.interactable = _mumUse.Value >= max ? false : idNotMinus;

			useCount.text = _mumUse.Value.ToString ();
		}

		void Start ()
		{
			maxButton.OnClickAsObservable ().Subscribe (_ => {
				Conductor.PlaySE (SEList.system_se_common_button, null);
				NumUse = max;
				update.Invoke ();
			});
			plusButton.OnClickAsObservable ().Subscribe (_ => {
				Conductor.PlaySE (SEList.system_se_common_button, null);
				++NumUse;
				update.Invoke ();
			});
			minusButton.OnClickAsObservable ().Subscribe (_ => {
				Conductor.PlaySE (SEList.system_se_common_button, null);
				--NumUse;
				update.Invoke ();
			});
		}

		public void Initialize (int min, int max)
		{
			this.min = min;
			this.max = max;
			Reset ();
		}

		public void Reset ()
		{
			ID = -1;
			// The count ends at 0, not min, because writes to _mumUse skip the clamp in NumUse.
			_mumUse.Value = min;
			beforCount.text = "-";
			_mumUse.Value = 0;
			Setup ();
		}

		public void SetData (EnhancementItemData i)
		{
			var data = i.MasterData ();
			itemName.text = data.name;
			ID = i.id;
			_mumUse.Value = min;
			beforCount.text = i.GetDisplayQuantity().ToString();
			afterCount.text = i.GetDisplayQuantity().ToString ();
			Stock = i.quantity;
			displayMaxquantity = DisplayMaxCount.EnhancementItem;

			var e = EnhancementItemThumbnail.Create (thumbTarget, false);
			e.GetComponent<RectTransform> ().sizeDelta = thumbTarget.sizeDelta;
			e.SetData (data);

			// onUpdateNum fires here as well, so listeners see the newly loaded item.
			update.Invoke ();
			Setup ();
		}

		public class UpdateNum : UnityEvent
		{
		}
	}
}
