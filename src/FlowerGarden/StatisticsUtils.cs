/*
 * Helpers over a Statistics value: summing grown pots, recording launch times in a ten-slot log,
 * and reading or setting the displayed flag for each garden.
 */
using UnityEngine;

namespace FlowerGarden
{
    public class StatisticsUtils
    {
        public StatisticsUtils()
        {
        }

        public static int GetGrownPotCount(Statistics stats)
        {
            int numPots = stats.m_potsGrownCount.Length;
            int sum = 0;
            for (int i = 0; i < numPots; ++i)
            {
                sum += stats.m_potsGrownCount[i];
            }
            return sum;
        }

        /// <summary>
        /// stats is a copy, but m_appLaunchLog is an array shared with the caller's struct, so the
        /// shift and the new entry reach the caller. Each entry moves up one slot and the entry at
        /// index 9 is dropped.
        /// </summary>
        public static void LogAppLaunch(Statistics stats, float time)
        {
            //shift old launches
            for (int i = 9; i >= 1; --i)
            {
                stats.m_appLaunchLog[i] = stats.m_appLaunchLog[i - 1];
            }

            stats.m_appLaunchLog[0] = time;
        }

        /// <summary>
        /// Once the current launch is logged at index 0, slot 1 still holds the -1 fill only if no
        /// earlier launch was recorded.
        /// </summary>
        public static bool IsFirstLaunch(Statistics stats)
        {
            if (stats.m_appLaunchLog[1] == -1.0f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any GardenId not listed falls back to the garden 0 flag, and SetGardenDisplayedFlag does
        /// the same.
        /// </summary>
        public static bool GetGardenDisplayedFlag(Statistics stats, GardenId gardenId)
        {
            switch (gardenId)
            {
                case GardenId.Initial: return stats.m_garden0Displayed;
                case GardenId.Outdoor: return stats.m_garden1Displayed;
                case GardenId.Greenhouse: return stats.m_garden2Displayed;
                case GardenId.Secret: return stats.m_garden3Displayed;
                default: return stats.m_garden0Displayed;
            }
        }

        /// <summary>
        /// ref is needed because the flags are bool fields of the struct, so a by-value copy would
        /// lose the change.
        /// </summary>
        public static void SetGardenDisplayedFlag(ref Statistics stats, GardenId gardenId, bool flag)
        {
            switch (gardenId)
            {
                case GardenId.Initial: stats.m_garden0Displayed = flag; break;
                case GardenId.Outdoor: stats.m_garden1Displayed = flag; break;
                case GardenId.Greenhouse: stats.m_garden2Displayed = flag; break;
                case GardenId.Secret: stats.m_garden3Displayed = flag; break;
                default: stats.m_garden0Displayed = flag; break;
            }
        }
    }
}
