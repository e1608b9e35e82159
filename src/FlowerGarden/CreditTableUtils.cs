namespace FlowerGarden
{
	/// <summary>
	/// Green thumb points needed for Flower Shop credits: one credit each time the total reaches the
	/// next level of the table, then one every CreditStepAfterTable points past its last level.
	/// </summary>
	public class CreditTableUtils
	{
		private static readonly int[] CreditTable = new int[] {
			100, 250, 500, 800, 1200, 1700, 2300, 3000, 3800, 4700, 5700
		};
		private const int CreditStepAfterTable = 1000;

		/// <summary>
		/// The first level above the given points, e.g. 250 for 100 to 249 points.
		/// </summary>
		public static int GetPointsForNextCredit(int points)
		{
			for (int i = 0; i < CreditTable.Length; i++) {
				if ( CreditTable[i] > points ) {
					return CreditTable[i];
				}
			}
			int last = CreditTable[CreditTable.Length - 1];
			int steps = (points - last) / CreditStepAfterTable + 1;
			return last + steps * CreditStepAfterTable;
		}

		/// <summary>
		/// The level at or below the given points (0 below the first level).
		/// </summary>
		private static int GetPointsForPreviousCredit(int points)
		{
			int next = GetPointsForNextCredit(points);
			if ( next > CreditTable[CreditTable.Length - 1] ) {
				return next - CreditStepAfterTable;
			}
			int previous = 0;
			for (int i = 0; i < CreditTable.Length && CreditTable[i] < next; i++) {
				previous = CreditTable[i];
			}
			return previous;
		}

		/// <summary>
		/// How far the points are from the previous level to the next, from 0 to just below 1;
		/// e.g. 175 points give 0.5 between the levels 100 and 250.
		/// </summary>
		public static float GetCurrentPercentage(int points)
		{
			int next = GetPointsForNextCredit(points);
			int previous = GetPointsForPreviousCredit(points);
			if ( points < previous ) {
				return 0.0f;
			}
			return (float) (points - previous) / (float) (next - previous);
		}
	}
}
