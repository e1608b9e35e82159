namespace FlowerGarden
{
	/// <summary>
	/// Limits a value to [min, max]; the bounds come first.
	/// </summary>
	public class Clamp
	{
		public static float Do(float min, float max, float value)
		{
			if (value < min)
			{
				return min;
			}
			if (value > max)
			{
				return max;
			}
			return value;
		}

		public static int Do(int min, int max, int value)
		{
			if (value < min)
			{
				return min;
			}
			if (value > max)
			{
				return max;
			}
			return value;
		}

		public static float Do(Range range, float value)
		{
			return Do(range.min, range.max, value);
		}
	}
}
