/*
 * Holds global app settings: an ads switch, off by default, the short and long application names,
 * and a version string.
 */
using FlowerGarden;
using UnityEngine;

namespace LanvaNor
{
    public static class ApplicationHelpers
    {
        public static bool EnableAds = false;

        public static string ApplicationShortName = "FlowerGarden";
        public static string ApplicationLongName = "Flower Garden";
        public static string versionName = "1.0";
    }
}
