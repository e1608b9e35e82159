/*
 * Keeps triangle indices as an int array: SetData widens 16-bit indices and reverses each
 * triangle's winding, and Lock returns the live array for callers to fill.
 */
using System;


using Sys = System;
using Ui = UnityEngine;

namespace Microsoft.Xna.Framework.Graphics
{
	public class IndexBuffer : IDisposable
	{
		int indexCount;
		public int[] Indices = new int[0];

		public IndexBuffer(GraphicsDevice graphicsDevice, Sys.Type indexType, int indexCount, BufferUsage usage)
		{
		}

		public void Dispose()
		{
		}

		public void SetData<T>(short[] data) where T : struct
		{
			int count = data.Length;

			// The array is reallocated whenever the size differs, so Indices.Length always
			// matches the real count.
			if (count != Indices.Length) Indices = new int[count];

			for (int i = 0; i < count; ++i)
				Indices[i] = data[i];

			int n = 0;
			// Swaps the second and third index of each full triple, so {0,1,2} becomes {0,2,1};
			// any count%3 remainder keeps the straight copy from the loop above.
			for (int i = 0; i < count/3; i++)
			{
				Indices[n] = data[n];
				Indices[n + 1] = data[n + 2];
				Indices[n + 2] = data[n + 1];
				n += 3;
			}
		}
		public int[] Lock(int indexCount)
		{
			if (Indices.Length != indexCount)
			{
				Indices = new int[indexCount];
			}
			return Indices;
		}
		public void SetDataInfo(int count)
		{
			indexCount = count;
		}
	}
}
