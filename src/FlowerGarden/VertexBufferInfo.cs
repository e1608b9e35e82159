using System.IO;

namespace FlowerGarden
{
	/// <summary>
	/// Header of a vertex buffer record in a model file (.model). All values are little-endian:
	///   uint32 tag                'fgvb' (resourceTag)
	///   int32  payloadSizeInBytes bytes after these two fields up to the end of the record
	///                             (8 + 12 * elementCount + vertexCount * vertex size)
	///   int32  vertexCount
	///   int32  elementCount
	///   elementCount times: int32 format (VertexElementFormat: 2 or 3 floats),
	///                       int32 usage (VertexElementUsage, 0), int32 index (attribute slot:
	///                       0 position, 1 normal, 2 and 3 texture coordinates)
	/// The vertex data follows: vertexCount vertices of VertexDeclUtils.GetSizeInBytes(decl)
	/// bytes, each the elements' floats packed in declaration order. Texture coordinates have
	/// v = 0 at the top row of the texture.
	/// </summary>
	public class VertexBufferInfo : ResourceInfo
	{
		public static readonly uint resourceTag = MakeFourCc.Do('f', 'g', 'v', 'b');

		public int vertexCount;
		public VertexDecl decl;

		public VertexBufferInfo()
			: base(resourceTag)
		{
		}

		/// <summary>
		/// Reads the header only; the vertex data stays in the stream for the caller. A record
		/// with another tag is left after its tag and size, for the caller to reject.
		/// </summary>
		public override void Read(BinaryReader source)
		{
			base.Read(source);
			if (tag != resourceTag)
			{
				return;
			}
			vertexCount = source.ReadInt32();
			int elementCount = source.ReadInt32();
			if (vertexCount < 0 || elementCount < 0)
			{
				throw new InvalidDataException("Negative count in vertex buffer header");
			}
			VertexDeclElement[] elements = new VertexDeclElement[elementCount];
			for (int i = 0; i < elementCount; ++i)
			{
				VertexElementFormat format = (VertexElementFormat)source.ReadInt32();
				VertexElementUsage usage = (VertexElementUsage)source.ReadInt32();
				int index = source.ReadInt32();
				elements[i] = new VertexDeclElement(format, usage, index);
			}
			decl = new VertexDecl(elements, elementCount);
		}
	}
}
