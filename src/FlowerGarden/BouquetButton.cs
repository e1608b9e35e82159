/*
 * Names the bouquet screen buttons; Count gives how many there are.
 */
using Microsoft.Xna.Framework;
using LanvaNor;


namespace FlowerGarden
{
	public enum BouquetButton
	{
		BackgroundButton,
		Help,
		GreenThumb,
		Count
	}
}
