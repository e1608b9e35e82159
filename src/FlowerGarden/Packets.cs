namespace FlowerGarden
{
	/// <summary>
	/// One seed packet per seed, so the packet states in GameState cover every seed index.
	/// </summary>
	public class Packets
	{
		public const int MaxPacketCount = Seeds.MAX_SEED_COUNT;
	}
}
