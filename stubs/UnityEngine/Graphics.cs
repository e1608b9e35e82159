// Stand-in for the Unity engine (not on these machines): textures, render textures and meshes. The renderer is not rebuilt: nothing is drawn, but every object keeps what it is given. Texture2D
// keeps its pixels for real (rows bottom-up as in Unity; PNG/JPEG decoded with StbImageSharp), a RenderTexture
// holds pixels that nothing draws into (clear), and ReadPixels copies from the active one.
using System;
using System.Collections.Generic;
using StbImageSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        int w;
        int h;
        Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>A new texture holds uninitialised pixels in Unity; here they start transparent black.</summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentException("Texture dimensions must not be negative.");
            }
            w = width;
            h = height;
            pixels = new Color32[width * height];
            name = "";
        }

        public override int width
        {
            get { return w; }
            set { throw new NotSupportedException("Can't set the width of a Texture2D."); }
        }

        public override int height
        {
            get { return h; }
            set { throw new NotSupportedException("Can't set the height of a Texture2D."); }
        }

        /// <summary>All pixels of a mip level as floats, row by row from the bottom row up.</summary>
        public Color[] GetPixels(int miplevel = 0)
        {
            int mw, mh;
            Color32[] level = GetLevel(miplevel, out mw, out mh);
            var result = new Color[level.Length];
            for (int i = 0; i < level.Length; i++)
            {
                result[i] = level[i];
            }
            return result;
        }

        /// <summary>A block of pixels (x, y from the bottom-left) of a mip level, row by row from the bottom.</summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel = 0)
        {
            int mw, mh;
            Color32[] level = GetLevel(miplevel, out mw, out mh);
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > mw || y + blockHeight > mh)
            {
                throw new ArgumentException("Texture2D.GetPixels: the block (" + x + ", " + y + ", " + blockWidth + ", " + blockHeight
                    + ") is outside the " + mw + "x" + mh + " mip level " + miplevel);
            }
            var result = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
            {
                for (int col = 0; col < blockWidth; col++)
                {
                    result[row * blockWidth + col] = level[(y + row) * mw + x + col];
                }
            }
            return result;
        }

        public Color32[] GetPixels32(int miplevel = 0)
        {
            int mw, mh;
            return (Color32[])GetLevel(miplevel, out mw, out mh).Clone();
        }

        /// <summary>Replaces all pixels (width * height values, bottom row first); components are clamped to 0..1.</summary>
        public void SetPixels(Color[] colors, int miplevel = 0)
        {
            CheckSetLevel(colors == null ? -1 : colors.Length, miplevel);
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = colors[i];
            }
        }

        public void SetPixels32(Color32[] colors, int miplevel = 0)
        {
            CheckSetLevel(colors == null ? -1 : colors.Length, miplevel);
            Array.Copy(colors, pixels, pixels.Length);
        }

        /// <summary>Would upload the pixels to the GPU; there is none, so the pixels are simply kept.</summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }

        /// <summary>
        /// Copies the source block (pixels of RenderTexture.active, or of the screen when none is active; origin
        /// bottom-left) into this texture at (destX, destY). Parts outside either side are skipped.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture active = RenderTexture.active;
            int srcWidth = active != null ? active.width : Screen.width;
            int srcHeight = active != null ? active.height : Screen.height;
            Color32[] src = active != null ? active.StandInGetPixels() : null;

            int sx = (int)Math.Round(source.x);
            int sy = (int)Math.Round(source.y);
            int bw = (int)Math.Round(source.width);
            int bh = (int)Math.Round(source.height);
            for (int row = 0; row < bh; row++)
            {
                int srcRow = sy + row;
                int dstRow = destY + row;
                if (srcRow < 0 || srcRow >= srcHeight || dstRow < 0 || dstRow >= h)
                {
                    continue;
                }
                for (int col = 0; col < bw; col++)
                {
                    int srcCol = sx + col;
                    int dstCol = destX + col;
                    if (srcCol < 0 || srcCol >= srcWidth || dstCol < 0 || dstCol >= w)
                    {
                        continue;
                    }
                    pixels[dstRow * w + dstCol] = src != null ? src[srcRow * srcWidth + srcCol] : new Color32(0, 0, 0, 255);
                }
            }
        }

        /// <summary>
        /// Decodes PNG or JPEG bytes into this texture, which takes the image's size. Returns false and leaves the
        /// texture as it was when the bytes are not an image.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (image == null || image.Data == null)
            {
                return false;
            }
            w = image.Width;
            h = image.Height;
            pixels = new Color32[w * h];
            byte[] rgba = image.Data;
            // Image files store the top row first; Unity's pixel arrays start at the bottom row.
            for (int row = 0; row < h; row++)
            {
                int srcBase = (h - 1 - row) * w * 4;
                int dstBase = row * w;
                for (int col = 0; col < w; col++)
                {
                    int s = srcBase + col * 4;
                    pixels[dstBase + col] = new Color32(rgba[s], rgba[s + 1], rgba[s + 2], rgba[s + 3]);
                }
            }
            return true;
        }

        void CheckSetLevel(int length, int miplevel)
        {
            if (miplevel != 0)
            {
                throw new ArgumentException("This stand-in keeps only mip level 0; set the pixels of level 0.");
            }
            if (length < pixels.Length)
            {
                throw new ArgumentException("Texture2D.SetPixels: the array holds " + length + " colors but the "
                    + w + "x" + h + " texture needs " + pixels.Length);
            }
        }

        /// <summary>The kept pixels; this stand-in keeps only mip level 0.</summary>
        Color32[] GetLevel(int miplevel, out int mw, out int mh)
        {
            if (miplevel != 0)
            {
                throw new ArgumentException("This stand-in keeps only mip level 0; read the pixels of level 0.");
            }
            mw = w;
            mh = h;
            return pixels;
        }
    }

    /// <summary>A render target. Nothing draws into it here, so its pixels stay clear (transparent black).</summary>
    public sealed class RenderTexture : Texture
    {
        static readonly List<RenderTexture> temporaryPool = new List<RenderTexture>();
        int w;
        int h;
        Color32[] pixels;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            w = width;
            h = height;
            this.depth = depth;
            this.format = format;
            name = "";
        }

        public override int width
        {
            get { return w; }
            set { w = value; pixels = null; }
        }

        public override int height
        {
            get { return h; }
            set { h = value; pixels = null; }
        }

        public int depth { get; set; }

        public RenderTextureFormat format { get; set; }

        /// <summary>The render texture that ReadPixels reads from; null means the screen.</summary>
        public static RenderTexture active { get; set; }

        /// <summary>Would allocate the GPU surface; the pixels are kept in memory already.</summary>
        public bool Create()
        {
            return true;
        }

        /// <summary>A render texture from the temporary pool: a released one of the same size and format, or a new one.</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            lock (temporaryPool)
            {
                for (int i = 0; i < temporaryPool.Count; i++)
                {
                    var rt = temporaryPool[i];
                    if (rt.w == width && rt.h == height && rt.depth == depthBuffer && rt.format == format)
                    {
                        temporaryPool.RemoveAt(i);
                        return rt;
                    }
                }
            }
            return new RenderTexture(width, height, depthBuffer, format);
        }

        /// <summary>Gives a render texture from GetTemporary back to the pool.</summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null)
            {
                return;
            }
            temp.pixels = null;
            lock (temporaryPool)
            {
                if (!temporaryPool.Contains(temp))
                {
                    temporaryPool.Add(temp);
                }
            }
        }

        internal Color32[] StandInGetPixels()
        {
            if (pixels == null || pixels.Length != w * h)
            {
                pixels = new Color32[Math.Max(0, w * h)];
            }
            return pixels;
        }
    }

    /// <summary>
    /// Mesh data. Setters and getters copy the arrays, as Unity's do. As in Unity, a vertex attribute must have
    /// one entry per vertex and triangle indices must lie inside the vertex array: an array that breaks this is
    /// refused with an error message and the mesh keeps its previous data.
    /// </summary>
    public sealed class Mesh : Object
    {
        Vector3[] meshVertices = new Vector3[0];
        Vector3[] meshNormals = new Vector3[0];
        Vector2[] meshUv = new Vector2[0];
        Vector2[] meshUv2 = new Vector2[0];
        Color32[] meshColors = new Color32[0];
        int[] meshIndices = new int[0];

        public Mesh()
        {
            name = "";
        }

        public int vertexCount { get { return meshVertices.Length; } }

        /// <summary>
        /// Setting fewer vertices than the triangles use is refused. When the count changes, the other attributes
        /// are resized to it (kept where they overlap, zero beyond).
        /// </summary>
        public Vector3[] vertices
        {
            get { return Copy(meshVertices); }
            set
            {
                var v = value ?? new Vector3[0];
                int maxIndex = -1;
                foreach (int i in meshIndices)
                {
                    if (i > maxIndex) maxIndex = i;
                }
                if (maxIndex >= v.Length)
                {
                    Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
                    return;
                }
                if (v.Length != meshVertices.Length)
                {
                    meshNormals = Resize(meshNormals, v.Length);
                    meshUv = Resize(meshUv, v.Length);
                    meshUv2 = Resize(meshUv2, v.Length);
                    meshColors = Resize(meshColors, v.Length);
                }
                meshVertices = Copy(v);
            }
        }

        public Vector3[] normals
        {
            get { return Copy(meshNormals); }
            set { SetChannel(ref meshNormals, value, "normals"); }
        }

        public Vector2[] uv
        {
            get { return Copy(meshUv); }
            set { SetChannel(ref meshUv, value, "uv"); }
        }

        /// <summary>The second texture coordinate set.</summary>
        public Vector2[] uv1
        {
            get { return Copy(meshUv2); }
            set { SetChannel(ref meshUv2, value, "uv1"); }
        }

        public Color32[] colors32
        {
            get { return Copy(meshColors); }
            set { SetChannel(ref meshColors, value, "colors32"); }
        }

        /// <summary>
        /// Triangle list indices. Null clears them; a count that is not a multiple of 3 or an index outside the
        /// vertex array is refused.
        /// </summary>
        public int[] triangles
        {
            get { return Copy(meshIndices); }
            set
            {
                var idx = value ?? new int[0];
                if (idx.Length % 3 != 0)
                {
                    Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                    return;
                }
                foreach (int i in idx)
                {
                    if (i < 0 || i >= meshVertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: "
                            + idx.Length + ", VertexCount: " + meshVertices.Length);
                        return;
                    }
                }
                meshIndices = Copy(idx);
            }
        }

        /// <summary>A hint that the mesh changes often; without effect here.</summary>
        public void MarkDynamic()
        {
        }

        /// <summary>Removes all vertex data and indices.</summary>
        public void Clear(bool keepVertexLayout = true)
        {
            meshVertices = new Vector3[0];
            meshNormals = new Vector3[0];
            meshUv = new Vector2[0];
            meshUv2 = new Vector2[0];
            meshColors = new Color32[0];
            meshIndices = new int[0];
        }

        void SetChannel<T>(ref T[] channel, T[] value, string channelName)
        {
            if (value == null || value.Length == 0)
            {
                channel = new T[0];
                return;
            }
            if (value.Length != meshVertices.Length)
            {
                Debug.LogError("Mesh." + channelName + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return;
            }
            channel = Copy(value);
        }

        static T[] Copy<T>(T[] source)
        {
            return source == null ? null : (T[])source.Clone();
        }

        static T[] Resize<T>(T[] source, int length)
        {
            if (source.Length == 0)
            {
                return source;
            }
            var result = new T[length];
            Array.Copy(source, result, Math.Min(source.Length, length));
            return result;
        }
    }
}
