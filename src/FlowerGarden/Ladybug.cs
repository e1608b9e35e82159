/*
 * Plain data for one ladybug: active and touched flags, its rarity, where on the pot it sits, and
 * its pot-relative transform.
 */
using UnityEngine;

namespace FlowerGarden
{
	public struct Ladybug
	{
		public bool active;
		public bool touched;
		
		public enum LadybugType
		{
			Common = 0,
			Uncommon,
			Rare,
		};
		
		public LadybugType type;
		
		public enum LadybugLocation
		{
			RimOutside = 0,
			RimInside,
			Dirt,
			/// <summary>
			/// Count is 3, the number of real locations, because the alias declared after it takes
			/// RimOutside's value 0 and adds no new one.
			/// </summary>
			Count,

			Outside = RimOutside,
		};
		
		public LadybugLocation location;
		
		public Mat4 localToPotTransform;
	}
}
