/*
 * Growth multipliers indexed by kind 0–5; any index outside that range throws.
 */
namespace Y3.Data
{
	public static class GrowthKind
	{
		public static readonly float[] Values =
		{
			0f,
			0.7f,
			0.85f,
			1.0f,
			1.25f,
			1.5f
		};

		public static float GetValue(int kind)
		{
			return Values[kind];
		}
	}
}
