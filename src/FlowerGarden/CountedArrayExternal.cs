namespace FlowerGarden
{
	/// <summary>
	/// A counted array over an array it does not own, for example the arrays of a locked mesh.
	/// The count starts at 0 and may grow up to capacity (no further than the array's length);
	/// a null array gives an empty array that holds nothing.
	/// </summary>
	public class CountedArrayExternal<T> : CountedArray<T>
	{
		public CountedArrayExternal(T[] data, int capacity)
			: base(data, capacity)
		{
		}
	}
}
