/*
 * Outcome of sending a bouquet: it failed, it was sent, or it was saved.
 */
using LanvaNor;

namespace FlowerGarden
{
	public enum BouquetSentStatus
	{
		Failed,
		Sent,
		Saved
	}
}
