/*
 * Visits every index tuple of an array of any rank: ForEach asks ArrayTraverse for successive
 * positions and calls the action on each. An empty array calls nothing.
 */
using System;

namespace System.ArrayExtensions
{
	public static class ArrayExtensions
	{
		public static void ForEach(this Array array, Action<Array, int[]> action)
		{
			if (array.LongLength == 0) return;
			ArrayTraverse walker = new ArrayTraverse(array);
			do action(array, walker.Position);
			while (walker.Step());
		}
	}
	
	internal class ArrayTraverse
	{
		public int[] Position;
		
		private int[] maxLengths;
		
		public ArrayTraverse(Array array)
		{
			maxLengths = new int[array.Rank];
			for (int i = 0; i < array.Rank; ++i) {
				maxLengths[i] = array.GetLength(i) - 1;
			}
			Position = new int[array.Rank];
		}
		
		public bool Step()
		{
			// Counts like an odometer with dimension 0 changing fastest, so a 2x2 array yields
			// (0,0), (1,0), (0,1), (1,1). The one Position array is reused for every step, so
			// callers must copy it to keep a position.
			for (int i = 0; i < Position.Length; ++i) {
				if (Position[i] < maxLengths[i]) {
					Position[i]++;
					for (int j = 0; j < i; j++) {
						Position[j] = 0;
					}
					return true;
				}
			}
			return false;
		}
	}
}
