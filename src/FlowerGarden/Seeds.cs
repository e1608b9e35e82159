/*
 * Holds the seed catalogue in fixed-size arrays and fills it from numbered content folders. Load
 * clears everything, then for each folder registers its group and loads seeds slot by slot until
 * one fails. It then builds each group's list of seed indices, reorders the starter group and sets
 * which seeds are available and on what conditions. SeedUtils turns a seed's numeric properties
 * into localized display strings and plant counts, and maps between group indices and page
 * positions counting only available groups.
 */
using UnityEngine;

// structs with basically public members

namespace FlowerGarden
{
	public struct Seeds
	{
		public const int MAX_GROUP_COUNT = 10;
		public const int MAX_SEED_COUNT = 128;
		public const int MAX_SEEDS_IN_GROUP = 19;

		public SeedGroup[] m_groups;
		public int m_seedCount;
		public Seed[] m_seeds;

		/// <summary>
		/// The int argument only gives the struct a constructor that allocates the arrays.
		/// </summary>
		public Seeds(int parameterless)
		{
			m_seedCount = 0;
			m_groups = new SeedGroup[MAX_GROUP_COUNT];
			for (int i = 0; i < MAX_GROUP_COUNT; ++i)
				m_groups[i] = new SeedGroup(0);
			m_seeds = new Seed[MAX_SEED_COUNT];
			for (int i = 0; i < MAX_GROUP_COUNT; ++i)
				m_seeds[i] = new Seed(0);
		}
		
		public void Load()
		{
			// clear existing
			Reset ();

			// easiest ordering - name directories with numbers and iterate in order
			string path = "Content/Seeds/";
			// Folder order gives group indices 0 to 5, matching the names in AddSeedGroupInPath.
			string[] dirs = new string[] {"00_Default", "01_Bonus", "02_Winter", "03_Love", "04_Gratitude", "05_Joy"};
			
			for (int dir = 0; dir < dirs.Length; ++dir) 
			{
				// 1. read directory info
				// 2. find seeds that match the format and index
				// 3. find/append to the group descriptor
				
				string currentPath = path + dirs[dir];
				// Helpers take this by ref so their writes land in this struct.
				int group = AddSeedGroupInPath(ref this, currentPath, dir);
				LoadSeedsInPath(ref this, currentPath, group);
			}
			
			// data loaded so massage it into a more useful info
			SetSeedIndicesForGroups(ref this);

			SeedGroup starter = m_groups[0];
			m_groups[0].m_available = true;
			// The blanket clear of starter seeds must run before the specific seeds are made
			// available below, or it would undo them.
			for (int i = 0; i < starter.m_count; ++i)
			{
				m_seeds[starter.m_seedIndices[i]].m_available = false;
			}
			m_seeds[0].m_available = true;
			m_seeds[2].m_available = true;
			m_seeds[13].m_available = true;

			// conditional seeds
			m_seeds[11].m_available = true; 
			m_seeds[11].m_unlock.m_flowersGrownSeedIndex = 2; // idx of daisy
			m_seeds[11].m_unlock.m_minPotsGrown = 1;
			m_seeds[11].m_unlock.m_minBouquetsSent = 0;

			m_seeds[4].m_available = true;
			m_seeds[4].m_unlock.m_flowersGrownSeedIndex = 13; // id of Sweetpease
		}
		
		public void Reset()
		{
			for (int i = 0; i < MAX_GROUP_COUNT; ++i)
				m_groups[i] = new SeedGroup(0);
			
			for (int i = 0; i < MAX_SEED_COUNT; ++i)
				m_seeds[i] = new Seed(0);
			
			m_seedCount = 0;
		}
		
		private void LoadSeedsInPath(ref Seeds seeds, string path, int groupIndex)
		{
			bool isStarter = groupIndex == 0;
			// Tries slots 0 to 19 and stops at the first slot LoadSeed cannot read, so a folder's
			// slots must be numbered without gaps.
			for (int i = 0; i < MAX_SEEDS_IN_GROUP+1; ++i)
			{			
				Seed seed = new Seed(0);
				if (!SerializationUtils.LoadSeed(ref seed, i, path, isStarter))
				{
					return; // go on to the next group
				}

				seed.m_indexInGroup = i;
				seed.m_group = groupIndex;
				// The seed is stored by its own id, not by load order, so m_seeds is indexed by
				// id.
				seeds.m_seeds[seed.m_id] = seed;
				seeds.m_seedCount++;
			}
		}
				
		private int AddSeedGroupInPath(ref Seeds seeds, string path, int index)
		{
			// The group is read into a local, changed and stored back into the array, so the
			// change lands whether or not SeedGroup is a value type.
			SeedGroup group = seeds.m_groups[index];
			
			if (group.m_available)
				return -1;
			
			string[] groupName = new string[] {"Common Seeds", "Bonus Seeds", "Seeds of Winter", "Seeds of Love", "Seeds of Gratitude", "Seeds of Joy"};
			
			group.m_available = false;
			group.m_name = groupName[index];
			group.m_dir = path;
			seeds.m_groups[index] = group;
			
			return index;
		}
		
		private void SetSeedIndicesForGroups(ref Seeds seeds)
		{
			for (int s = 0; s < MAX_SEED_COUNT; ++s)
			{
				Seed seed = seeds.m_seeds[s];
				// Slots with id -1 hold no seed and are skipped; the rest are appended to their
				// group in id order.
				if (seed.m_id == -1)
					continue;
				
				SeedGroup group = seeds.m_groups[seed.m_group];

				group.m_seedIndices[group.m_count] = s;
				group.m_count++;
				seeds.m_groups[seed.m_group] = group;
			}

			// Seed 18, Green Rose, should come after 2, Daisy. Doing a little brute force shifting.
			SeedGroup starter = seeds.m_groups[0];
			// Overwrites the first m_count entries of the starter list with a fixed order of seed
			// ids; it has 20 entries, one per slot LoadSeedsInPath can read.
			int[] newOrder = new int[] {0, 1, 2, 13, 3, 11, 18, 4, 5, 10, 17, 8, 9, 12, 19, 16, 6, 14, 7, 15};
			for (int i = 0; i < starter.m_count; ++i)
			{
				starter.m_seedIndices[i] = newOrder[i];
			}
			seeds.m_groups[0] = starter;
		}
	}

	public class SeedUtils
	{
		/// <summary>
		/// Localized once when SeedUtils is first used; indexed by m_care and m_amountFromSeed,
		/// which must be 0 to 4.
		/// </summary>
		private static string[] PlantCare = new string[] {Loc.NSLocalizedString("Piece of cake", null), Loc.NSLocalizedString("Easy", null), Loc.NSLocalizedString("Moderate", null), Loc.NSLocalizedString("Difficult", null), Loc.NSLocalizedString("Experts only", null)}; 
		private static string[] AmountFromSeed = new string[] {Loc.NSLocalizedString("Only one", null), Loc.NSLocalizedString("A couple", null), Loc.NSLocalizedString("A few", null), Loc.NSLocalizedString("Many", null), Loc.NSLocalizedString("Lots and lots", null)}; 
		
		public static int GetPlantCount(Seed seed, Random random)
		{
			// Level 0 gives one plant, levels 1 to 4 draw from rising ranges in random, and any
			// other value gives 4.
			switch (seed.m_amountFromSeed)
			{
			case 0:
				return 1;
			case 1:
				return random.GetInt(2, 3);
			case 2:
				return random.GetInt(4, 6);
			case 3:
				return random.GetInt(6, 9);
			case 4:
				return random.GetInt(9, 12);
			default:
				return 4;
			}
		}
		
		public static int GetSeedGroupCount(Seeds seeds)
		{
			int count = 0;
			for (int i = 0; i < Seeds.MAX_GROUP_COUNT; ++i)
			{
				count += seeds.m_groups[i].m_available ? 1 : 0;
			}
			
			return count;
		}
		
		/// <summary>
		/// Counts the available groups before group; e.g. with groups 0, 2 and 3 available, group 3
		/// is page 2.
		/// </summary>
		public static int GetPageFromGroup(Seeds seeds, int group)
		{
			int page = 0;
			for (int i = 0; i < group; ++i)
			{
				page += seeds.m_groups[i].m_available ? 1 : 0;
			}
			
			return page;
		}

		public static void GetPropertiesString(out string txt, PacketState state, Seed seed)
		{
			// Locked seeds show no text, and unlocked ones show a line only when m_constantBlooms
			// is set.
			if (!state.m_unlocked)
			{
				txt = string.Empty;
				return;
			}

			if (seed.m_constantBlooms)
			{
				txt = Loc.NSLocalizedString("New flowers will grow as older ones are cut.", null);
			}
			else
			{
				txt = string.Empty;
			}
		}

		public static void GetCareString(out string txt, PacketState state, Seed seed)
		{
			if (!state.m_unlocked)
			{
				// Locked seeds show ??? in place of each property.
				txt = "???";
				return;
			}

			txt = PlantCare[seed.m_care];
		}

		public static void GetTimeString(out string txt, PacketState state, Seed seed)
		{
			if (!state.m_unlocked)
			{
				txt = "???";
				return;
			}

			string time = null;
			// Growth time is truncated to whole hours before bucketing; e.g. 30.7 becomes 30,
			// which reads as a few days, and anything below 1 reads as instant.
			int hours = (int)seed.m_growth.m_growthTime;
			if (hours <= 0)
			{
				time = Loc.NSLocalizedString("Instant!", null);
			}
			else if (hours <= 5)
			{
				time = Loc.NSLocalizedString("A few hours", null);
			}
			else if (hours <= 10)
			{
				time = Loc.NSLocalizedString("Overnight", null);
			}
			else if (hours <= 24)
			{
				time = Loc.NSLocalizedString("About a day", null);
			}
			else if (hours <= 72)
			{
				time = Loc.NSLocalizedString("A few days", null);
			}
			else if (hours <= 144)
			{
				time = Loc.NSLocalizedString("About a week", null);
			}
			else
			{
				time = Loc.NSLocalizedString("Quite a while!", null);
			}
			txt = time;
		}

		public static void GetAmountString(out string txt, PacketState state, Seed seed)
		{
			if (!state.m_unlocked)
			{
				txt = "???";
				return;
			}

			txt = AmountFromSeed[seed.m_amountFromSeed];
		}
		
		// search the current groups seeds for the index of the seed
		public static int GetSeedSlotIndexInGroup(SeedGroup group, int seedIndex)
		{
			for (int i = 0; i < group.m_count; ++i)
			{
				if (group.m_seedIndices[i] == seedIndex)
				{
					return i;
				}
			}
			return -1;
		}

		public static int GetSeedGroupInDir(Seeds seeds, int index, int dir)
		{
			// Steps from the group next to index in direction dir, e.g. 1 forward or -1 back,
			// returning the first available group, or -1 on leaving 0 to 9.
			for (int i = index + dir; i >= 0 && i < Seeds.MAX_GROUP_COUNT; i += dir)
			{
				if (seeds.m_groups[i].m_available)
				{
					return i;
				}
			}
			return -1;
		}

		public static int GetSeedGroupInPosition(Seeds seeds, int pos)
		{
			// Inverse of GetPageFromGroup: returns the pos-th available group counting from 0,
			// e.g. position 1 is group 2 when groups 0, 2 and 3 are available, and -1 past the
			// last.
			int found = 0;
			for (int i = 0; i < Seeds.MAX_GROUP_COUNT; ++i)
			{
				if (seeds.m_groups[i].m_available)
				{
					if (found == pos)
					{
						return i;
					}
					else
					{
						found++;
					}
				}
			}
			return -1;
		}

		public static bool BakeSeed(string seedName)
		{
			return true;
		}
	}
}
