namespace FlowerGarden
{
	/// <summary>
	/// Turns an amount of added water into plant growth for a given pot.
	/// </summary>
	public class WateringUtils
	{
		public static float ComputeGrowthFromWater(float waterDelta, int potIndex)
		{
			float growthFactor = PlantGroupUtils.GetGrowthFactorForPotIndex(potIndex);
			
			float growth;
			// The tier multiplies 3 * factor * water by 0.7 below 1, 1 below 2, 1.2 below 4, and
			// 1.5 otherwise; e.g. delta 3 with factor 1 gives 10.8.
			if(waterDelta < 1f)
			{
				growth = growthFactor * 3f * waterDelta * 0.7f;
			}
			else
			{
				if(waterDelta < 2f)
				{
					growth = growthFactor * 3f * waterDelta;
				}
				else
				{
					if(waterDelta < 4f)
					{
						growth = growthFactor * 3f * waterDelta * 1.2f;
					}
					else
					{
						growth = growthFactor * 3f * waterDelta * 1.5f;
					}
				}
			}

			return growth;
		}
	}
}
