/*
 * Constant defaults for a camera distance, an X-axis rotation and a look-at point.
 */
namespace FlowerGarden {

public class PlantCameraParams {
    public const float DefaultDist = 0.62f;
    public const float DefaultXRot = 0.6f;
    public static Vec4 DefaultLookAt = new Vec4(0.0f, 0.16f, 0.0f);
}
} // namespace end
