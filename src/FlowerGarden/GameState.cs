/*
 * GameState is the saved progress record. Write and Read handle the same fields in the same order,
 * followed by exactly MaxPacketCount packet states. Changing either order or count breaks existing
 * saves.
 */
using System.IO;

namespace FlowerGarden
{
	public struct GameState : IReadFromStream, IWriteToStream
	{
		public const uint GameStateVersion = 10;
		public static uint GameStateDataType = MakeFourCc.Do('f', 'g', 's', 't');
		
		public Statistics m_stats;
		public Tutorial m_tutorial;
		public Purchases m_purchases;
		public int m_fertilizerCount;
		public int m_greenThumbPoints;
		public int m_credits;
		public double m_timeOfNextRequest;
		public int m_colorDustCount;
		public PacketState[] m_packets;
		
		/// <summary>
		/// Starting values for a new game: 6 fertilizer, 50 points, 5 color dust, and the first
		/// three packets unlocked.
		/// </summary>
		public GameState(int parameterless)
		{
			m_stats = new Statistics(0);
			m_tutorial = new Tutorial();
			m_purchases = new Purchases(0);
			m_fertilizerCount = 6;
			m_greenThumbPoints = 50;
			m_credits = 0;
			m_timeOfNextRequest = 0.0;
			m_colorDustCount = 5;
			m_packets = new PacketState[Packets.MaxPacketCount];
			
			// unlock starting packets
			m_packets[0].m_unlocked = true;
			m_packets[1].m_unlocked = true;
			m_packets[2].m_unlocked = true;
		}
		
		public void Write(BinaryWriter writer)
		{
			m_stats.Write(writer);
			m_tutorial.Write(writer);
			m_purchases.Write(writer);
			writer.Write(m_fertilizerCount);
			writer.Write(m_greenThumbPoints);
			writer.Write(m_credits);
			writer.Write(m_timeOfNextRequest);
			writer.Write(m_colorDustCount);
			for(int i = 0; i < Packets.MaxPacketCount; ++i)
			{
				m_packets[i].Write(writer);
			}
		}
		
		/// <summary>
		/// Fills the existing m_packets array in place. It therefore needs an instance built with
		/// the int constructor, because a default GameState has a null array.
		/// </summary>
		public void Read(BinaryReader reader)
		{
			m_stats.Read(reader);
			m_tutorial.Read(reader);
			m_purchases.Read(reader);
			m_fertilizerCount = reader.ReadInt32();
			m_greenThumbPoints = reader.ReadInt32();
			m_credits = reader.ReadInt32();
			m_timeOfNextRequest = reader.ReadDouble();
			m_colorDustCount = reader.ReadInt32();
			for(int i = 0; i < Packets.MaxPacketCount; ++i)
			{
				m_packets[i].Read(reader);
			}
		}
	}
}
