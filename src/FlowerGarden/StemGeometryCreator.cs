/*
 * Turns a stem description, an ordered list of joints each with a position and radius, into tube
 * geometry on a StemModel. Create copies the joints into a shared static Tube and passes it to a
 * functor the caller supplies. One overload fills m_geometry and the other fills m_geometryPlant.
 */
namespace FlowerGarden
{
    public struct StemJoint : IInitStruct
    {
        public Vec4 m_offsetPS;
        public float m_radius;

        public StemJoint(int parameterless)
        {
            // A w of 1 marks the offset as a point; the default radius is 0.01.
            m_offsetPS = new Vec4(0, 0, 0, 1);
            m_radius = 0.01f;
        }

        public StemJoint(Vec4 pos, float radius)
        {
            m_offsetPS = pos;
            m_radius = radius;
        }

        public void Init()
        {
            // Resets to the same defaults as the int constructor.
            this = new StemJoint(0);
        }
    }
   
    public struct StemDescription
    {
        public int m_radialSegments;
        public UnityEngine.Color m_color;
        public CountedArrayStorage<StemJoint> m_joints;

        public StemDescription(int parameterless)
        {
            m_radialSegments = 5;
			m_color = new UnityEngine.Color(0, 1, 0);
            m_joints = new CountedArrayStorage<StemJoint>(PlantParams.MaxStemJointCount);
        }
    }

    public class StemGeometryCreator
    {
        private static Tube tube = new Tube(0);

        public static void Create(ref StemModel model, StemDescription desc, ProceduralGeometry.CreateTubeFunctor createTube)
        {
            // Clearing first matters because tube is static and shared by both overloads; without
            // it, points from the previous stem would come before this one's.
            tube.m_points.Resize(0);
            tube.m_radialSegments = desc.m_radialSegments;

            for (int i = 0; i < desc.m_joints.GetCount(); ++i)
            {
                StemJoint src = desc.m_joints[i];
                tube.m_points.Add(new TubePoint(src.m_offsetPS, src.m_radius));
            }

            createTube(ref model.m_geometry, tube);
        }

        public static void Create(ref StemModel model, StemDescription desc, ProceduralGeometry.CreateTubeFunctorUnity createTube)
        {
            tube.m_points.Resize(0);
            tube.m_radialSegments = desc.m_radialSegments;

            for (int i = 0; i < desc.m_joints.GetCount(); ++i)
            {
                StemJoint src = desc.m_joints[i];
                tube.m_points.Add(new TubePoint(src.m_offsetPS, src.m_radius));
            }

            createTube(ref model.m_geometryPlant, tube);
        }
    }
}
