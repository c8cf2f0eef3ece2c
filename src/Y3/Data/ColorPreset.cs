/*
 * Named Unity colors written as 0–255 byte components and divided by 255 to reach Unity's 0–1
 * range.
 */
using UnityEngine;

namespace Y3.Data
{
	public static class ColorPreset
	{
		public static Color Red = new Color(232f,  57f,  41f, 255f) / 255f;
		public static Color Sakura = new Color(251f, 218f, 222f, 255f) / 255f;
		public static Color Pink = new Color(233f,  82f, 149f, 255f) / 255f;
		public static Color Green = new Color( 62f, 179f, 112f, 255f) / 255f;
		public static Color Black = new Color( 22f,  22f,  14f, 255f) / 255f;
		/// <summary>
		/// Already in 0–1 units, so it is not divided: white with zero alpha.
		/// </summary>
		public static Color Clear = new Color(  1f,   1f,   1f,   0f);
		public static Color Yellow = new Color(255f, 217f,   0f, 255f) / 255f;
		public static Color Brown = new Color( 63f,  49f,  43f, 255f) / 255f;
		public static Color White = new Color(255f, 255f, 252f, 255f) / 255f;
		/// <summary>
		/// Alpha 153 becomes 0.6 after the division, so this color is partly transparent.
		/// </summary>
		public static Color GrayPink = new Color(255f, 207f, 212f, 153f) / 255f;
	}
}
