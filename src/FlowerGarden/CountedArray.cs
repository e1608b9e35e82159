using System;

namespace FlowerGarden
{
	/// <summary>
	/// A fixed-capacity array with a count of used entries. Entries 0 to GetCount() - 1 are in
	/// use; the capacity never changes, and going past it throws. CountedArrayStorage owns its
	/// array, CountedArrayExternal works inside an array it is given (such as a locked vertex
	/// buffer). The indexer returns copies, so a changed struct entry must be written back.
	/// </summary>
	public class CountedArray<T>
	{
		protected T[] m_data;
		protected int m_count;
		protected int m_capacity;

		protected CountedArray(T[] data, int capacity)
		{
			m_data = data;
			m_capacity = data == null ? 0 : Math.Min(capacity, data.Length);
			m_count = 0;
		}

		public int GetCount()
		{
			return m_count;
		}

		/// <summary>
		/// The whole backing array, which can be longer than the count.
		/// </summary>
		public T[] GetData()
		{
			return m_data;
		}

		public T this[int index]
		{
			get
			{
				CheckIndex(index);
				return m_data[index];
			}
			set
			{
				CheckIndex(index);
				m_data[index] = value;
			}
		}

		public void Add(T item)
		{
			if (m_count >= m_capacity)
			{
				throw new InvalidOperationException("CountedArray is full (capacity " + m_capacity + ")");
			}
			m_data[m_count] = item;
			++m_count;
		}

		/// <summary>
		/// Sets the count. Entries that come into use are reset to their defaults (Init for
		/// structs that have one), so nothing left over from an earlier, longer use shows up;
		/// shrinking keeps the entries but no longer counts them.
		/// </summary>
		public void Resize(int count)
		{
			if (count < 0 || count > m_capacity)
			{
				throw new InvalidOperationException("CountedArray cannot hold " + count + " entries (capacity " + m_capacity + ")");
			}
			for (int i = m_count; i < count; ++i)
			{
				m_data[i] = NewEntry();
			}
			m_count = count;
		}

		static T NewEntry()
		{
			T entry = default(T);
			if (entry is IInitStruct)
			{
				// Boxed so that Init changes the copy that is stored, not a temporary.
				IInitStruct boxed = (IInitStruct)entry;
				boxed.Init();
				entry = (T)boxed;
			}
			return entry;
		}

		void CheckIndex(int index)
		{
			if (index < 0 || index >= m_count)
			{
				throw new IndexOutOfRangeException("Index " + index + " is outside the " + m_count + " used entries");
			}
		}
	}
}
