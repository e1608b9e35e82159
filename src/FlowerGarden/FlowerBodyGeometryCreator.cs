/*
 * FlowerBodyDescription pairs a color with a tube shape. Each Create overload hands the tube to a
 * caller-supplied builder that fills either m_geometry or m_geometryPlant, then records that
 * geometry's vertex count in the model.
 */
namespace FlowerGarden
{
	public struct FlowerBodyDescription
	{
		public Color m_color;
		public Tube m_tube;
		
		/// <summary>
		/// The int argument is ignored; this constructor sets a green default color and an initial
		/// tube.
		/// </summary>
		public FlowerBodyDescription(int parameterless)
		{
			m_color = new Color(0, 1, 0);
			m_tube = new Tube(0);
		}
	}
	
	
	public class FlowerBodyGeometryCreator
	{
		public delegate void CreateFunctor(ref FlowerBodyModel model, FlowerBodyDescription desc, ProceduralGeometry.CreateTubeFunctor createFct);
		public delegate void CreateFunctorUnity(ref FlowerBodyModel model, FlowerBodyDescription desc, ProceduralGeometry.CreateTubeFunctorUnity createFct);
		
		public FlowerBodyGeometryCreator()
		{
		}
		
		public static void Create(ref FlowerBodyModel model, FlowerBodyDescription desc, ProceduralGeometry.CreateTubeFunctor createTube)
		{
			createTube(ref model.m_geometry, desc.m_tube);
			model.m_vertexCount = model.m_geometry.m_vertices.GetCount();
		}

		public static void Create(ref FlowerBodyModel model, FlowerBodyDescription desc, ProceduralGeometry.CreateTubeFunctorUnity createTube)
		{
			createTube(ref model.m_geometryPlant, desc.m_tube);
			model.m_vertexCount = model.m_geometryPlant.m_vertices.GetCount();
		}
	}
}
