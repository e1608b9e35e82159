/*
 * The four tabs, Garden = 0 through Shop = 3, in order.
 */
using UnityEngine;

namespace FlowerGarden
{
	public enum TabName
	{
		Garden = 0,
		Bouquet,
		Seeds,
		Shop		
	}
}
