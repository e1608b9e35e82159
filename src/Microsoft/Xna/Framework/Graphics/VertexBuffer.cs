/*
 * Converts vertex data into separate Unity-typed arrays (position, normal, two UV sets, color)
 * plus a material ID for building mesh data. SetData fills them from IVertexComponents structs and
 * lets the first element decide which streams exist. The Lock methods instead size and return a
 * live array for the caller to write into, and SetDataInfo then records the count and material.
 * The public properties return these same arrays, so the buffer and its readers share them.
 */
using System;

using Ui = UnityEngine;

namespace Microsoft.Xna.Framework.Graphics
{
	public class VertexBuffer : IDisposable
	{
		private VertexDeclaration vtxDecl;

		// MeshDataを作るようの頂点バッファ
		private int vertexCount;
		/// <summary>
		/// After SetData reuses a larger array, an array may be longer than vertexCount, which
		/// gives the number of valid entries; a null array means the stream is absent.
		/// </summary>
		private Ui.Vector3[] vertexPosition;
		private Ui.Vector3[] vertexNormal;
		private Ui.Vector2[] vertexTexCoord0;
		private Ui.Vector2[] vertexTexCoord1;
		private Ui.Color32[] vertexColor;

		private MaterialID materialId;

		/// <summary>
		/// ポインタを投げてるだけ。
		/// </summary>
		/// <value>The vertex position.</value>
		public Ui.Vector3[] VertexPosition{get { return vertexPosition; }} 
		/// <summary>
		/// ポインタを投げてるだけ。
		/// </summary>
		/// <value>The vertex normal.</value>
		public Ui.Vector3[] VertexNormal{get { return vertexNormal; }} 
		/// <summary>
		/// ポインタを投げてるだけ。
		/// </summary>
		/// <value>The vertex tex coord0.</value>
		public Ui.Vector2[] VertexTexCoord0{get { return vertexTexCoord0; }} 
		/// <summary>
		/// ポインタを投げてるだけ。
		/// </summary>
		/// <value>The vertex tex coord1.</value>
		public Ui.Vector2[] VertexTexCoord1{get { return vertexTexCoord1; }} 
		/// <summary>
		/// ポインタを投げてるだけ。
		/// </summary>
		/// <value>The color of the vertex.</value>
		public Ui.Color32[] VertexColor{get { return vertexColor; }} 
		/// <summary>
		/// ポインタを投げてるだけ。
		/// </summary>
		/// <value>The material I.</value>
		public MaterialID MaterialID{get { return materialId; }} 

		/// <summary>
		/// -1 means the declaration had no element of that usage; DecodeVertexDeclaration
		/// overwrites it with that element's byte offset.
		/// </summary>
		private int positionOffset = -1;
		private int normalOffset = -1;
		private int tex0CoordOffset = -1;

		public VertexBuffer(GraphicsDevice graphicsDevice, Type vertexType, int vertexCount, BufferUsage usage)
		{
		}

		public VertexBuffer(GraphicsDevice graphicsDevice, VertexDeclaration vertexDeclaration, int vertexCount, BufferUsage usage)
		{
		}

		public void Dispose()
		{
		}

		private void DecodeVertexDeclaration()
		{
			VertexElement[] elements = vtxDecl.GetVertexElements();
			// When several elements share a usage, the last one's offset wins, so with two texture
			// coordinates tex0CoordOffset ends up holding the second one's offset.
			foreach (VertexElement e in elements) {
				int offset = e.Offset;
				switch (e.VertexElementUsage) {
				case VertexElementUsage.Position:
					positionOffset = offset;
					break;
				case VertexElementUsage.Normal:
					normalOffset = offset;
					break;
				case VertexElementUsage.TextureCoordinate:
					tex0CoordOffset = offset;
					break;
				}
			}
		}

		/// <param name="data">Data.</param>
		public void SetData<T>(T[] data)
			where T : struct, IVertexComponents
		{
			vertexCount = data.Length;

			// data needs at least one element, because the first one alone decides the material
			// and which streams are allocated; components that only later elements have are not
			// copied.
			T sample = data[0];
			materialId = sample.MaterialID;

			if (sample.HasPosition())
			{
				// Grows only when too short, so a larger array from an earlier call is reused.
				if (vertexPosition == null || vertexPosition.Length < vertexCount)
					vertexPosition = new Ui.Vector3[vertexCount];
			}
			else
			{
				// An absent stream is set to null so that the copy loop and the properties skip
				// it.
				vertexPosition = null;
			}
			if (sample.HasNormal())
			{
				if (vertexNormal == null || vertexNormal.Length < vertexCount)
					vertexNormal = new Ui.Vector3[vertexCount];
			}
			else
			{
				vertexNormal = null;
			}
			if (sample.HasTexCoord(0))
			{
				if (vertexTexCoord0 == null || vertexTexCoord0.Length < vertexCount)
					vertexTexCoord0 = new Ui.Vector2[vertexCount];
			}
			else
			{
				vertexTexCoord0 = null;
			}
			if (sample.HasColor())
			{
				if (vertexColor == null || vertexColor.Length < vertexCount)
					vertexColor = new Ui.Color32[vertexCount];
			}
			else
			{
				vertexColor = null;
			}

			for (int i = 0; i < vertexCount; ++i)
			{
				sample = data[i];

				if (vertexPosition != null)
				{
					Vector3 pos = sample.GetPosition();
					vertexPosition[i] = new Ui.Vector3(pos.X, pos.Y, pos.Z);
				}
				if (vertexNormal != null)
				{
					Vector3 norm = sample.GetNormal();
					vertexNormal[i] = new Ui.Vector3(norm.X, norm.Y, norm.Z);
				}
				if (vertexTexCoord0 != null)
				{
					Vector2 uv = sample.GetTexCoord(0);
					// V is flipped for Unity's bottom-left texture origin, e.g. v = 0.25 becomes
					// 0.75.
					vertexTexCoord0[i] = new Ui.Vector2(uv.X, 1.0f - uv.Y);
				}
				if (vertexColor != null)
				{
					Color color = sample.GetColor();
					vertexColor[i] = new Ui.Color32(color.R, color.G, color.B, color.A);
				}
			}

		}

		/// <param name="vertexCount">Vertex count.</param>
		public Ui.Vector3[] LockPosition(int vertexCount)
		{
			// Unlike SetData, any length mismatch reallocates, so the returned array holds exactly
			// vertexCount entries and its earlier contents are lost.
			if(vertexPosition == null || vertexPosition.Length != vertexCount)
			{
				vertexPosition = new Ui.Vector3[vertexCount];
			}
			return vertexPosition;
		}

		/// <param name="vertexCount">Vertex count.</param>
		public Ui.Vector3[] LockNormal(int vertexCount)
		{
			if(vertexNormal == null || vertexNormal.Length != vertexCount)
			{
				vertexNormal = new Ui.Vector3[vertexCount];
			}
			return vertexNormal;
		}

		/// <param name="vertexCount">Vertex count.</param>
		public Ui.Vector2[] LockUv(int vertexCount)
		{
			if(vertexTexCoord0 == null || vertexTexCoord0.Length != vertexCount)
			{
				vertexTexCoord0 = new Ui.Vector2[vertexCount];
			}
			return vertexTexCoord0;
		}

		/// <param name="vertexCount">Vertex count.</param>
		public Ui.Vector2[] LockUv1(int vertexCount)
		{
			// The second UV set is filled only through this method; SetData leaves it untouched.
			if(vertexTexCoord1 == null || vertexTexCoord1.Length != vertexCount)
			{
				vertexTexCoord1 = new Ui.Vector2[vertexCount];
			}
			return vertexTexCoord1;
		}

		/// <param name="count">Count.</param>
		/// <param name="id">Identifier.</param>
		public void SetDataInfo(int count, MaterialID id)
		{
			vertexCount = count;
			materialId = id;
		}
	}
}
