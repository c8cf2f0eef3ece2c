/*
 * Thumbnail tile with a button, title and description, built by ThumbList. SetData overloads fill
 * the ID and labels from a card, an item or an accessory; Selected tints the tile's Image red when
 * set and white when cleared; CopyParam copies the ID and both texts from another thumb.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Y3.Data;

namespace Y3.Card
{
	/// <summary>
	/// Thumbnail.
	/// </summary>
	public class Thumb : MonoBehaviour
	{
		[SerializeField]
		private long id;

		private bool selected;

		public Button button;
		public UI.ExText text;
		public Text desc;

		public long ID {
			get {
				return id;
			}
			set {
				id = value;
			}
		}

		public bool Selected {
			get {
				return selected;
			}
			set {
				selected = value;
                // Needs an Image on the same GameObject; it is looked up on every set.
                GetComponent<Image> ().color = selected == false ? Color.white : Color.red;
			}
		}

		public void CopyParam (Thumb source)
		{
			ID = source.ID;
			text.text = source.text.text;
			desc.text = source.desc.text;
		}

		public void SetData (CardData i)
		{
			ID = i.id;
			text.text = i.MasterData ().name;
			// Reads like "Lv:5,Exp:120,HP:300", with the master description on the next line.
			desc.text = string.Format ("Lv:{0},Exp:{1},HP:{2}\n{3}", i.level, i.exp, i.hit_point, i.MasterData ().description);
		}

		public virtual void SetData (BaseItemData i)
		{
			ID = i.id;
			// The item overloads leave desc unchanged; this one shows the raw id, so id 42 with
			// quantity 3 reads "42 x 3".
			text.text = i.id.ToString() + " x " + i.quantity.ToString ();
		}

		public virtual void SetData (RoomItemData i)
		{
			ID = i.id;
			text.text = i.MasterData().name + " x " + i.quantity.ToString ();
		}

		public virtual void SetData (EnhancementItemData i)
		{
			ID = i.id;
			text.text = i.MasterData().name+ " x " + i.quantity.ToString ();
		}

		public virtual void SetData (EvolutionItemData i)
		{
			ID = i.id;
			text.text = i.MasterData().name+ " x " + i.quantity.ToString ();
		}

		public void SetData (AccessoryData i)
		{
			ID = i.id;
			text.text = i.MasterData ().name;
			desc.text = string.Format ("Lv:{0},Cost{1}\n", i.level, i.cost);
		}
	}
}
