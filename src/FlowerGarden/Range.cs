namespace FlowerGarden
{
	/// <summary>
	/// A closed interval [min, max] of floats.
	/// </summary>
	public struct Range
	{
		public float min;
		public float max;

		public Range(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}
}
