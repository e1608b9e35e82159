using System;
using LanvaNor;
using StorageUtils;

namespace FlowerGarden
{
    public class BouquetRequestUtils
    {
        private const int FlavorTextCount = 44;

        private static readonly int[] MinFlowerCount = new int[] { 5, 3, 2 };
        private static readonly int[] MaxFlowerCount = new int[] { 12, 6, 4 };

        /// <summary>
        /// Checks a loaded request before it is shown; only the first flowerTypeCount slots are
        /// checked.
        /// </summary>
        public static bool IsValid(BouquetRequest request, Seeds seeds)
        {
            // inactive requests are always valid. they will never be displayed.

            if (!request.active)
            {
                return true;
            }

            if ((request.flowerTypeCount < 1) || (request.flowerTypeCount > BouquetRequestParams.MaxFlowerTypeCount))
            {
                return false;
            }

            if ((request.flavorTextIndex < 0) || (request.flavorTextIndex >= FlavorTextCount))
            {
                return false;
            }

            for (int i = 0; i < request.flowerTypeCount; ++i)
            {
                int index = request.seedIndices[i];

                // 128 matches the flowerTypeCounts table in BouquetMeetsRequest, so an index
                // outside it would overflow that array.
                if ((index < 0) || (index >= Seeds.MAX_SEED_COUNT))
                {
                    return false;
                }

                // protect against serializing a request for a flower that
                // does not exist.

                if (seeds.m_seeds[index].m_id == -1)
                {
                    return false;
                }
            }

            return true;
        }

        public static void Save(BouquetRequest request)
        {
            SerializationUtils.SaveBouquetRequest(request);
        }

        public static bool Load(ref BouquetRequest request)
        {
            return SerializationUtils.LoadBouquetRequest(ref request);
        }

        public static bool BouquetMeetsRequest(BouquetRequest request, Bouquet bouquet)
        {
            if (!request.active)
            {
                return false;
            }

            //
            // Encode the bouquet as a distribution of flower
            // types to flowers in each plant type.
            //

            int[] flowerTypeCounts = new int[Seeds.MAX_SEED_COUNT];
            // Only flowers at least 70% grown are counted, so young flowers in the bouquet do not
            // satisfy the request.
            BouquetUtils.CountFlowersWithMinGrowthPercent(bouquet, flowerTypeCounts, BouquetRequestParams.MinAgePercentage);

            //
            // Check that each flower type meets
            // or exceeds the requirement.
            //

            for (int i = 0; i < request.flowerTypeCount; ++i)
            {
                int seedIndex = request.seedIndices[i];
                int requiredAmount = request.flowerAmount[i];
                int bouquetAmount = flowerTypeCounts[seedIndex];
                // Having more than required passes; only a shortfall in any listed type fails.
                if (requiredAmount > bouquetAmount)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Assumes request starts with flowerTypeCount 0, as the loop increments it and
        /// IsSeedIndexPresent reads it.
        /// </summary>
        public static void Generate(ref BouquetRequest request, Seeds seeds, PacketState[] packets, Random random)
        {
            // Seeding from the clock makes two requests in the same time unit identical.
            random.SetSeed((int)TimeUtils.GetAbsoluteTime());

            request.active = true;
            request.seen = false;

            // Both bounds appear to be inclusive, since type indexes the three-entry count tables
            // with type - 1.
            int type = random.GetInt(1, BouquetRequestParams.MaxFlowerTypeCount);
            int minFlowerCount = MinFlowerCount[type - 1];
            int maxFlowerCount = MaxFlowerCount[type - 1];

            bool firstPlantTypeAlwaysAvailable = false;

            // Index 0 can fill only one slot; a second failed lookup ends the loop early, so the
            // request may have fewer types than chosen.
            for (int i = 0; i < type; ++i)
            {
                int flowerIndex = GenerateUniqueSeedIndex(request, seeds, packets, random);
                if (flowerIndex == -1)
                {
                    if (firstPlantTypeAlwaysAvailable)
                    {
                        // make the request a minimal request.
                        break;
                    }
                    else
                    {
                        // make the request a standard request, which always has an available flower type.
                        flowerIndex = 0;
                        firstPlantTypeAlwaysAvailable = true;
                    }
                }

                request.seedIndices[i] = flowerIndex;
                // Ranges shrink as types grow: one type needs 5 to 12, three types need 2 to 4
                // each.
                request.flowerAmount[i] = random.GetInt(minFlowerCount, maxFlowerCount);

                request.flowerTypeCount++;
            }

            request.rewardPoints = CalculateRewardPoints(request, seeds, packets, random);
            request.flavorTextIndex = random.GetInt(0, FlavorTextCount - 1);
        }

        // generate a reward for the given bouquet request.
        //
        // a bouquet request consists of one or more distinct flowers and
        // a count for each
        // rewarding more points for:
        // - flowers that require lots of time
        // - flowers whose seed packets are still locked
        // - more flowers per plant of that type
        //
        // this function uses the following schema:
        //
        //  (popularity of flower in bouquet) * (rarity) * (minutes to grow a flower) *
        //      (flowers in bouquet per plant of that type)

        private static int CalculateRewardPoints(BouquetRequest request, Seeds seeds, PacketState[] packets, Random random)
        {
            float points = 0.0f;

            for (int i = 0; i < request.flowerTypeCount; ++i)
            {
                int seedIndex = request.seedIndices[i];
                Seed seed = seeds.m_seeds[seedIndex];

                // time taken to grow.
                float grow = seed.m_growth.m_germinationTime + seed.m_growth.m_growthTime;

                // Seeds growing in under 12 time units are treated as common and score 30% less.
                float rarity = grow < 12 ? 0.7f : 1.0f;

                float popularity = packets[seedIndex].m_unlocked ? 1.0f : 1.2f;

                int plantCount = SeedUtils.GetPlantCount(seed, random);

                // Example: 12 flowers over 2 plants gives 0.5*12/2 = 3; the result is never below
                // 1.
                int flowerCount = (int)Math.Max(1, 0.5f * request.flowerAmount[i] / plantCount);

                float pointsPerType = popularity * rarity * grow * flowerCount;
                points += pointsPerType;
            }

            // scale by a constant overall; reconciling all of our made up
            // numbers can't be scientific. :)

            int scaledPoints = Math.Max(10, 10 * ((int)((1.4f * points) / 10.0f) + 1));

            return scaledPoints;
        }

        private static int GenerateUniqueSeedIndex(BouquetRequest request, Seeds seeds, PacketState[] packets, Random random)
        {
            // bail after a fixed number of iterations so this can never
            // stall forever. -1 means no seed index was found.

            for (int tries = 0; tries < 1000; ++tries)
            {
                // Draws from the first ten plant groups only; groups beyond index 9 are never
                // picked.
                int plantTypeIndex = random.GetInt(0, 9);

                SeedGroup group = seeds.m_groups[plantTypeIndex];

                // this group has no available flowers.

                if (!group.m_available) continue;

                // Starts at 1, so the group's first seed is never chosen here.
                int seedCountIndex = random.GetInt(1, group.m_count - 1);
                int flowerSeedIndex = group.m_seedIndices[seedCountIndex];
                Seed seed = seeds.m_seeds[flowerSeedIndex];

                if (!seed.m_available)
                {
                    continue;
                }

                // ensure this flower is not simply repeated.

                if (IsSeedIndexPresent(request, flowerSeedIndex))
                {
                    continue;
                }

                // skip locked seeds whose unlock depends on another seed
                // that is still locked.

                PacketState packetState = packets[flowerSeedIndex];

                if (!packetState.m_unlocked)
                {
                    int minPotsGrown = seed.m_unlock.m_minPotsGrown;
                    int grownSeedIndex = seed.m_unlock.m_flowersGrownSeedIndex;
                    // Negative values mark a seed with no unlock that depends on another seed.
                    bool conditionalUnlock = (minPotsGrown >= 0) && (grownSeedIndex >= 0);

                    if (conditionalUnlock)
                    {
                        PacketState grownSeedPacketState = packets[grownSeedIndex];

                        if (!grownSeedPacketState.m_unlocked)
                        {
                            continue;
                        }
                    }
                }

                return flowerSeedIndex;
            }

            // Returned after 1000 failed draws, which Generate treats as no seed found.
            return -1;
        }

        private static bool IsSeedIndexPresent(BouquetRequest request, int seedIndex)
        {
            for (int i = 0; i < request.flowerTypeCount; ++i)
            {
                if (seedIndex == request.seedIndices[i])
                {
                    return true;
                }
            }

            return false;
        }
    }
}
