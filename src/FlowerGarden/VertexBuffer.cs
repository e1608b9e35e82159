using System;
using System.Buffers.Binary;

using Microsoft.Xna.Framework.Graphics;

namespace FlowerGarden
{
	/// <summary>
	/// The game's vertex buffer: an XNA vertex buffer (m_xnaVB, the engine arrays the device
	/// draws) together with its layout, its capacity, the number of vertices in use (m_count)
	/// and the CPU-side data it was filled from (m_data: the file bytes for a loaded model, or a
	/// VertexType[] for geometry uploaded through Unlock).
	/// </summary>
	public class VertexBuffer
	{
		public Microsoft.Xna.Framework.Graphics.VertexBuffer m_xnaVB;
		public VertexDecl m_decl;
		public int m_capacity;
		public int m_count;
		public object m_data;

		/// <summary>
		/// Makes a buffer for vertexCount vertices of the given layout. With data (vertexCount
		/// packed vertices, as in a model file) the buffer is filled and counts them all; with
		/// null it starts empty, to be filled by locking the XNA buffer's arrays.
		/// </summary>
		public VertexBuffer(int vertexCount, VertexDecl decl, byte[] data)
		{
			m_decl = decl;
			m_capacity = vertexCount;
			m_count = 0;
			m_data = data;
			m_xnaVB = LanvaNor.Renderer.Instance.CreateVertexBuffer(vertexCount, decl.xnaVtxDecl);

			if (data != null)
			{
				Upload(data, vertexCount);
				m_count = vertexCount;
			}
		}

		/// <summary>
		/// Unpacks the model data into the XNA buffer's position, normal and texture arrays. Each
		/// element goes to the array of its slot; v is flipped (1 - v) for the engine the same way
		/// the XNA buffer's SetData does.
		/// </summary>
		void Upload(byte[] data, int vertexCount)
		{
			int stride = VertexDeclUtils.GetSizeInBytes(m_decl);
			if (data.Length < stride * vertexCount)
			{
				throw new ArgumentException("Vertex data holds " + data.Length + " bytes, " + (stride * vertexCount) + " needed");
			}

			for (int e = 0; e < m_decl.m_count; ++e)
			{
				VertexDeclElement element = m_decl.m_elements[e];
				int offset = VertexDeclUtils.GetOffset(m_decl, e);
				int floats = (int)element.m_format;

				switch (element.m_index)
				{
					case VertexDeclElement.PositionSlot:
					case VertexDeclElement.NormalSlot:
						{
							UnityEngine.Vector3[] target = element.m_index == VertexDeclElement.PositionSlot
								? m_xnaVB.LockPosition(vertexCount)
								: m_xnaVB.LockNormal(vertexCount);
							for (int i = 0; i < vertexCount; ++i)
							{
								int at = i * stride + offset;
								float x = ReadFloat(data, at);
								float y = ReadFloat(data, at + 4);
								float z = floats > 2 ? ReadFloat(data, at + 8) : 0.0f;
								target[i] = new UnityEngine.Vector3(x, y, z);
							}
							break;
						}
					case VertexDeclElement.TexCoord0Slot:
					case VertexDeclElement.TexCoord1Slot:
						{
							UnityEngine.Vector2[] target = element.m_index == VertexDeclElement.TexCoord0Slot
								? m_xnaVB.LockUv(vertexCount)
								: m_xnaVB.LockUv1(vertexCount);
							for (int i = 0; i < vertexCount; ++i)
							{
								int at = i * stride + offset;
								target[i] = new UnityEngine.Vector2(ReadFloat(data, at), 1.0f - ReadFloat(data, at + 4));
							}
							break;
						}
					default:
						throw new ArgumentException("Unknown vertex attribute slot " + element.m_index);
				}
			}

			m_xnaVB.SetDataInfo(vertexCount, MaterialID.Default);
		}

		static float ReadFloat(byte[] data, int at)
		{
			return BinaryPrimitives.ReadSingleLittleEndian(new ReadOnlySpan<byte>(data, at, 4));
		}

		/// <summary>
		/// Records how many vertices are in use and the material they are drawn with, after the
		/// XNA buffer's arrays were filled directly.
		/// </summary>
		public void SetDataInfo(int count, MaterialID id)
		{
			m_count = count;
			m_xnaVB.SetDataInfo(count, id);
		}

		/// <summary>
		/// Uploads the first m_count vertices of m_data, which must hold VertexType elements, to
		/// the XNA buffer.
		/// </summary>
		public void Unlock<VertexType>() where VertexType : struct, IVertexComponents
		{
			VertexType[] data = m_data as VertexType[];
			if (data == null)
			{
				throw new InvalidOperationException("The vertex buffer holds no " + typeof(VertexType).Name + " data to upload");
			}
			VertexType[] used = data;
			if (data.Length != m_count)
			{
				used = new VertexType[m_count];
				Array.Copy(data, used, m_count);
			}
			m_xnaVB.SetData<VertexType>(used);
		}
	}
}
