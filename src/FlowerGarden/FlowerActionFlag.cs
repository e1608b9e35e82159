namespace FlowerGarden
{
	/// <summary>
	/// Bits of the action flags a FlowerActionController is made with; the bit 1 << (i - 1) shows
	/// panel button i. Plant care passes 7 (scissors, flower trash and pot trash buttons, the
	/// FlowerAction Cut, Trash and TrashPot), the bouquet 24 (remove from bouquet and trash
	/// bouquet).
	/// </summary>
	public class FlowerActionFlag
	{
		public const uint Emerge = 0x01;
		public const uint Cut = 0x02;
		public const uint Trash = 0x04;
		public const uint AddToBouquet = 0x08;
		public const uint TrashPot = 0x10;
	}
}
