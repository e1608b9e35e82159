using System;
using System.IO;

using XnaGraphics = Microsoft.Xna.Framework.Graphics;

namespace FlowerGarden
{
	public class VertexDeclUtils
	{
		/// <summary>
		/// Bytes one vertex takes: 4 per float of every element. Position and normal (Model3f
		/// each) give 24 bytes.
		/// </summary>
		public static int GetSizeInBytes(VertexDecl decl)
		{
			int size = 0;
			for (int i = 0; i < decl.m_count; ++i)
			{
				size += GetSizeInBytes(decl.m_elements[i].m_format);
			}
			return size;
		}

		public static int GetSizeInBytes(VertexElementFormat format)
		{
			switch (format)
			{
				case VertexElementFormat.Model2f: return 2 * sizeof(float);
				case VertexElementFormat.Model3f: return 3 * sizeof(float);
				default: throw new InvalidDataException("Unknown vertex element format " + (int)format);
			}
		}

		/// <summary>
		/// Byte offset of element index within a vertex.
		/// </summary>
		public static int GetOffset(VertexDecl decl, int index)
		{
			int offset = 0;
			for (int i = 0; i < index; ++i)
			{
				offset += GetSizeInBytes(decl.m_elements[i].m_format);
			}
			return offset;
		}

		/// <summary>
		/// The XNA declaration of the same layout: slot 0 is the position, 1 the normal, 2 and 3
		/// texture coordinates 0 and 1.
		/// </summary>
		public static XnaGraphics.VertexDeclaration CreateXnaVertexDeclaration(VertexDecl decl)
		{
			XnaGraphics.VertexElement[] elements = new XnaGraphics.VertexElement[decl.m_count];
			for (int i = 0; i < decl.m_count; ++i)
			{
				VertexDeclElement e = decl.m_elements[i];
				XnaGraphics.VertexElementFormat format = e.m_format == VertexElementFormat.Model2f
					? XnaGraphics.VertexElementFormat.Vector2
					: XnaGraphics.VertexElementFormat.Vector3;
				XnaGraphics.VertexElementUsage usage;
				int usageIndex = 0;
				switch (e.m_index)
				{
					case VertexDeclElement.PositionSlot: usage = XnaGraphics.VertexElementUsage.Position; break;
					case VertexDeclElement.NormalSlot: usage = XnaGraphics.VertexElementUsage.Normal; break;
					case VertexDeclElement.TexCoord0Slot: usage = XnaGraphics.VertexElementUsage.TextureCoordinate; break;
					case VertexDeclElement.TexCoord1Slot: usage = XnaGraphics.VertexElementUsage.TextureCoordinate; usageIndex = 1; break;
					default: throw new InvalidDataException("Unknown vertex attribute slot " + e.m_index);
				}
				elements[i] = new XnaGraphics.VertexElement(GetOffset(decl, i), format, usage, usageIndex);
			}
			return new XnaGraphics.VertexDeclaration(GetSizeInBytes(decl), elements);
		}
	}
}
