/*
 * Fixed pot tuning constants: size, vertical position and rotation-speed limits;
 * RotationalSpeedFactor works out to about 33.3.
 */
namespace FlowerGarden
{
    public class PotParams
    {
        public const float Radius = 0.12f;
        public const float Height = 0.30f;
        public const float VerticalPos = -0.25f;

        public const float MaxDeltaRotationalSpeed = 0.3f;
        public const float RotationalSpeedFactor = 1.0f / 0.03f;
        public const float MaxRotationalSpeed = 10.000001f;
    }
}
