using System.IO;
#if XNA
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
#else
using LanvaNor;
#endif

namespace FlowerGarden
{
	public class ResourceInfo
	{
		public uint tag;
		public int payloadSizeInBytes;

		public ResourceInfo(uint tag)
		{
			this.tag = tag;
		}

		public virtual void Read(BinaryReader source)
		{
			tag = source.ReadUInt32();
			payloadSizeInBytes = source.ReadInt32();
		}
	}
}
