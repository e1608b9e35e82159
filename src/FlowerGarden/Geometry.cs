/*
 * Value types that pair vertex data with an index list, each held as an array plus a count of the
 * entries in use. The generic Geometry uses 16-bit indices, and its int constructor ignores its
 * argument and gives null arrays with count 0. The petal and plant forms use int indices; petals
 * carry two UV sets and plants carry normals.
 */
using UnityEngine;

namespace FlowerGarden
{
	public struct Geometry<VertexType>
	{
		public CountedArrayExternal<VertexType> m_vertices;
		public CountedArrayExternal<short> m_indices;
		
		public Geometry(int parameterless)
		{
			m_vertices = new CountedArrayExternal<VertexType>(null, 0);
			m_indices = new CountedArrayExternal<short>(null, 0);
		}
		
		public Geometry(VertexType[] vb, int vertexCount, short[] ib, int indexCount)
		{
			m_vertices = new CountedArrayExternal<VertexType>(vb, vertexCount);
			m_indices = new CountedArrayExternal<short>(ib, indexCount);
		}
	}
	
	public struct GeometryPetal
	{
		public PetalVertices m_vertices;
		public CountedArrayExternal<int> m_indices;
	
		// Petal
		public GeometryPetal(Vector3[] position, 
                           Vector2[] uv, 
                           Vector2[] uv1,
                           int vertexCount, 
                           int[] ib, 
                           int indexCount)
		{
			// The position and both UV arrays share the single vertexCount.
			m_vertices = new PetalVertices(position, uv, uv1, vertexCount);
			m_indices = new CountedArrayExternal<int>(ib, indexCount);
		}
	}
	
	public struct GeometryPlant
	{
		public PlantVertices m_vertices;
		public CountedArrayExternal<int> m_indices;
	
		// Plant
		public GeometryPlant(Vector3[] position, Vector3[] normal, int vertexCount, int[] ib, int indexCount)
		{
			m_vertices = new PlantVertices(position, normal, vertexCount);
			m_indices = new CountedArrayExternal<int>(ib, indexCount);
		}
	}
}
