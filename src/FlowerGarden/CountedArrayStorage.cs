namespace FlowerGarden
{
	/// <summary>
	/// A counted array that allocates its own storage of the given capacity.
	/// </summary>
	public class CountedArrayStorage<T> : CountedArray<T>
	{
		public CountedArrayStorage(int capacity)
			: base(new T[capacity], capacity)
		{
		}
	}
}
