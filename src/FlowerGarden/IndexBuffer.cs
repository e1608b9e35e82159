using System;
using System.Buffers.Binary;

namespace FlowerGarden
{
	/// <summary>
	/// The game's index buffer: an XNA index buffer (m_xnaIB, what the device draws) with its
	/// capacity, the number of indices in use (m_count) and the CPU-side indices (m_data).
	/// Indices are 16-bit and three make a triangle.
	/// </summary>
	public class IndexBuffer
	{
		public Microsoft.Xna.Framework.Graphics.IndexBuffer m_xnaIB;
		public int m_capacity;
		public int m_count;
		public short[] m_data;

		/// <summary>
		/// Makes a buffer for indexCount indices. With data (indexCount little-endian 16-bit
		/// indices, as in a model file) it is filled and counts them all; with null it starts
		/// empty.
		/// </summary>
		public IndexBuffer(int indexCount, byte[] data)
		{
			m_capacity = indexCount;
			m_count = 0;
			m_data = new short[indexCount];
			m_xnaIB = LanvaNor.Renderer.Instance.CreateIndexBuffer<short>(indexCount);

			if (data != null)
			{
				if (data.Length < indexCount * sizeof(short))
				{
					throw new ArgumentException("Index data holds " + data.Length + " bytes, " + (indexCount * sizeof(short)) + " needed");
				}
				for (int i = 0; i < indexCount; ++i)
				{
					m_data[i] = BinaryPrimitives.ReadInt16LittleEndian(new ReadOnlySpan<byte>(data, i * sizeof(short), sizeof(short)));
				}
				m_count = indexCount;
				SetData(m_data);
			}
		}

		/// <summary>
		/// Keeps indices as the CPU-side data and uploads the first m_count of them to the XNA
		/// buffer, so the buffer never holds entries past the count.
		/// </summary>
		public void SetData(short[] indices)
		{
			m_data = indices;
			short[] used = indices;
			if (indices.Length != m_count)
			{
				used = new short[m_count];
				Array.Copy(indices, used, m_count);
			}
			m_xnaIB.SetData<short>(used);
		}

		/// <summary>
		/// Records how many indices are in use after the XNA buffer's array was filled directly.
		/// </summary>
		public void SetDataInfo(int count)
		{
			m_count = count;
			m_xnaIB.SetDataInfo(count);
		}
	}
}
