/*
 * Builds and manages Thumb tiles under a grid. Each Create method instantiates the prefab once per
 * entry (a count, or each card, enhancement item or accessory in DataStore), parents it to the
 * grid and forwards button clicks to the callback. UpdateEnhancementItemThumb re-reads item
 * quantities and removes used-up tiles, and Clear destroys every grid child.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Y3.Data;
using System.Linq;

namespace Y3.Card
{
	/// <summary>
	/// Emulator用
	/// </summary>
	public class ThumbList : MonoBehaviour
	{
		[SerializeField]
		private Thumb prefab;

		[SerializeField]
		private GridLayoutGroup grid;

		public GridLayoutGroup Grid {
			get {
				return grid;
			}
		}

		public int ThumbCount {
			get{ return grid.transform.childCount; }
		}

		public void CreateThumb (System.Action<Thumb> callback, int count = 5)
		{
			for (int i = 0; i < count; i++) {
				var t = GameObject.Instantiate<Thumb> (prefab);
				// These tiles get IDs 0 to count minus 1.
				t.ID = i;
				t.transform.SetParent (grid.transform, false);
				// The callback gets the Thumb itself, so the handler can read its ID.
				t.button.onClick.AsObservable ().Subscribe (obj => {
					callback(t);
				});
			}
		}

		public void CreateCardThumb (System.Action<Thumb> callback)
		{

			// All only serves to visit each value; the lambda returns true so the loop never stops
			// early.
			DataStore.CardData.Values.All (i => {

				var t = GameObject.Instantiate<Thumb> (prefab);
				t.transform.SetParent (grid.transform, false);
				t.button.onClick.AsObservable ().Subscribe (obj => {
					callback (t);
				});
				t.SetData (i);
				return true;
			});
		}

		public void CreateEnhancementItemThumb (System.Action<Thumb> callback)
		{

			DataStore.EnhancementItemData.Values.All (i => {
				
				var t = GameObject.Instantiate<Thumb> (prefab);
				t.transform.SetParent (grid.transform, false);
				t.button.onClick.AsObservable ().Subscribe (obj => {
					callback (t);
				});
				t.SetData (i);
				return true;
			});
		}

		public void UpdateEnhancementItemThumb ()
		{

			GetComponentsInChildren<Thumb> ().All (i => {
				// Each child Thumb's ID must be a key in EnhancementItemData, or the indexer
				// throws.
				var d = DataStore.EnhancementItemData [i.ID];
				if (d.quantity < 1) {
					// Tiles with quantity 0 or below are destroyed; Destroy takes effect at frame
					// end, so ThumbCount still includes them until then.
					Destroy (i.gameObject);
				} else {
					i.SetData (DataStore.EnhancementItemData[i.ID]);
				}
				return true;
			});
		}

		public void CreateAccessoryThumb (System.Action<Thumb> callback)
		{

			DataStore.AccessoryData.Values.All (i => {
				
				var t = GameObject.Instantiate<Thumb> (prefab);
				t.SetData (i);
				t.transform.SetParent (grid.transform, false);
				t.button.onClick.AsObservable ().Subscribe (obj => {
					callback (t);
				});
				return true;
			});
		}

		public void Clear ()
		{
			// Children are only removed at the end of the frame, so the loop walks the whole child
			// list.
			foreach (Transform t in grid.transform) {
				Destroy (t.gameObject);
			}
		}
	}
}
