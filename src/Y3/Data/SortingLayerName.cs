/*
 * Unity sorting layer names as strings, held in mutable static fields.
 */
namespace Y3.Data
{
	public static class SortingLayerName
	{
		public static string UI = "UI";
		public static string UIFront = "UIFront";
		public static string UIMiddle = "UIMiddle";
	}
}
