/*
 * Builds triangle meshes for a flower's petals from a 2D shape outline, in an XNA form
 * (PetalVertex, short indices) and a Unity form (int indices, separate position and UV arrays).
 * CreatePetals prepares the fold and spiral rotations once, combines each petal's transform with
 * the flower transform and calls a per-petal Create delegate. Create appends indices before
 * vertices, since indices are numbered from the vertex count present before the petal is added.
 * Each shape point becomes a row of left-edge, spine and right-edge vertices along a bending
 * spine, with shape UVs and sphere-map reflection UVs.
 */
using Microsoft.Xna.Framework.Graphics;
using System;

namespace FlowerGarden {

/// <summary>
/// m_transformPS is combined with the flower-to-plant matrix in CreatePetals, and m_curvature is
/// added to the simulated curvature. The int argument is ignored; it gives the struct a constructor
/// that sets the identity transform, which Init reuses to reset the value.
/// </summary>
public struct PetalDescription : IInitStruct
{
    public int m_parentStemJoint;
    public Mat4 m_transformPS;
    public float m_curvature;
    
    public PetalDescription(int parameterless)
    {
        m_parentStemJoint = 0;
        m_transformPS = Mat4.Identity;
        m_curvature = 0;
    }

    public void Init()
    {
        this = new PetalDescription(0);
    }
}

/// <summary>
/// Position plus two texture pairs: (u, v) from the petal shape and (u1, v1) from the reflection
/// sphere map, returned as texcoord 0 and 1; other indices give zero, and normal and color are
/// fixed.
/// </summary>
public struct PetalVertex : IVertexComponents, IVertexType
{
    public float x, y, z;
    public float u, v;
    public float u1, v1;
    
    public PetalVertex(Vec4 p)
    {
		x = (short)p.x;
		y = (short)p.y;
		z = (short)p.z;
    
        u = v = 0;
        u1 = v1 = 0;
    }
    
    // Microsoft.Xna.Framework.Graphics.IVertexType implementation
    VertexDeclaration IVertexType.VertexDeclaration
    {
        get { return PlantModelUtils.PetalDecl.xnaVtxDecl; }
    }
    
    // Microsoft.Xna.Framework.Graphics.IVertexComponents implementation
    public bool HasPosition() { return true; }
    public bool HasNormal() { return false; }
    public bool HasTexCoord(int index) { return true; }
    public bool HasColor() { return false; }
    
    public Microsoft.Xna.Framework.Vector3 GetPosition() { 
        return new Microsoft.Xna.Framework.Vector3(x, y, z);
        }
    public Microsoft.Xna.Framework.Vector3 GetNormal() { return Microsoft.Xna.Framework.Vector3.Zero; }
    public Microsoft.Xna.Framework.Vector2 GetTexCoord(int index)
    {
        if (index == 0)
            return new Microsoft.Xna.Framework.Vector2(u, v);
        
        if (index == 1)
            return new Microsoft.Xna.Framework.Vector2(u1, v1);
        
        return Microsoft.Xna.Framework.Vector2.Zero;
    }
    public Microsoft.Xna.Framework.Color GetColor() { return Microsoft.Xna.Framework.Color.White; }
    
    public MaterialID MaterialID
    {
        get { return global::MaterialID.Petal; }
    }
}

public struct PetalGeometry
{
    public CountedArray<PetalVertex> vertices;
    public CountedArray<ushort> indices;
    
    public PetalGeometry(CountedArray<PetalVertex> v, CountedArray<ushort> i)
    {
        vertices = v;
        indices = i;
    }
}

/// <summary>
/// Parallel position and UV arrays filled from count upward; count starts at 0, capacity records
/// the size given, and CreateVertices does not grow the arrays.
/// </summary>
public struct PetalVertices
{
    public UnityEngine.Vector3[] position;
    public UnityEngine.Vector2[] uv;
    public UnityEngine.Vector2[] uv1;
    
    public int count;
    public int capacity;
    
    public PetalVertices(UnityEngine.Vector3[] position, UnityEngine.Vector2[] uv, UnityEngine.Vector2[] uv1, int vertexCount)
    {
        this.position = position;
        this.uv = uv;
        this.uv1 = uv1;
        
        this.count = 0;
        
        this.capacity = vertexCount;
    }
    
    public int GetCount()
    {
        return this.count;
    }
}

public class PetalGeometryCreator {
    /// <summary>
    /// The per-petal delegates build one petal into XNA or Unity geometry, and CreatePetals takes
    /// one of them so a caller chooses which Create overload runs.
    /// </summary>
    public delegate void CreateFunctor(ref Geometry<PetalVertex> geom, Mat4 petalToPlant, Mat4 left, Mat4 right, Mat4 spiralTrans, Vec4 eyePS, PetalSimulationState simul, PetalDescription desc, CountedArray<Vec2> shapePoints, PetalInfo info);    
    public delegate void CreateFunctorUnity(ref GeometryPetal geom, Mat4 petalToPlant, Mat4 left, Mat4 right, Mat4 spiralTrans, Vec4 eyePS, PetalSimulationState simul, PetalDescription desc, CountedArray<Vec2> shapePoints, PetalInfo info);    

    public delegate void CreatePetalsFunctor(ref PetalsModel model, Mat4 flowerToPlant, Vec4 eyePS, CountedArray<PetalSimulationState> simul, CountedArray<PetalDescription> desc, CountedArray<Vec2> shapePoints, PetalInfo info, CreateFunctor createFct);
    public delegate void CreatePetalsFunctorUnity(ref PetalsModel model, Mat4 flowerToPlant, Vec4 eyePS, CountedArray<PetalSimulationState> simul, CountedArray<PetalDescription> desc, CountedArray<Vec2> shapePoints, PetalInfo info, CreateFunctorUnity createFct);    

    public static void Create(ref Geometry<PetalVertex> geom, Mat4 petalToPlant, Mat4 left, Mat4 right, Mat4 spiralTrans, Vec4 eyePS, PetalSimulationState state, PetalDescription desc, CountedArray<Vec2> shapePoints, PetalInfo info)
    {
        CreateIndices(ref geom.m_indices, geom.m_vertices.GetCount(), shapePoints.GetCount());
        
        // The combined curvature is split over the points so the per-step bend times the point
        // count is 6 times the total; description 0.2 plus simulation 0.1 over 10 points gives
        // 0.18 per step and 1.8 overall.
        float curvature = (desc.m_curvature + state.m_curvature) * 6 / shapePoints.GetCount();
        CreateVertices(ref geom.m_vertices, info, shapePoints, curvature, petalToPlant, left, right, spiralTrans, eyePS);
    }
    
    // PETALUNITY
    public static void Create(ref GeometryPetal geom, Mat4 petalToPlant, Mat4 left, Mat4 right, Mat4 spiralTrans, Vec4 eyePS, PetalSimulationState state, PetalDescription desc, CountedArray<Vec2> shapePoints, PetalInfo info)
    {
        CreateIndices(ref geom.m_indices, geom.m_vertices.GetCount(), shapePoints.GetCount());
        
        float curvature = (desc.m_curvature + state.m_curvature) * 6 / shapePoints.GetCount();
        CreateVertices(ref geom.m_vertices, info, shapePoints, curvature, petalToPlant, left, right, spiralTrans, eyePS);
    }

    /// <summary>
    /// Single-petal variant that builds the rotations itself: left turns by -m_fold and right by
    /// +m_fold about Z, and the spiral turns by m_spiral about Y.
    /// </summary>
    public static void Create(ref Geometry<PetalVertex> geom, Mat4 petalToPlant, Vec4 eyePS, PetalSimulationState state, PetalDescription desc, CountedArray<Vec2> shapePoints, PetalInfo info)
    {
        // indices should be static:
        CreateIndices(ref geom.m_indices, geom.m_vertices.GetCount(), shapePoints.GetCount());
        
        Mat4 left;  Mat4Utils.BuildFastRotation(out left, Mat4.Axis.ZAxis,  -info.m_fold);
        Mat4 right; Mat4Utils.BuildFastRotation(out right, Mat4.Axis.ZAxis, info.m_fold);
        Mat4 spiralTrans; Mat4Utils.BuildFastRotation(out spiralTrans, Mat4.Axis.YAxis, info.m_spiral);
            
        float curvature = (desc.m_curvature + state.m_curvature) * 6 / shapePoints.GetCount();
        CreateVertices(ref geom.m_vertices, info, shapePoints, curvature, petalToPlant, left, right, spiralTrans, eyePS);
    }
    
    /// <summary>
    /// Pairs each description with the state at the same index, so states must hold at least as
    /// many entries as descriptions.
    /// </summary>
    public static void CreatePetals(ref PetalsModel model, Mat4 flowerToPlant, Vec4 eyePS, CountedArray<PetalSimulationState> states, CountedArray<PetalDescription> descriptions, CountedArray<Vec2> shapePoints, PetalInfo info, CreateFunctor createPetal)
    {
        Mat4 left;  Mat4Utils.BuildFastRotation(out left, Mat4.Axis.ZAxis,  -info.m_fold);
        Mat4 right; Mat4Utils.BuildFastRotation(out right, Mat4.Axis.ZAxis, info.m_fold);
        Mat4 spiralTrans; Mat4Utils.BuildFastRotation(out spiralTrans, Mat4.Axis.YAxis, info.m_spiral);
            
        // The geometry is copied to a local, passed by reference to every petal call and stored
        // back with its vertex count, so the model sees all appended vertices.
        Geometry<PetalVertex> geom = model.m_geometry;
        for (int i = 0; i < descriptions.GetCount(); ++i)
        {
            PetalDescription desc = descriptions[i];
            
            Mat4 petalToPlant;
            Mat4.Mat4Mul(out petalToPlant, desc.m_transformPS, flowerToPlant);
                
            createPetal(ref geom, petalToPlant, left, right, spiralTrans, eyePS, states[i], desc, shapePoints, info);
        }
        
        model.m_vertexCount = geom.m_vertices.GetCount();
        model.m_geometry = geom;
    }
    
    // PETALUNITY
    public static void CreatePetals(ref PetalsModel model, Mat4 flowerToPlant, Vec4 eyePS, CountedArray<PetalSimulationState> states, CountedArray<PetalDescription> descriptions, CountedArray<Vec2> shapePoints, PetalInfo info, CreateFunctorUnity createPetal)
    {
        Mat4 left;  Mat4Utils.BuildFastRotation(out left, Mat4.Axis.ZAxis,  -info.m_fold);
        Mat4 right; Mat4Utils.BuildFastRotation(out right, Mat4.Axis.ZAxis, info.m_fold);
        Mat4 spiralTrans; Mat4Utils.BuildFastRotation(out spiralTrans, Mat4.Axis.YAxis, info.m_spiral);
            
        GeometryPetal geom = model.m_geometryPetal;
        for (int i = 0; i < descriptions.GetCount(); ++i)
        {
            PetalDescription desc = descriptions[i];
            
            Mat4 petalToPlant;
            Mat4.Mat4Mul(out petalToPlant, desc.m_transformPS, flowerToPlant);
                
            createPetal(ref geom, petalToPlant, left, right, spiralTrans, eyePS, states[i], desc, shapePoints, info);
        }
        
        model.m_vertexCount = geom.m_vertices.GetCount();
        model.m_geometryPetal = geom;
    }
    
    
    /// <summary>
    /// Emits two quads (12 indices) between each pair of consecutive three-vertex rows. For column
    /// j the triangles are (v, v+3, v+4) and (v, v+4, v+1), v+3 being the same column one row down.
    /// With 3 points: 24 indices, 0,3,4,0,4,1 and 1,4,5,1,5,2, then a row starting at 3. Fewer than
    /// two points add nothing.
    /// </summary>
    private static int CreateIndices(ref CountedArrayExternal<short> indices, int vertexStartIndex, int pointCount)
    {
        int numQuads = (pointCount - 1) * 2;
        int indexCount = numQuads * 6;
        
        for (int i = 0; i < indexCount; i += 12)
        {
            for (int j = 0; j < 2; ++j)
            {
                //   j
                // 0   1
                // 2   3
                //   4
                
                // 012 135
                indices.Add((short)vertexStartIndex);
                // The short cast wraps values above 32767, so vertex numbers must stay within that
                // range.
                indices.Add((short)(vertexStartIndex + 3));
                indices.Add((short)(vertexStartIndex + 4));
                indices.Add((short)vertexStartIndex);
                indices.Add((short)(vertexStartIndex + 4));
                indices.Add((short)(vertexStartIndex + 1));
                
                ++vertexStartIndex;
            }
            
            // Steps past the third column so the next row pair starts at the first vertex of the
            // next row.
            ++vertexStartIndex;
        }
        
        return indexCount;
    }
    
    // PETALUNITY
    private static int CreateIndices(ref CountedArrayExternal<int> indices, int vertexStartIndex, int pointCount)
    {
        // Same layout as the short version, but with int indices and so without the 32767 limit.
        int numQuads = (pointCount - 1) * 2;
        int indexCount = numQuads * 6;
        
        for (int i = 0; i < indexCount; i += 12)
        {
            for (int j = 0; j < 2; ++j)
            {
                //   j
                // 0   1
                // 2   3
                //   4
                
                // 012 135
                indices.Add(vertexStartIndex);
                indices.Add(vertexStartIndex + 3);
                indices.Add(vertexStartIndex + 4);
                indices.Add(vertexStartIndex);
                indices.Add(vertexStartIndex + 4);
                indices.Add(vertexStartIndex + 1);
                
                ++vertexStartIndex;
            }
            
            ++vertexStartIndex;
        }
        
        return indexCount;
    }

    /// <summary>
    /// Each step multiplies the running spine frame by the curvature-and-spiral rotation plus a
    /// forward offset, then places three vertices from that frame. Space for three vertices per
    /// point is reserved after the existing ones; 10 points add 30.
    /// </summary>
    private static int CreateVertices(ref CountedArrayExternal<PetalVertex> vertices, PetalInfo info, CountedArray<Vec2> shapePoints, float curvature, Mat4 petalToPlant, Mat4 left, Mat4 right, Mat4 spiralTrans, Vec4 eyePS)
    {
        float halfWidth = info.m_width / 2;
        
        Mat4 curvatureX; 
        Mat4Utils.BuildFastRotation(out curvatureX, Mat4.Axis.XAxis, -curvature);
        
        Mat4 petalSpiralCurvature;
        Mat4.Mat4Mul(out petalSpiralCurvature, curvatureX, spiralTrans);
        
        int vertexCount = shapePoints.GetCount() * 3;
        int startIndex = vertices.GetCount();
        int index = startIndex;
        PetalVertex[] data = vertices.GetData();
        vertices.Resize(startIndex + vertexCount);
        
        Mat4 spineTransform = petalToPlant;
        
        // push triangle strip one by one
        for (int i = 0; i < shapePoints.GetCount(); ++i)
        {
            Vec2 point = shapePoints[i];
            
            float deltaZ = i == 0 ? 0 : point.y - shapePoints[i - 1].y;
            // Only the translation row changes per step: the frame moves along local Z by the y
            // spacing times the petal length, so y values 0, 0.5, 1 with length 2 move 0, 1 and 1.
            // The first row sits at the petal origin, already rotated.
            petalSpiralCurvature.v3 = new Vec4(0, 0, deltaZ * info.m_length, 1.0f);
            
            Mat4 nextTransform;
            Mat4.Mat4Mul(out nextTransform, petalSpiralCurvature, spineTransform);
            spineTransform = nextTransform;
            
            // m_left
            Mat4 leftTransform;
            Mat4.Mat4Mul(out leftTransform, left, spineTransform);
            
            // The left edge lies point.x half-widths along the X axis of the frame tilted by the
            // left fold; that frame's Y axis is the normal for the reflection UVs.
            Vec4 pos = point.x * halfWidth * leftTransform.v0 + leftTransform.v3;
            Vec4 normal = leftTransform.v1;
            
            PetalVertex vertex = data[index];
            SetPos(ref vertex, pos);
            // The shape V is flipped, so a shape y of 0 maps to v = 1.
            SetUVs(ref vertex, point.x, 1 - point.y, pos, normal, eyePS);
            data[index] = vertex;
            
            index++;
            
            // 
            Vec4 pos2 = spineTransform.v3;
            Vec4 normal2 = spineTransform.v1;
            
            vertex = data[index];
            SetPos(ref vertex, pos2);
            // The spine vertex sits at the untilted frame's origin with U = 0.
            SetUVs(ref vertex, 0, 1 - point.y, pos2, normal2, eyePS);
            data[index] = vertex;
            
            index++;
            
            // m_right
            Mat4 rightTransform;
            Mat4.Mat4Mul(out rightTransform, right, spineTransform);
            
            // Negating the width puts the right edge on the side of the spine opposite the left
            // edge.
            Vec4 pos3 = -point.x * halfWidth * rightTransform.v0 + rightTransform.v3;
            Vec4 normal3 = rightTransform.v1;
            
            vertex = data[index];
            SetPos(ref vertex, pos3);
            SetUVs(ref vertex, point.x, 1 - point.y, pos3, normal3, eyePS);
            data[index] = vertex;
            
            index++;
        }
        
        return vertexCount;
    }
    
    /// <summary>
    /// Writes from count and advances it first, so the arrays must already hold count plus three
    /// entries per point. Unlike the PetalVertex path, it stores point.y unflipped as V and flips
    /// the reflection V instead.
    /// </summary>
    private static int CreateVertices(ref PetalVertices vertices, PetalInfo info, CountedArray<Vec2> shapePoints, float curvature, Mat4 petalToPlant, Mat4 left, Mat4 right, Mat4 spiralTrans, Vec4 eyePS)
    {
        float halfWidth = info.m_width / 2;
        
        Mat4 curvatureX; 
        Mat4Utils.BuildFastRotation(out curvatureX, Mat4.Axis.XAxis, -curvature);
        
        Mat4 petalSpiralCurvature;
        Mat4.Mat4Mul(out petalSpiralCurvature, curvatureX, spiralTrans);
        
        int vertexCount = shapePoints.GetCount() * 3;
        int startIndex = vertices.count;
        int index = startIndex;
        vertices.count = startIndex + vertexCount;
        
        Mat4 spineTransform = petalToPlant;
        
        // push triangle strip one by one
        for (int i = 0; i < shapePoints.GetCount(); ++i)
        {
            Vec2 point = shapePoints[i];
            
            float deltaZ = i == 0 ? 0 : point.y - shapePoints[i - 1].y;
            petalSpiralCurvature.v3 = new Vec4(0, 0, deltaZ * info.m_length, 1.0f);
            
            Mat4 nextTransform;
            Mat4.Mat4Mul(out nextTransform, petalSpiralCurvature, spineTransform);
            spineTransform = nextTransform;
            
            // m_left
            Mat4 leftTransform;
            Mat4.Mat4Mul(out leftTransform, left, spineTransform);
            
            Vec4 pos = point.x * halfWidth * leftTransform.v0 + leftTransform.v3;
            Vec4 normal = leftTransform.v1;
            
            vertices.position[index] = new UnityEngine.Vector3(pos.x, pos.y, pos.z);
            vertices.uv[index] = new UnityEngine.Vector2(point.x, point.y);
            
            var nUV = Vec4.Normalize(pos - eyePS);
            float uu, vv;
            ComputeSphericalEnvMapUVs(out uu, out vv, nUV, normal);
            vertices.uv1[index] = new UnityEngine.Vector2(uu, 1 - vv);

            index++;
            
            // 
            Vec4 pos2 = spineTransform.v3;
            Vec4 normal2 = spineTransform.v1;
            
            vertices.position[index] = new UnityEngine.Vector3(pos2.x, pos2.y, pos2.z);
            vertices.uv[index] = new UnityEngine.Vector2(0, point.y);

            var nUV2 = Vec4.Normalize(pos2 - eyePS);
            ComputeSphericalEnvMapUVs(out uu, out vv, nUV2, normal2);
            vertices.uv1[index] = new UnityEngine.Vector2(uu, 1 - vv);
            
            index++;
            
            // m_right
            Mat4 rightTransform;
            Mat4.Mat4Mul(out rightTransform, right, spineTransform);
            
            Vec4 pos3 = -point.x * halfWidth * rightTransform.v0 + rightTransform.v3;
            Vec4 normal3 = rightTransform.v1;
            
            vertices.position[index] = new UnityEngine.Vector3(pos3.x, pos3.y, pos3.z);
            vertices.uv[index] = new UnityEngine.Vector2(point.x, point.y);

            var nUV3 = Vec4.Normalize(pos3 - eyePS);
            ComputeSphericalEnvMapUVs(out uu, out vv, nUV3, normal3);
            vertices.uv1[index] = new UnityEngine.Vector2(uu, 1 - vv);
            
            index++;
        }
        
        
        
        return vertexCount;
    }
    
    private static void SetPos(ref PetalVertex vertex, Vec4 pos)
    {
        vertex.x = pos.x;
        vertex.y = pos.y;
        vertex.z = pos.z;
    }
    
    /// <summary>
    /// Keeps the shape UVs and derives (u1, v1) from the reflection of the eye-to-vertex direction
    /// about n.
    /// </summary>
    private static void SetUVs(ref PetalVertex vertex, float u0, float v0, Vec4 pos, Vec4 n, Vec4 eyePS)
    {
        Vec4 uNormalized = Vec4.Normalize(pos - eyePS);
        float u1, v1;
        ComputeSphericalEnvMapUVs(out u1, out v1, uNormalized, n);

        vertex.u = u0;
        vertex.v = v0;
        vertex.u1 = u1;
        vertex.v1 = v1;
    }
    
    private static void ComputeSphericalEnvMapUVs(out float u, out float v, Vec4 uNormalized, Vec4 nNormalized)
    {
        Vec4 r;
        ComputeReflection(out r, uNormalized, nNormalized);
        ComputeSphericalEnvMapUVs(out u, out v, r);
    }
      
    /// <summary>
    /// Reflection r = u - 2(n·u)n using only x, y and z; n must be unit length for a true mirror
    /// direction.
    /// </summary>
    private static void ComputeReflection(out Vec4 r, Vec4 uNormalized, Vec4 nNormalized)
    {
      float dot = Vec4.Dot3(nNormalized, uNormalized);
      r = uNormalized - 2 * dot * nNormalized;
    }       
    
    /// <summary>
    /// Sphere-map lookup: m is 1/|r + (0,0,1)|, and u, v are r.x·m/2 + 0.5 and r.y·m/2 + 0.5. For r
    /// = (0,0,1), af is 4, m is 0.5 and both are 0.5; for r = (1,0,0), af is 2 and u ≈ 0.854. A
    /// reflection of exactly (0,0,-1) makes af 0 and m infinite.
    /// </summary>
    private static void ComputeSphericalEnvMapUVs(out float u, out float v, Vec4 r)
    {
      float af = r.x * r.x + r.y * r.y + (r.z + 1) * (r.z + 1);
      float m = 1.0f / (float)Math.Sqrt(af);

      float f = 0.5f * m;

      u = r.x * f + 0.5f;
      v = r.y * f + 0.5f;
    }
}
} // namespace end
