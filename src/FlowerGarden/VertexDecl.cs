namespace FlowerGarden
{
	/// <summary>
	/// How one vertex attribute is stored: the number of floats it takes (the value is that
	/// count, as written in model files).
	/// </summary>
	public enum VertexElementFormat
	{
		Model2f = 2,
		Model3f = 3,
	}

	/// <summary>
	/// The kind of a vertex attribute. The game declares every attribute as Position and tells
	/// them apart by the usage index, which is the attribute slot (see VertexDeclElement).
	/// </summary>
	public enum VertexElementUsage
	{
		Position = 0,
	}

	/// <summary>
	/// One attribute of a vertex layout. The index is the attribute slot: 0 position, 1 normal,
	/// 2 first texture coordinate, 3 second texture coordinate.
	/// </summary>
	public struct VertexDeclElement
	{
		public const int PositionSlot = 0;
		public const int NormalSlot = 1;
		public const int TexCoord0Slot = 2;
		public const int TexCoord1Slot = 3;

		public VertexElementFormat m_format;
		public VertexElementUsage m_usage;
		public int m_index;

		public VertexDeclElement(VertexElementFormat format, VertexElementUsage usage, int index)
		{
			m_format = format;
			m_usage = usage;
			m_index = index;
		}
	}

	/// <summary>
	/// A vertex layout: the attributes in the order they are packed in a vertex, with no
	/// padding between them, and the same layout as an XNA vertex declaration.
	/// </summary>
	public class VertexDecl
	{
		public VertexDeclElement[] m_elements;
		public int m_count;
		public Microsoft.Xna.Framework.Graphics.VertexDeclaration xnaVtxDecl;

		/// <summary>
		/// Uses the first count entries of elements.
		/// </summary>
		public VertexDecl(VertexDeclElement[] elements, int count)
		{
			m_elements = new VertexDeclElement[count];
			System.Array.Copy(elements, m_elements, count);
			m_count = count;
			xnaVtxDecl = VertexDeclUtils.CreateXnaVertexDeclaration(this);
		}
	}
}
