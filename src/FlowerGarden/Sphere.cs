/*
 * A sphere as a center and radius; the int constructor makes a unit sphere at the origin.
 */
namespace FlowerGarden
{
    public struct Sphere
    {
        public Vec4 m_center;
        public float m_radius;

        public Sphere(int parameterless)
        {
            m_center = new Vec4(0, 0, 0);
            m_radius = 1.0f;
        }
    }
}
