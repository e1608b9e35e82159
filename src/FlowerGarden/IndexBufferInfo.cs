using System.IO;

namespace FlowerGarden
{
	/// <summary>
	/// Header of an index buffer record in a model file (.model), little-endian:
	///   uint32 tag                'fgib' (resourceTag)
	///   int32  payloadSizeInBytes bytes after these two fields up to the end of the record
	///                             (4 + 2 * indexCount)
	///   int32  indexCount
	/// followed by indexCount 16-bit indices, three per triangle.
	/// </summary>
	public class IndexBufferInfo : ResourceInfo
	{
		public static readonly uint resourceTag = MakeFourCc.Do('f', 'g', 'i', 'b');

		public int indexCount;

		public IndexBufferInfo()
			: base(resourceTag)
		{
		}

		/// <summary>
		/// Reads the header only; the indices stay in the stream for the caller.
		/// </summary>
		public override void Read(BinaryReader source)
		{
			base.Read(source);
			if (tag != resourceTag)
			{
				return;
			}
			indexCount = source.ReadInt32();
			if (indexCount < 0)
			{
				throw new InvalidDataException("Negative count in index buffer header");
			}
		}
	}
}
