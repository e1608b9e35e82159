// Stand-in for the Android display-metrics plugin (not on these machines): Android's DisplayMetrics
// computed from UnityEngine.Screen (size in pixels, dpi; density is dpi over Android's 160 baseline).
public class DisplayMetricsAndroid
{
    const float BaselineDpi = 160f;

    // Screen.dpi is 0 where the engine does not know it; the baseline is taken then.
    static float Dpi
    {
        get
        {
            float dpi = UnityEngine.Screen.dpi;
            return dpi > 0f ? dpi : BaselineDpi;
        }
    }

    public static float Density { get { return Dpi / BaselineDpi; } }
    public static int DensityDPI { get { return (int)(Dpi + 0.5f); } }
    public static int WidthPixels { get { return UnityEngine.Screen.width; } }
    public static int HeightPixels { get { return UnityEngine.Screen.height; } }
    public static float ScaledDensity { get { return Density; } }
    public static float XDPI { get { return Dpi; } }
    public static float YDPI { get { return Dpi; } }
}
