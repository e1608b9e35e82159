/*
 * Numbers the purchasable products from 0 to 22, with Invalid at -1 to mean no product.
 */
using UnityEngine;

namespace FlowerGarden
{
	public enum ProductId
	{
		Invalid = -1,
		SeedsCommon = 0,
		SeedsBonus = 1,
		ExtraPots = 2,
		Fertilizer = 3,
		GardenOutdoor = 4,
		SeedsWinter = 5,
		Greenhouse = 6,
		SeedsLove = 7,
		Fertilizer2 = 8,
		Fertilizer3 = 9,
		SeedsGratitude = 10,
		Fertilizer1Gift = 11,
		Fertilizer2Gift = 12,
		Fertilizer3Gift = 13,
		Fertilizer4 = 14,
		SeedsJoy = 15,
		GreenThumbPoints = 16,
		GardenSecret = 17,
		Credit = 18,
		ColorDust1 = 19,
		ColorDust2 = 20,
		ColorDust3 = 21,
		ColorDust4 = 22,
		
		/// <summary>
		/// Count is 23, one past ColorDust4; MaxProducts equals it, and ColorDust aliases the first
		/// dust product, 19.
		/// </summary>
		Count,

		MaxProducts = Count,
		ColorDust = ColorDust1
	};
}
