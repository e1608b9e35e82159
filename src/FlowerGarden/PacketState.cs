/*
 * Two flags per packet, each written and read as a one-byte boolean, in matching order.
 */
using System.IO;

namespace FlowerGarden
{
	public struct PacketState : IReadFromStream, IWriteToStream
	{
		public bool m_unlocked;
		public bool m_new;
		
		public void Write(BinaryWriter writer)
		{
			writer.Write(m_unlocked);
			writer.Write(m_new);
		}
		
		public void Read(BinaryReader reader)
		{
			m_unlocked = reader.ReadBoolean();
			m_new = reader.ReadBoolean();
		}
	}
}
