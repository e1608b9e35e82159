/*
 * Holds tube geometry data. TubePoint pairs a position in parent space with a radius, and Tube
 * keeps up to MaxPointCount of them in a CountedArrayStorage together with a radial segment count.
 */
namespace FlowerGarden
{
    public struct TubePoint : IInitStruct
    {
		public Vec4 m_posParentSpace;
        public float m_radius;

        public TubePoint( Vec4 pos, float radius )
        {
			m_posParentSpace = pos;
            m_radius = radius;
        }

        // Constructor to avoid compiler errors
        public TubePoint( int parameterless )
        {
			m_posParentSpace = new Vec4( 0, 0, 0 );
            m_radius = 0;
        }

        public void Init()
        {
            // Resets the point to a zero position and radius so storages can reuse it.
            this = new TubePoint( 0 );
        }
    }

    public struct Tube
    {
        public const int MaxPointCount = 32;

        public int m_radialSegments;
        public CountedArrayStorage<TubePoint> m_points;

        // Constructor to avoid compiler errors
        public Tube( int parameterless )
        {
            // The int constructor is needed: a default Tube has 0 segments and no point storage.
            m_radialSegments = 5;
            m_points = new CountedArrayStorage<TubePoint>( MaxPointCount );
        }
    } // end struct Tube
} // end namespace FlowerGarden
