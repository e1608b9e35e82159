/*
 * FlowerGarden pre-allocates one PlantGroup per slot plus a shared PlantGroupInstance, creating
 * its resources in the constructor and releasing them in the finalizer. FlowerGardenUtils answers
 * questions about the pots. Per-garden queries map garden g's local slot i to index g *
 * MaxPlantGroupCountPerGarden + i, so each garden owns one consecutive block. The file also holds
 * fixed app parameters and two small model structs.
 */
using System;
using System.IO;


namespace	FlowerGarden
{
	public class	FlowerGarden
	{
		public FlowerGarden(int parameterless)
		{
			m_plantGroups = new PlantGroup[PlantGroupUtils.MaxPlantGroupCount];
			for( int i = 0; i < m_plantGroups.Length; ++i )
			{
				m_plantGroups[i] = new PlantGroup();
			}
			m_groupInstance = new PlantGroupInstance(0);
			m_groupInstance.CreateResources();
		}

		/// <summary>
		/// A .NET finalizer runs on the garbage collector's schedule, so these resources are freed
		/// at no fixed time after the garden becomes unreachable.
		/// </summary>
		~FlowerGarden()
		{
			m_groupInstance.DestroyResources();
		}
		
		public PlantGroupInstance	m_groupInstance;
		public PlantGroup[] m_plantGroups;
	}
	
	public class FlowerGardenUtils
	{
		public const int MaxPlantGroups = PlantGroupUtils.MaxPlantGroupCountPerGarden;
		public const int NrPlantGroupsPerGarden = PlantGroupUtils.MaxPlantGroupCountPerGarden;

    	/// <summary>
    	/// Returns -1 when no enabled pot is active.
    	/// </summary>
    	public static int GetFirstActivePot(FlowerGarden garden)
		{
			for( int i = 0; i < garden.m_plantGroups.Length; ++i )
			{
				if( garden.m_plantGroups[i].m_enabled && garden.m_plantGroups[i].m_active )
				{
					return i;
				}
			}
			
			return -1;
		}
		
		/// <summary>
		/// An empty pot is enabled but inactive; returns -1 when none exists.
		/// </summary>
		public static int GetFirstEmptyPot(FlowerGarden garden)
		{
			for( int i = 0; i < garden.m_plantGroups.Length; ++i )
			{
				if( garden.m_plantGroups[i].m_enabled && !garden.m_plantGroups[i].m_active )
				{
					return i;
				}
			}

			return -1;
		}
		
		/// <summary>
		/// Searches only garden gardenId's block. With N pots per garden, garden 1 covers indices N
		/// to 2N-1. The returned index is global, not local.
		/// </summary>
		public static int GetFirstEmptyPotInGarden(FlowerGarden garden, GardenId gardenId)
		{
			for( int i = 0; i < PlantGroupUtils.MaxPlantGroupCountPerGarden; ++i )
			{
				int potIndex = i + (int)gardenId * PlantGroupUtils.MaxPlantGroupCountPerGarden;
				if( garden.m_plantGroups[potIndex].m_enabled && !garden.m_plantGroups[potIndex].m_active )
				{
					return potIndex;
				}
				
			}
			return -1;
		}
		
		public static int GetPotCountWithSeed(FlowerGarden garden, int seedIndex)
		{
			int potCount = 0;
			for( int i = 0; i < PlantGroupUtils.MaxPlantGroupCount; ++i )
			{
				PlantGroup pot = garden.m_plantGroups[i];
				// A pot's seed is identified by its first plant only.
				if( pot.m_active && pot.m_plantInfos[0].m_seedIndex == seedIndex )
				{
					potCount++;
				}
			}
			return potCount;
		}
		
		public static int GetPotCountDryingInLessThan(FlowerGarden garden, float seconds, double localTime)
		{
			int potCount = 0;
			
			for(int i = 0; i < PlantGroupUtils.MaxPlantGroupCount; ++i )
			{
				PlantGroup pot = garden.m_plantGroups[i];

				// Pots whose dry level is effectively zero are skipped and never counted.
				if( !pot.m_active || pot.m_water.m_dryLevel < 0.0001f )
				{
					continue;
				}
				
				float dryFactor = PlantGroupUtils.GetDryFactorForPotIndex(i);
				float secondsUntilDry = PlantGroupUtils.GetSecondsUntilDry(pot, localTime, dryFactor);
								
				if( secondsUntilDry <= seconds )
				{
					potCount++;
				}
			}
			return potCount;
		}
		
		public static int GetPotCountDriedInGarden(FlowerGarden garden, GardenId gardenId)
		{
			int potCount = 0;
			for( int _i = 0; _i < PlantGroupUtils.MaxPlantGroupCountPerGarden; ++_i )
			{
				int i = _i + (int)gardenId*PlantGroupUtils.MaxPlantGroupCountPerGarden;
				PlantGroup pot = garden.m_plantGroups[i];				
				if( !pot.m_active )
				{
					continue;
				}
				
				// Strict comparisons: a pot exactly at its dry level or overwater level is not
				// counted.
				if(pot.m_water.m_current < pot.m_water.m_dryLevel)
				{
					potCount++;
				}
			}
			return potCount;
		}
		
		public static int GetPotCountOverwateredInGarden(FlowerGarden garden, GardenId gardenId)
		{
			int potCount = 0;
			for( int _i = 0; _i < PlantGroupUtils.MaxPlantGroupCountPerGarden; ++_i )
			{
				int i = _i + (int)gardenId*PlantGroupUtils.MaxPlantGroupCountPerGarden;
				PlantGroup pot = garden.m_plantGroups[i];				
				if( !pot.m_active )
				{
					continue;
				}
				
				if(pot.m_water.m_current > pot.m_water.m_overwaterLevel)
				{
					potCount++;
				}
			}
			return potCount;
		}
		
		public static int GetPotGrownCountInGarden(FlowerGarden garden, GardenId gardenId)
		{
			int potCount = 0;
			for( int _i = 0; _i < PlantGroupUtils.MaxPlantGroupCountPerGarden; ++_i )
			{
				int i = (int)gardenId*PlantGroupUtils.MaxPlantGroupCountPerGarden + _i;
				PlantGroup pot = garden.m_plantGroups[i];				
				if( !pot.m_active )
				{
					continue;
				}

				if(PlantGroupUtils.GetGrowthPercentage(pot) >= 1.0f)
				{
					potCount++;
				}
			}
			return potCount;
		}
		
		/// <summary>
		/// Zeroes the first MAX_SEED_COUNT entries, then counts fully grown pots by their first
		/// plant's seed index. The array must be at least that long.
		/// </summary>
		public static void GetPotGrownArrayInGarden(FlowerGarden garden, int[] potCountArray, GardenId gardenId)
		{
			for( int i = 0; i < Seeds.MAX_SEED_COUNT; ++i )
			{
				potCountArray[i] = 0;
			}

			for( int _i = 0; _i < PlantGroupUtils.MaxPlantGroupCountPerGarden; ++_i )
			{
				int i = (int)gardenId*PlantGroupUtils.MaxPlantGroupCountPerGarden + _i;
				PlantGroup pot = garden.m_plantGroups[i];				
				if( !pot.m_active )
				{
					continue;
				}				
				if(PlantGroupUtils.GetGrowthPercentage(pot) >= 1.0f)
				{
					potCountArray[pot.m_plantInfos[0].m_seedIndex]++;
				}
			}
		}

		public static void SetUpDefaultGarden(FlowerGarden flowerGarden, Seeds seeds, Random r)
		{
			// A fixed seed of 2 makes the default pot's layout identical on every run.
			Random deterministicR = new Random();
			deterministicR.SetSeed(2);
			
			// Fills pot 4 with 6 plants of seed 0, then sets its age and places its water 1 above
			// the dry level, so it starts neither dry nor at the threshold.
			PlantGroupUtils.Create(ref flowerGarden.m_plantGroups[4], 6, ref seeds.m_seeds[0], 50.0f, deterministicR, TimeUtils.GetAbsoluteTime());
			
			flowerGarden.m_plantGroups[4].m_age = 34.0f;
			flowerGarden.m_plantGroups[4].m_water.m_current = flowerGarden.m_plantGroups[4].m_water.m_dryLevel + 1.0f;	
			flowerGarden.m_plantGroups[4].m_water.m_lastWateringLevel = flowerGarden.m_plantGroups[4].m_water.m_current;
		}
	}
	
	public	class FGParams
		{
		public const string Server = "http://flowers.example";
		public const string ServerAndroid = "http://fgandroid.example";
		
		public const string Server2 = "http://flowershop.example";
		public const string DLCDir = "DLC";
		
		public const float TitleHalfFadeTime = 1.0f;
		public const float BackgroundDimAlpha = 0.4f;
		
		public const float SlideInOutDuration = 0.3f;
		
		/// <summary>
		/// 30 * 60 = 1800 seconds, i.e. 30 minutes.
		/// </summary>
		public const float SecondsBeforeDryNotification = 30 * 60;

		public const int MaxAchievementCount = 64;
		public const string PlatformName = "device";
	}
	
	public struct FlowerModel
	{
		public Mat4	m_transform;
		public PetalsModel	m_petals;
		public PetalsModel	m_sepals;
		public FlowerBodyModel	m_body;
		public FlowerBodyModel	m_head;
		
		/// <summary>
		/// The int argument is ignored; unlike default initialization, this constructor gives an
		/// identity transform and fresh sub-models.
		/// </summary>
		public FlowerModel(int parameterless)
		{
			m_transform = Mat4.Identity;
			m_petals = new PetalsModel();
			m_sepals = new PetalsModel();
			m_body = new FlowerBodyModel();
			m_head = new FlowerBodyModel();
		}
	}
	
	public struct FlowerVolume
	{
		public Mat4	m_transform;
		public float	m_xzRadius;
		
		public FlowerVolume(int parameterless)
		{
			m_transform = Mat4.Identity;
			m_xzRadius = 0.01f;
		}
	}
}
