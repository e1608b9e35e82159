/*
 * Builds a triangle mesh for a tube out of a list of tube points, with one ring of radial vertices
 * per point. CreateTube appends indices first, using the current vertex count as their base, and
 * then appends vertices. CreateVertices grows the vertex store and runs CalculatePositions and
 * then CalculateNormals from the same start offset, in ring-major order: ring i, segment j lands
 * at start + i*radialSegments + j. There are two parallel sets of overloads, one for an
 * interleaved PlantVertex array and one for PlantVertices, which keeps positions and normals in
 * separate arrays. The static faceNormals and vertexNormals scratch arrays are shared by every
 * call, so a tube can have at most 32 points and calls must not run at the same time on different
 * threads.
 */
namespace FlowerGarden
{
using UnityEngine;

public class ProceduralGeometry
{
    /// <summary>
    /// Scratch face normals, one per segment between consecutive points, reused by every
    /// CalculateNormals call; the 32 slots cap the segment count.
    /// </summary>
    static Vec2[] faceNormals		= new Vec2[32];
    /// <summary>
    /// Per-point 2D profile normals, where x is the outward radial part and y is the part along the
    /// tube axis; they are later swept around the Y axis for each ring vertex.
    /// </summary>
    static Vec2[] vertexNormals		= new Vec2[32];
    
    /// <summary>
    /// Delegate type that matches the PlantVertex CreateTube overload, so a tube builder can be
    /// passed around as a value.
    /// </summary>
    public delegate void CreateTubeFunctor(ref Geometry<PlantVertex> geom, Tube tube);
	
	public static void CreateTube(ref Geometry<PlantVertex> geom, Tube tube)
	{
		// Indices are built before vertices so that the vertex count read here is the index of
		// this tube's first new vertex; after CreateVertices it would already include the new
		// vertices.
		CreateIndices(ref geom.m_indices, tube, geom.m_vertices.GetCount());
		CreateVertices(ref geom.m_vertices, tube);
	}
	
	public delegate void CreateTubeFunctorUnity(ref GeometryPlant geom, Tube tube);
	
	public static void CreateTube(ref GeometryPlant geom, Tube tube)
	{
		CreateIndices(ref geom.m_indices, tube, geom.m_vertices.GetCount());
		CreateVertices(ref geom.m_vertices, tube);
	}
    
    static void CalculatePositions(ref CountedArrayExternal<PlantVertex> vertices, Tube tube, int start)
    {
		// Angle between neighbouring ring vertices; for example, 8 segments give 2π/8 ≈ 0.785 rad.
		float theta = 2.0f * PureMath.PI/tube.m_radialSegments;
		int p = 0;

		// Each point's local matrix is multiplied onto this running product, so every point's
		// parent-space position is relative to the frame built up by the points before it.
		Mat4 cumulativeMat = Mat4.Identity;
		
		// With w = 1 the matrix translation applies; only z is set later, to the radius, so the
		// unrotated ring vertex sits on the local +Z axis.
		Vec4 rightVector = new Vec4(0,0,0,1);

		for(int i = 0; i < tube.m_points.GetCount(); i++)
        {
            TubePoint point = tube.m_points[i];

            Mat4 m;
            // The rotation part comes from the point's parent-space offset; the translation row is
            // then overwritten with that same offset.
            Mat4Utils.BuildOrientationMatrix(out m, point.m_posParentSpace);
            
            //Build in some position
            m.v3 = point.m_posParentSpace;
            m.v3.w = 1;
            
            Mat4 result;
            Mat4.Mat4Mul(out result, m, cumulativeMat);
            cumulativeMat = result;
            // Each segment rotates the radius vector about local Y by theta*j and then applies the
            // cumulative frame, so every ring lies in its local XZ plane around the tube axis.
            for(int j = 0; j < tube.m_radialSegments; j++)
            {
                // The vertex is read out, only x, y and z are changed, and it is stored back, so
                // its other fields such as normals are left as they were.
                PlantVertex temp = vertices[start + p];

                rightVector.z = point.m_radius;
                
                Mat4 rotation;
                Mat4Utils.BuildFastRotation(out rotation, Mat4.Axis.YAxis, theta*j);
                
                Mat4 result2;
                Mat4.Mat4Mul(out result2, rotation, cumulativeMat);

                Vec4 temp1 = Mat4.Transform(rightVector, result2);
            
                temp.x = temp1.x;
                temp.y = temp1.y;
                temp.z = temp1.z;

                vertices[start + p] = temp;
            
                p++;
            }
        }
    }

    static void CalculatePositions(ref PlantVertices vertices, Tube tube, int start)
    {
		float theta = 2.0f * PureMath.PI/tube.m_radialSegments;
		int p = 0;

		Mat4 cumulativeMat = Mat4.Identity;
		
		Vec4 rightVector = new Vec4(0,0,0,1);

		for(int i = 0; i < tube.m_points.GetCount(); i++)
        {
            TubePoint point = tube.m_points[i];

            Mat4 m;
            Mat4Utils.BuildOrientationMatrix(out m, point.m_posParentSpace);
            
            //Build in some position
            m.v3 = point.m_posParentSpace;
            m.v3.w = 1;
            
            Mat4 result;
            Mat4.Mat4Mul(out result, m, cumulativeMat);
            cumulativeMat = result;
            for(int j = 0; j < tube.m_radialSegments; j++)
            {
                rightVector.z = point.m_radius;
                
                Mat4 rotation;
                Mat4Utils.BuildFastRotation(out rotation, Mat4.Axis.YAxis, theta*j);
                
                Mat4 result2;
                Mat4.Mat4Mul(out result2, rotation, cumulativeMat);

                Vec4 temp1 = Mat4.Transform(rightVector, result2);
            
                // Only the position array is written here; CalculateNormals fills the normal array
                // afterwards at the same indices.
                vertices.position[start + p] = new Vector3(temp1.x, temp1.y, temp1.z);
            
                p++;
            }
        }
	}

    static void CalculateNormals(ref CountedArrayExternal<PlantVertex> vertices, Tube tube, int start)
    {
		// Despite the names, cpCountPlus1 holds the number of points and cpCount holds the number
		// of segments between them.
		int cpCountPlus1        = tube.m_points.GetCount();
		int cpCount             = tube.m_points.GetCount()- 1;

		for(int i = 0; i < cpCount; i++)
		{
			float y1                    = tube.m_points[i].m_radius;
			float y2                    = tube.m_points[i + 1].m_radius;

			// Profile tangent of segment i: x is the change in radius and y is the next point's
			// parent-space height. For example, radius 1 to 0.5 over height 2 gives (-0.5, 2),
			// which normalises to (-0.243, 0.970).
			Vec2 vec                    = new Vec2(y2 - y1, tube.m_points[i+1].m_posParentSpace.y);
			float length                = Vec2.Length(vec);
			// A segment of near-zero length falls back to (0,1) instead of dividing by almost
			// nothing.
			Vec2 normal                 = length > 0.0001f ? vec / length : new Vec2(0,1);
			// Turning the tangent by -90° gives the outward normal; the example above becomes
			// (0.970, 0.243), which tilts upward as the tube narrows.
			faceNormals[i]              = new Vec2(normal.y, -normal.x);
		}

		// End points take the face normal of their one adjacent segment, while interior points
		// average the two faces around them.
		vertexNormals[0]            = faceNormals[0];
		
		int ncpLast                 = cpCountPlus1 - 1;
		int ncpSecToLast            = cpCount - 1;
		
		// A tip that closes to nearly zero radius gets the straight-up normal (0,1) instead of the
		// last face's slope.
		if(tube.m_points[ncpLast].m_radius < 0.0001f)
			vertexNormals[ncpLast]  = new Vec2(0,1);
		else
			vertexNormals[ncpLast]  = faceNormals[ncpSecToLast];
			
		
		
		for(int i = 1; i < cpCountPlus1 - 1; i++)
		{
			Vec2 lastNormal         = faceNormals[i-1];
			Vec2 nextNormal         = faceNormals[i];

			// The average is not renormalised; for example, (1,0) and (0,1) give (0.5, 0.5), whose
			// length is about 0.707.
			Vec2 avgNormal          = (lastNormal + nextNormal)*0.5f;
			
			vertexNormals[i]        = avgNormal;
		}
		
		float theta = 2.0f * PureMath.PI/tube.m_radialSegments;
		int p = 0;

		for(int i = 0; i < cpCountPlus1; i++)
        {
            for(int j = 0; j < tube.m_radialSegments; j++)
            {
                PlantVertex temp            = vertices[start + p];
                // The radial part goes onto z and the axial part onto y, with w = 0; the vector is
                // then rotated only about Y by theta*j, the same angle used for the matching
                // position.
                Vec4 vec4                   = new Vec4(0,vertexNormals[i].y, vertexNormals[i].x, 0);                
                Mat4 rotation               = new Mat4(Mat4.Axis.YAxis, theta*j);
                Vec4 result                 = Mat4.Rotate(vec4, rotation);

                temp.nx = result.x;
                temp.ny = result.y;
                temp.nz = result.z;

                vertices[start + p] = temp;
                p++;
            }
		}
	}
	
	static void CalculateNormals(ref PlantVertices vertices, Tube tube, int start)
    {
		int cpCountPlus1        = tube.m_points.GetCount();
		int cpCount             = tube.m_points.GetCount()- 1;

		for(int i = 0; i < cpCount; i++)
		{
			float y1                    = tube.m_points[i].m_radius;
			float y2                    = tube.m_points[i + 1].m_radius;

			Vec2 vec                    = new Vec2(y2 - y1, tube.m_points[i+1].m_posParentSpace.y);
			float length                = Vec2.Length(vec);
			Vec2 normal                 = length > 0.0001f ? vec / length : new Vec2(0,1);
			faceNormals[i]              = new Vec2(normal.y, -normal.x);
		}

		vertexNormals[0]            = faceNormals[0];
		
		int ncpLast                 = cpCountPlus1 - 1;
		int ncpSecToLast            = cpCount - 1;
		
		if(tube.m_points[ncpLast].m_radius < 0.0001f)
			vertexNormals[ncpLast]  = new Vec2(0,1);
		else
			vertexNormals[ncpLast]  = faceNormals[ncpSecToLast];
			
		
		
		for(int i = 1; i < cpCountPlus1 - 1; i++)
		{
			Vec2 lastNormal         = faceNormals[i-1];
			Vec2 nextNormal         = faceNormals[i];

			Vec2 avgNormal          = (lastNormal + nextNormal)*0.5f;
			
			vertexNormals[i]        = avgNormal;
		}
		
		float theta = 2.0f * PureMath.PI/tube.m_radialSegments;
		int p = 0;

		for(int i = 0; i < cpCountPlus1; i++)
        {
            for(int j = 0; j < tube.m_radialSegments; j++)
            {
                Vec4 vec4                   = new Vec4(0,vertexNormals[i].y, vertexNormals[i].x, 0);                
                Mat4 rotation               = new Mat4(Mat4.Axis.YAxis, theta*j);
                Vec4 result                 = Mat4.Rotate(vec4, rotation);

                vertices.normal[start + p] = new Vector3(result.x, result.y, result.z);
                p++;
            }
		}
	}

    static void CreateVertices(ref CountedArrayExternal<PlantVertex> vertices, Tube tube)
    {
		// New vertices are appended after the existing ones; start is the first new slot and must
		// equal the vertexStartIndex that CreateIndices used.
		int start               = vertices.GetCount();
		int count               = tube.m_points.GetCount() * tube.m_radialSegments;
		// One ring of radialSegments vertices per point; for example, 5 points × 6 segments = 30
		// vertices.
		vertices.Resize(start + count);
		
		CalculatePositions(ref vertices, tube, start);
		CalculateNormals(ref vertices, tube, start);
    }

	static void CreateVertices(ref PlantVertices vertices, Tube tube)
    {
		int start = vertices.GetCount();
		int count = tube.m_points.GetCount() * tube.m_radialSegments;
		vertices.count = (start + count);

		CalculatePositions(ref vertices, tube, start);
		CalculateNormals(ref vertices, tube, start);
	}

	/// <summary>
	/// Wraps an index around its ring, so the vertex after a ring's last one is the ring's first.
	/// For example, with start 12 and 6 per section, 17 + 1 = 18 ≥ 18 returns 12.
	/// </summary>
	static int NextIndexInCrossSection(int index, int crossSectionStart, int verticesPerSection)
	{
		int nextIndex = index + 1;
		if (nextIndex >= crossSectionStart + verticesPerSection)
		{
			return crossSectionStart;
		}
		return nextIndex;
	}
	
	/// <summary>
	/// Writes two triangles for each quad between ring i and ring i+1, which adds
	/// (points−1)*segments*6 indices; fewer than two points adds none. Indices are cast to short.
	/// </summary>
	static void CreateIndices(ref CountedArrayExternal<short> indices, Tube tube, int vertexStartIndex)
	{
		// quads
		int radialSegments      = tube.m_radialSegments;

		for (int i = 0; i < tube.m_points.GetCount() - 1; i++)
        {
			int thisCentralVertex   = vertexStartIndex + i*radialSegments;
			int nextCentralVertex   = thisCentralVertex + radialSegments;
			
			for (int j = 0; j < tube.m_radialSegments; j++)
            {
				int vertex			= thisCentralVertex + j;				
				 
				// Worked case with base 0, 4 segments and j = 3: the first triangle is (3, 4, 7)
				// and the second is (3, 0, 4), because both "next" lookups wrap back to the start
				// of their ring.
				indices.Add((short)vertex);
				indices.Add((short)NextIndexInCrossSection(vertex + radialSegments, nextCentralVertex, radialSegments));
				indices.Add((short)(vertex + radialSegments));
				
				indices.Add((short)vertex);
				indices.Add((short)NextIndexInCrossSection(vertex, thisCentralVertex, radialSegments));
				indices.Add((short)NextIndexInCrossSection(vertex + radialSegments, nextCentralVertex, radialSegments));

			}
		}
	}
	
	/// <summary>
	/// Same triangle layout as the short overload, but with int indices and no narrowing cast.
	/// </summary>
	static void CreateIndices(ref CountedArrayExternal<int> indices, Tube tube, int vertexStartIndex)
	{
		// quads
		int radialSegments      = tube.m_radialSegments;

		for (int i = 0; i < tube.m_points.GetCount() - 1; i++)
        {
			int thisCentralVertex   = vertexStartIndex + i*radialSegments;
			int nextCentralVertex   = thisCentralVertex + radialSegments;
			
			for (int j = 0; j < tube.m_radialSegments; j++) 
            {
				int vertex			= thisCentralVertex + j;				
				 
				indices.Add(vertex);
				indices.Add(NextIndexInCrossSection(vertex + radialSegments, nextCentralVertex, radialSegments));
				indices.Add(vertex + radialSegments);
				
				indices.Add(vertex);
				indices.Add(NextIndexInCrossSection(vertex, thisCentralVertex, radialSegments));
				indices.Add(NextIndexInCrossSection(vertex + radialSegments, nextCentralVertex, radialSegments));

			}
		}
	}
}

}
