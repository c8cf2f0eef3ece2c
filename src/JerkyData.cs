/*
 * Maps an id to a fixed set of layout entries, each pairing a 2D position with one of three type
 * values. GetJerkies builds the whole table on every call and picks the row for the id. Row 0 is
 * an empty set and serves as the result for any id outside the table. Each of rows 1 to 19 holds
 * four entries, which mix the three types. Entries cannot be changed after construction, because
 * their fields are private and only have getters.
 */
using UnityEngine;

public class JerkyData {
	/// <summary>
	/// An immutable pair of position and type; both values are fixed by the constructor and exposed
	/// read-only.
	/// </summary>
	public class Jerky {
		public enum JerkyType {
			Word3,
			Word5,
			Word7
		};

		/// <summary>
		/// Stored as a Vector2, even though the Position property returns a Vector3.
		/// </summary>
		private Vector2 position;
		private JerkyType type;

		/// <summary>
		/// No checks are done, so any position and any enum value are kept as given.
		/// </summary>
		public Jerky( Vector2 position, JerkyType type ) {
			this.position = position;
			this.type = type;
		}

		/// <summary>
		/// The Vector2 is converted implicitly with z set to 0, so (172, 237) is returned as (172,
		/// 237, 0).
		/// </summary>
		public Vector3 Position
		{
			get { return position; }
		}

		public JerkyType Type
		{
			get { return type; }
		}
	};

	/// <summary>
	/// Returns one row of the table, never null: a valid id picks its own row, and anything else
	/// falls back to the empty row 0.
	/// </summary>
	public static Jerky[] GetJerkies(long id)
	{
		// The jagged array and all its entries are created again on each call, so callers get new
		// objects every time and nothing is cached between calls. Row index equals the id, giving
		// 20 rows (0 to 19).
		Jerky[][] jerkyList = new Jerky[][]{
			//DUMMY
			new Jerky []
			{
			},
			new Jerky []
			{
				new Jerky( new Vector2(172f, 237f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-127f, 161f),Jerky.JerkyType.Word7),
				new Jerky( new Vector2(223f, 80f),Jerky.JerkyType.Word5),
				new Jerky( new Vector2(92f, 4f),Jerky.JerkyType.Word3)
			},
			new Jerky []
			{
				new Jerky( new Vector2(-90f, 237f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-23f, 158f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(22f, 87f),Jerky.JerkyType.Word5),
				new Jerky( new Vector2(28f, -1f),Jerky.JerkyType.Word3)
			},
			new Jerky []
			{
				new Jerky( new Vector2(-290f, 247f),Jerky.JerkyType.Word5),
				new Jerky( new Vector2(136f, 157f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(78f, 82f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(50f, -1f),Jerky.JerkyType.Word3)
			},
			new Jerky []
			{
				new Jerky( new Vector2(-25f, 237f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(99f, 158f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-242f, -94f),Jerky.JerkyType.Word5),
				new Jerky( new Vector2(120f, -1f),Jerky.JerkyType.Word3)
			},
			new Jerky []
			{
				new Jerky( new Vector2(-320f, 237f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(53f, 168f),Jerky.JerkyType.Word5),
				new Jerky( new Vector2(-276f, 86f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(52f, 90f),Jerky.JerkyType.Word5)
			},
			new Jerky []
			{
				new Jerky( new Vector2(184f, 237f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-297f, 158f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-222f, 80f),Jerky.JerkyType.Word5),
				new Jerky( new Vector2(-106f, -75f),Jerky.JerkyType.Word3)
			},
			new Jerky []
			{
				new Jerky( new Vector2(238f, 237f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-90f, 156f),Jerky.JerkyType.Word7),
				new Jerky( new Vector2(-290f, 1f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(42f, -74f),Jerky.JerkyType.Word3)
			},
			new Jerky []
			{
				new Jerky( new Vector2(-310f, 237f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(204f, 79f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-280f, 2f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(203f, 9f),Jerky.JerkyType.Word5)
			},
			new Jerky []
			{
				new Jerky( new Vector2(176f, 237f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-218f, 158f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(20f, 86f),Jerky.JerkyType.Word5),
				new Jerky( new Vector2(-111f, -77f),Jerky.JerkyType.Word3)
			},
			new Jerky []
			{
				new Jerky( new Vector2(-288f, 247f),Jerky.JerkyType.Word5),
				new Jerky( new Vector2(346f, 242f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(108f, 93f),Jerky.JerkyType.Word5),
				new Jerky( new Vector2(41f, 0f),Jerky.JerkyType.Word7)
			},
			new Jerky []
			{
				new Jerky( new Vector2(19f, 237f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(42f, 165f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-304f, 80f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(104f, 80f),Jerky.JerkyType.Word5)
			},
			new Jerky []
			{
				new Jerky( new Vector2(291f, 237f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-259f, 158f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(82f, 4f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-168f, -74f),Jerky.JerkyType.Word7)
			},
			new Jerky []
			{
				new Jerky( new Vector2(259f, 233f),Jerky.JerkyType.Word7),
				new Jerky( new Vector2(31f, 159f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(303f, 81f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-51f, -7f),Jerky.JerkyType.Word3)
			},
			new Jerky []
			{
				new Jerky( new Vector2(-311f, 237f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-14f, 164f),Jerky.JerkyType.Word5),
				new Jerky( new Vector2(90f, 81f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(241f, -1f),Jerky.JerkyType.Word3)
			},
			new Jerky []
			{
				new Jerky( new Vector2(-326f, 237f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-318f, 162f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-17f, 84f),Jerky.JerkyType.Word5),
				new Jerky( new Vector2(-288f, -1f),Jerky.JerkyType.Word3)
			},
			new Jerky []
			{
				new Jerky( new Vector2(-332f, 237f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(244f, 161f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(99f, 87f),Jerky.JerkyType.Word5),
				new Jerky( new Vector2(272f, -1f),Jerky.JerkyType.Word3)
			},
			new Jerky []
			{
				new Jerky( new Vector2(-138f, 166f),Jerky.JerkyType.Word5),
				new Jerky( new Vector2(199f, 158f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-242f, -1f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-247f, -74f),Jerky.JerkyType.Word3)
			},
			new Jerky []
			{
				new Jerky( new Vector2(-345f, 240f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(28f, 239f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-241f, 88f),Jerky.JerkyType.Word5),
				new Jerky( new Vector2(157f, 88f),Jerky.JerkyType.Word5)
			},
			new Jerky []
			{
				new Jerky( new Vector2(-332f, 239f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-62f, 241f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-30f, 159f),Jerky.JerkyType.Word3),
				new Jerky( new Vector2(-166f, 86f),Jerky.JerkyType.Word5)
			}
		};

		// The long id indexes the array directly after the bounds check: id 5 returns the fifth
		// four-entry row, while -1 or 20 fail the check.
		if (id >= 0 && id < jerkyList.Length)
		{
			return jerkyList[id];
		}
		else
		{
			// The fallback is the empty row, so callers get a zero-length array rather than null
			// and can loop over it without a null check.
			return jerkyList[0];
		}
	}
}
