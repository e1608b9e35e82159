namespace FlowerGarden
{
	public class MakeFourCc
	{
		/// <summary>
		/// Packs four characters with the first in the lowest byte, so the tag equals what
		/// BinaryReader.ReadUInt32 returns for a file that starts with those four characters:
		/// Do('f','g','s','d') matches a file beginning "fgsd".
		/// </summary>
		public static uint Do(char c0, char c1, char c2, char c3)
		{
			return (uint)(byte)c0 | ((uint)(byte)c1 << 8) | ((uint)(byte)c2 << 16) | ((uint)(byte)c3 << 24);
		}
	}
}
