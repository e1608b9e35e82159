/*
 * A fixed-capacity FIFO ring buffer over an array, either passed in or allocated by QueueStorage.
 * The head points at the oldest element and the tail at the next free slot, and both wrap modulo
 * the capacity. PushBack and PopFront don't check the count, so callers must keep it within
 * 0..capacity using GetCount.
 */
namespace FlowerGarden 
{
using System;
	
public class Queue<T> : NonCopyable where T : IEquatable<T>
{
    private int   m_capacity;
    private int   m_count;
    private int   m_headIndex;
    private int   m_tailIndex;

    private T[]     m_storage;

    /// <summary>
    /// storage must hold at least capacity elements.
    /// </summary>
    public Queue(int capacity, T[] storage)
    {
        m_capacity = capacity;
        m_count    = 0;
        m_tailIndex = 0;
        m_headIndex = 0;

        m_storage = storage;
    }

    public void PushBack(T element)
    {
        m_storage[m_tailIndex] = element;

        m_count++;
        m_tailIndex = (m_tailIndex + 1) % m_capacity;
    }

    /// <summary>
    /// The slot is not cleared; its old value stays until a later push overwrites it.
    /// </summary>
    public void PopFront()
    {
        m_count--;
        m_headIndex = (m_headIndex + 1) % m_capacity;
    }

    public int GetCount()
    {
        return m_count;
    }

    public int GetCapacity()
    {
        return m_capacity;
    }

	public void Reset()
    {
		m_count = 0;
		m_headIndex = 0;
		m_tailIndex = 0;
    }

    /// <summary>
    /// Returns the position counted from the front, not the storage slot, or -1 when the element is
    /// absent.
    /// </summary>
    public int GetIndexOf(T element)
	{
		int count = m_count;
		for (int i=0; i<count; i++) 
        {
			if(element.Equals(m_storage[(m_headIndex + i) % m_capacity]))
				return i;
		}
		return -1;
	}

    public T this[int index]
    {
	    get {
		    // For example, with capacity 4 and head 3, index 2 maps to slot (3+2)%4 = 1.
		    int localIndex = (m_headIndex + index) % m_capacity;
            return m_storage[localIndex];
	    }
    }
}

public class QueueStorage<T> : Queue<T> where T : IEquatable<T>
{
    public QueueStorage(int capacity) :
        base(capacity, new T[capacity])
    {
    }

}

} //namespace
