/*
 * Static helpers for the bouquet screen. They build the chain of matrices that places each flower
 * in the bouquet, the bouquet in the world, and the world in the camera and projection. They also
 * find which flower a touch ray hits, reshuffle flower order, and derive counts and points from
 * bouquet and seed data. The helpers share no state and write results into out or ref parameters.
 * GetIndexOfClosestIntersectingPlant combines each flower's stored m_transform, written by
 * ComputeFlowerToBouquet, with its simulated stem pose, so that transform must be current before
 * hit testing.
 */
using System;

namespace FlowerGarden {
    public class BouquetUtils {
        /// <summary>
        /// Composes a downward offset of 0.05 with a 0.2 radian tilt about X, then with a Y
        /// rotation built from the flower's m_yRot and its plant position, writing the result
        /// directly into flower.m_transform.
        /// </summary>
        public static void ComputeFlowerToBouquet(ref BouquetFlower flower) {
            Mat4 stemTilt = new Mat4(Mat4.Axis.XAxis, 0.2f);
            Mat4 posTransform = new Mat4(new Vec4(0, -0.05f, 0, 1));
            Mat4 rotTransform;
            Mat4.Mat4Mul(out rotTransform, posTransform, stemTilt);
            Mat4 yRot = new Mat4(Mat4.Axis.YAxis, flower.m_yRot, flower.m_info.m_pos);
            Mat4.Mat4Mul(out flower.m_transform, rotTransform, yRot);
        }

        /// <summary>
        /// Backgrounds below UnlockedBackgroundCountByDefault are free, so only the rest are
        /// checked, and each has a seen bit at index ii minus that count. For example, with a
        /// default count of 2, background 5 uses bit 3. Returns true for the first background whose
        /// point threshold is met but whose bit is clear.
        /// </summary>
        public static bool IsNewBackgroundAvailable(int currentPoints, uint seenFlags) {
            for (int ii = BouquetParams.UnlockedBackgroundCountByDefault; ii < BouquetParams.BackgroundTextureCount; ii++) {
                int pointsToUnlock = BouquetParams.BackgroundInfos[ii].pointsToUnlock;
                bool unlocked = pointsToUnlock <= currentPoints;
                if (unlocked) {
                    bool seen = ((int)seenFlags & (1 << (ii - BouquetParams.UnlockedBackgroundCountByDefault))) != 0;
                    if (!seen) {
                        return true;
                    }
                }
            }
            return false;
        }

        public static void ComputeBouquetToWorld(out Mat4 bouquetToWorld, Bouquet bouquet) {
            // The Y rotation is combined with the negated X tilt, then the translation row is
            // overwritten so the bouquet is placed only at height m_yPos.
            Mat4.Mat4Mul(out bouquetToWorld,
                         new Mat4(Mat4.Axis.YAxis, bouquet.m_yRot),
                         new Mat4(Mat4.Axis.XAxis, -bouquet.m_xRot));
            bouquetToWorld.v3 = new Vec4(0, bouquet.m_yPos, 0, 1);
        }

        public static void ComputeWorldToView(out Mat4 worldToView, Bouquet bouquet) {
            CameraUtils.CreateWorldToCameraTransform(out worldToView, new Vec4(0, 0, 0), bouquet.m_dist, 0, 0);
        }

        public static void ComputeProjection(out Mat4 proj, Rect viewport, float fovY) {
            // Rects here are top, bottom, left, right, so for a viewport starting at 0 this is
            // width over height; the near and far planes are fixed at 1.9 and 5.5.
            float aspectRatio = viewport.right / viewport.bottom;
            ProjectionUtils.CreatePerspectiveMatrix(out proj, fovY, aspectRatio,
              1.9f, 5.5f);
        }

        public static int GetIndexOfClosestIntersectingPlant(Ray rayPotSpace, float maxDist, Bouquet bouquet,
                                             PlantGroupInstance instance) {
            // This value is compared against squared distances, so 1000 limits hits to about 31.6
            // units from the ray start. The method returns -1 when no active flower lies within
            // maxDist.
            float closestDist = 1000;
            int index = -1;

            for (int ii = 0; ii < bouquet.m_flowerCount; ii++) {
                PlantInfo info = bouquet.m_flowers[ii].m_info;
                if (!info.m_active) {
                    continue;
                }
                PlantSimulationState state = instance.m_states[ii];

                FlowerVolume volume = new FlowerVolume(0);
                // The stem pose at index m_lengthSegments is combined with the flower's bouquet
                // transform to place the hit volume. Its radius adds the petal length to the
                // arrangement radius.
                Mat4.Mat4Mul(out volume.m_transform, state.m_stem.m_pose[(int)info.m_stemInfo.m_lengthSegments], bouquet.m_flowers[ii].m_transform);
                volume.m_xzRadius = info.m_petalInfo.m_length + info.m_petalArrangement.m_radius;

                Vec4 pt;
                float dist = PlantSimulation.GetClosestDistance(rayPotSpace, volume, out pt);
                if (dist <= maxDist) {
                    // Among flowers within maxDist of the ray, the one whose nearest point lies
                    // closest to the ray start wins, so a front flower beats one behind it.
                    float ptDist = Vec4.LengthSquared(pt - rayPotSpace.m_start);
                    if (ptDist < closestDist) {
                        closestDist = ptDist;
                        index = ii;
                    }
                }
            }

            return index;
        }

        public static void Shuffle(ref Bouquet bouquet, ref Random random) {
            // Flower data is copied out first because bouquet.Add rebuilds the arrays in place
            // once the count restarts at zero.
            int flowerCount = bouquet.m_flowerCount;
            // Copy out flowers, water states, color dust, and ages.
            PlantInfo[] flowers = new PlantInfo[PlantParams.MaxBouquetFlowerCount];
            BouquetFlowerWaterState[] waterStates = new BouquetFlowerWaterState[flowerCount];
            int[] colorDustInFlowers = new int[flowerCount];
            float[] flowerAgePercentages = new float[flowerCount];
            int[] shuffle = new int[flowerCount];
            for (int ii = 0; ii < flowerCount; ii++) {
                shuffle[ii] = ii;
                flowers[ii] = new PlantInfo(0);
                flowers[ii].Copy(bouquet.m_flowers[ii].m_info);
                waterStates[ii] = bouquet.m_waterStates[ii];
                colorDustInFlowers[ii] = bouquet.m_colorDustInFlowers[ii];
                flowerAgePercentages[ii] = bouquet.m_flowerAgePercentages[ii];
            }

            // Shuffle.
            for (int ii = 0; ii < flowerCount; ii++) {
                // Each slot swaps with one drawn from index ii onward, so a slot is fixed once it
                // has been visited (a Fisher–Yates style pass over the index permutation).
                int swapWith = random.GetInt(ii, flowerCount - 1);
                int swap = shuffle[ii];
                shuffle[ii] = shuffle[swapWith];
                shuffle[swapWith] = swap;
            }

            // Reset bouquet and add flowers back in shuffled order.
            bouquet.m_flowerCount = 0;
            for (int ii = 0; ii < flowerCount; ii++) {
                int src = shuffle[ii];
                // The same random source is handed to Add for each flower as it is re-added in
                // permuted order.
                bouquet.Add(flowers[src], waterStates[src], flowerAgePercentages[src],
                            colorDustInFlowers[src], random);
            }
            // A fresh Y rotation between 0 and about 2π (a full turn) is drawn, so the whole
            // bouquet is also turned.
            bouquet.m_yRot = random.GetFloat(0, 6.283184f);
        }

        /// <summary>
        /// Sums germination plus growth time over every flower's seed and awards one point per full
        /// 15 units, truncating. For example, flowers totalling 44 give 2 points, and an empty
        /// bouquet gives 0.
        /// </summary>
        public static int GetGreenThumbPoints(Bouquet bouquet, Seeds seeds) {
            float time = 0;
            for (int ii = 0; ii < bouquet.m_flowerCount; ii++) {
                PlantInfo plant = bouquet.m_flowers[ii].m_info;
                Seed seed = seeds.m_seeds[plant.m_seedIndex];
                time += (seed.m_growth.m_germinationTime + seed.m_growth.m_growthTime);
            }
            const float GreenThumbBulkTimeDays = 15;
            int points = (int)(time / GreenThumbBulkTimeDays);
            return points;
        }

        public static void CountFlowers(Bouquet bouquet, int[] flowerCountArray) {
            CountFlowersWithMinGrowthPercent(bouquet, flowerCountArray, 0);
        }

        /// <summary>
        /// flowerCountArray must hold at least Seeds.MAX_SEED_COUNT entries. It is cleared, then
        /// each flower whose age percentage reaches growthPercent adds one to its seed's slot.
        /// CountFlowers passes 0, so every flower with a non-negative age is counted.
        /// </summary>
        public static void CountFlowersWithMinGrowthPercent(Bouquet bouquet, int[] flowerCountArray, float growthPercent) {
            for (int ii = 0; ii < Seeds.MAX_SEED_COUNT; ii++) {
                flowerCountArray[ii] = 0;
            }
            for (int ii = 0; ii < bouquet.m_flowerCount; ii++) {
                float flowerAgePercent = bouquet.m_flowerAgePercentages[ii];
                if (flowerAgePercent < growthPercent) {
                    continue;
                }
                int seedIndex = bouquet.m_flowers[ii].m_info.m_seedIndex;
                flowerCountArray[seedIndex]++;
            }
        }

        public static int CountDriedFlowers(Bouquet bouquet) {
            int drySum = 0;
            // Scans all PlantParams.MaxBouquetFlowerCount water-state slots rather than stopping
            // at m_flowerCount.
            for (int ii = 0; ii < PlantParams.MaxBouquetFlowerCount; ii++) {
                if (bouquet.m_waterStates[ii] == BouquetFlowerWaterState.Dry) {
                    drySum++;
                }
            }
            return drySum;
        }

        public static int CountOverwateredFlowers(Bouquet bouquet) {
            int overwateredSum = 0;
            // Uses the same full-slot scan as CountDriedFlowers, but matches Overwater instead of
            // Dry.
            for (int ii = 0; ii < PlantParams.MaxBouquetFlowerCount; ii++) {
                if (bouquet.m_waterStates[ii] == BouquetFlowerWaterState.Overwater) {
                    overwateredSum++;
                }
            }
            return overwateredSum;
        }
    }
}
