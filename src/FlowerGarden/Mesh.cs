/*
 * Loads meshes from a binary content stream and manages the engine vertex and index buffers behind
 * each Mesh. LoadGeometry reads a mesh count, then a vertex block followed by an index block for
 * each mesh, using CreateVertexBuffer and CreateIndexBuffer. Geometry built at run time is written
 * either through Unlock from a Geometry object, or by wrapping the buffers' locked arrays with a
 * Lock method, filling them, and calling the matching Unlock method to record counts and material.
 * DeleteResources disposes the underlying buffers.
 */
using System;
using System.IO;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework;

using LanvaNor;

namespace FlowerGarden
{
    /// <summary>
    /// Mesh is a struct, so it is copied on assignment; the methods that change a mesh take it by
    /// ref.
    /// </summary>
    public struct Mesh : IInitStruct
    {
        public VertexBuffer vb; // pointer to vertex buffer object 
        public IndexBuffer ib; // pointer to index buffer object
        public Texture texture; // pointer to texture

        public void Init() { }
    }

    public class MeshUtils
    {
        public static void LoadGeometry(string name, CountedArray<Mesh> meshes)
        {
            using (Stream source = TitleContainer.OpenStream(name))
            {
                using (BinaryReader reader = new BinaryReader(source))
                {
                    int count = reader.ReadInt32();
                    // Sizes the array to the stored count before the loop indexes into it.
                    meshes.Resize(count);
                    for (int i = 0; i < count; ++i)
                    {
                        // The entry is read out, filled and stored back so the change reaches the
                        // array; its texture stays as it was.
                        Mesh mesh = meshes[i];
                        mesh.vb = CreateVertexBuffer(reader);
                        mesh.ib = CreateIndexBuffer(reader);
                        meshes[i] = mesh;
                    }
                }
            }
        }

        /// <summary>
        /// Reads a VertexBufferInfo header and then the raw vertex bytes. Returns null without
        /// reading data if reading the header throws or its tag is not
        /// VertexBufferInfo.resourceTag.
        /// </summary>
        public static VertexBuffer CreateVertexBuffer(BinaryReader source)
        {
            VertexBufferInfo info = new VertexBufferInfo();
            try
            {
                info.Read(source);
            }
            catch
            {
                return null;
            }
            if (info.tag != VertexBufferInfo.resourceTag)
            {
                return null;
            }

            // The byte count is the vertex size times the vertex count: a 32-byte declaration with
            // 100 vertices reads 3200 bytes.
            int bufferSize = VertexDeclUtils.GetSizeInBytes(info.decl) * info.vertexCount;
            byte[] data = source.ReadBytes(bufferSize);
            return new VertexBuffer(info.vertexCount, info.decl, data);
        }

        /// <summary>
        /// Same pattern as CreateVertexBuffer: an IndexBufferInfo header, a tag check, then the
        /// index data.
        /// </summary>
        static IndexBuffer CreateIndexBuffer(BinaryReader source)
        {
            IndexBufferInfo info = new IndexBufferInfo();
            try
            {
                info.Read(source);
            }
            catch
            {
                return null;
            }
            if (info.tag != IndexBufferInfo.resourceTag)
            {
                return null;
            }

            // Indices are 16-bit, so 300 indices read 600 bytes.
            byte[] data = source.ReadBytes(info.indexCount * sizeof(UInt16));
            return new IndexBuffer(info.indexCount, data);
        }

        /// <summary>
        /// Disposes each underlying buffer that exists, then clears both references in the caller's
        /// Mesh and leaves the texture alone. A second call does nothing more, because the null
        /// checks skip the cleared references.
        /// </summary>
        public static void DeleteResources(ref Mesh mesh)
        {
            if (mesh.vb != null && mesh.vb.m_xnaVB != null)
            {
                mesh.vb.m_xnaVB.Dispose();
            }
                
            if (mesh.ib != null && mesh.ib.m_xnaIB != null)
            {
                mesh.ib.m_xnaIB.Dispose();
            }

            mesh.vb = null;
            mesh.ib = null;
        }

        /// <summary>
        /// Copies the geometry's vertex and index counts into the buffers and uploads only the
        /// parts that are not empty; an empty geometry leaves both counts at 0 and sends no data.
        /// </summary>
        public static void Unlock<VertexType>(Geometry<VertexType> geom, ref Mesh mesh) where VertexType : struct, IVertexComponents
        {
            mesh.vb.m_count = geom.m_vertices.GetCount();
            mesh.ib.m_count = geom.m_indices.GetCount();

            if (mesh.vb.m_count > 0)
            {
                mesh.vb.Unlock<VertexType>();
            }
            if (mesh.ib.m_count > 0)
            {
                mesh.ib.SetData(geom.m_indices.GetData());
            }
        }

        /// <summary>
        /// Opens the mesh's engine arrays (positions, normals and indices, sized to the counts
        /// given) to the geometry, which fills them from count 0; UnlockPlantVertex then records
        /// how much was filled.
        /// </summary>
        public static void LockPlantVertex(ref GeometryPlant geom, Mesh mesh, int indexCount, int vertexCount)
        {
            // geom is passed by ref, so the caller's variable receives the new wrapper over the
            // locked arrays.
            geom = new GeometryPlant(mesh.vb.m_xnaVB.LockPosition(vertexCount),
                                     mesh.vb.m_xnaVB.LockNormal(vertexCount),
                                     vertexCount,
                                     mesh.ib.m_xnaIB.Lock(indexCount),
                                     indexCount);
        }

        /// <summary>
        /// Same as LockPlantVertex, for petal geometry: positions, the two texture coordinate
        /// sets and indices.
        /// </summary>
        public static void LockPetalVertex(ref GeometryPetal geom, Mesh mesh, int indexCount, int vertexCount)
        {
            geom = new GeometryPetal(mesh.vb.m_xnaVB.LockPosition(vertexCount),
                                     mesh.vb.m_xnaVB.LockUv(vertexCount),
                                     mesh.vb.m_xnaVB.LockUv1(vertexCount),
                                     vertexCount,
                                     mesh.ib.m_xnaIB.Lock(indexCount),
                                     indexCount);
        }

        /// <summary>
        /// Records how many petal vertices and indices were written and tags the vertex data with
        /// the petal material. A zero count skips SetDataInfo for that buffer.
        /// </summary>
        public static void UnlockPetalVertex(GeometryPetal geom, ref Mesh mesh)
        {
            mesh.vb.m_count = geom.m_vertices.GetCount();
            mesh.ib.m_count = geom.m_indices.GetCount();

            if (mesh.vb.m_count > 0)
            {
                mesh.vb.SetDataInfo(mesh.vb.m_count, MaterialID.Petal);
            }
            if (mesh.ib.m_count > 0)
            {
                mesh.ib.SetDataInfo(mesh.ib.m_count);
            }
        }

        /// <summary>
        /// Plant counterpart of UnlockPetalVertex; it tags the vertices with MaterialID.Plant.
        /// </summary>
        public static void UnlockPlantVertex(GeometryPlant geom, ref Mesh mesh)
        {
            mesh.vb.m_count = geom.m_vertices.GetCount();
            mesh.ib.m_count = geom.m_indices.GetCount();

            if (mesh.vb.m_count > 0)
            {
                mesh.vb.SetDataInfo(mesh.vb.m_count, MaterialID.Plant);
            }
            if (mesh.ib.m_count > 0)
            {
                mesh.ib.SetDataInfo(mesh.ib.m_count);
            }
        }
    }
}
