/*
 * Static helpers that turn flat float arrays into vertex data and draw them through the renderer's
 * shared effects. Each call copies positions (three floats per vertex) and UVs (two per vertex)
 * into static scratch arrays. It then sets up the effect named TextureNoLight, or DualTexture for
 * blending, with the renderer's projection, its model-view matrix as World, an identity View and
 * the current diffuse colour and alpha, and asks the renderer to draw. Every call overwrites the
 * scratch arrays and the effect state left by the previous call.
 */
namespace FlowerGarden
{
    using UnityEngine;

    using MGRectangle = Microsoft.Xna.Framework.Rectangle;
    using MGTexture2DAlias = Microsoft.Xna.Framework.Graphics.Texture2D;
    using MGVector2 = Microsoft.Xna.Framework.Vector2;
    using MGVector3 = Microsoft.Xna.Framework.Vector3; 
    using MGMatrix = Microsoft.Xna.Framework.Matrix;

    using MGGraphicsDevice = Microsoft.Xna.Framework.Graphics.GraphicsDevice;
    using MGEffect = Microsoft.Xna.Framework.Graphics.Effect;
    using MGDualTextureEffect = Microsoft.Xna.Framework.Graphics.DualTextureEffect;
    using MGBasicEffect = Microsoft.Xna.Framework.Graphics.BasicEffect;
    using MGSpriteBatch = Microsoft.Xna.Framework.Graphics.SpriteBatch;
    using MGVertexDeclaration = Microsoft.Xna.Framework.Graphics.VertexDeclaration;
    using MGIndexBuffer = Microsoft.Xna.Framework.Graphics.IndexBuffer;
    using MGVertexBuffer = Microsoft.Xna.Framework.Graphics.VertexBuffer;
    using MGVertexPositionColor = Microsoft.Xna.Framework.Graphics.VertexPositionColor;
    using MGVertexElement = Microsoft.Xna.Framework.Graphics.VertexElement;


    internal class PrimitiveDrawUtils
    {
        /// <summary>
        /// Capacity of the quad scratch arrays: 512 quads, or 2048 vertices.
        /// </summary>
        private const int MaxQuads = 512;

        /// <summary>
        /// Reused by every single-quad draw, so their contents hold only until the next call.
        /// </summary>
        static Vector3[] vertexPosition = new Vector3[4];
        static Vector2[] vertexUv = new Vector2[4];
        static Vector3[] quadsPosition = new Vector3[MaxQuads*4];
        static Vector2[] quadsUv = new Vector2[MaxQuads*4];

        /// <summary>
        /// Unwraps the Texture to its XNA texture; a null Texture becomes a null texture.
        /// </summary>
        public static void DrawQuad(float[] pos, float[] uv, Texture texture)
        {
			MGTexture2DAlias untileTexture = (texture != null) ? texture.XnaTexture : null;
            DrawQuadInternal(pos, uv, untileTexture, null, 0);
        }

        /// <summary>
        /// Two-texture variant: t goes to the effect's TextureFactor.
        /// </summary>
        public static void DrawQuad(float[] pos, float[] uv, Texture texture0, Texture texture1, float t)
        {
			MGTexture2DAlias untileTexture0 = (texture0 != null) ? texture0.XnaTexture : null;
			MGTexture2DAlias untileTexture1 = (texture1 != null) ? texture1.XnaTexture : null;
            DrawQuadInternal(pos, uv, untileTexture0, untileTexture1, t);
        }

		/// <summary>
		/// pos holds 12 floats (x, y, z for four vertices) and uv holds 8; shorter arrays throw
		/// IndexOutOfRangeException.
		/// </summary>
		public static void DrawQuadInternal(float[] pos, float[] uv, MGTexture2DAlias texture, MGTexture2DAlias texture1, float t)
        {
            for (int i = 0; i < 4; i++)
            {
                vertexPosition[i] = new Vector3(pos[i*3], pos[i*3 + 1], pos[i*3 + 2]);
                // V is flipped, so an input v of 0 becomes 1 and 0.25 becomes 0.75.
                vertexUv[i] = new Vector2(uv[i*2], 1 - uv[i*2 + 1]);
            }

            // A second texture selects the dual-texture effect; otherwise the plain textured
            // effect is used.
            if (texture1 == null)
            {
				MGBasicEffect effect = LanvaNor.Renderer.Instance.GetEffect("TextureNoLight") as MGBasicEffect; 
                effect.Texture = texture;
                effect.TextureEnabled = true;
                effect.Projection = LanvaNor.Renderer.Instance.Projection;
				effect.View = MGMatrix.Identity;
                effect.World = LanvaNor.Renderer.Instance.ModelView;
                effect.DiffuseColor = LanvaNor.Renderer.Instance.DiffuseColor.ToVector3();
                // Byte alpha is converted to the 0..1 range: A = 128 gives about 0.502.
                effect.Alpha = LanvaNor.Renderer.Instance.DiffuseColor.A/255.0f;
                LanvaNor.Renderer.Instance.DrawQuad(vertexPosition, vertexUv, effect);
            }
            else
            {
				MGDualTextureEffect effect = LanvaNor.Renderer.Instance.GetEffect("DualTexture") as MGDualTextureEffect; 
                effect.Texture = texture;
                effect.Texture2 = texture1;
                effect.TextureFactor = t;
                effect.Projection = LanvaNor.Renderer.Instance.Projection;
				effect.View = MGMatrix.Identity;
                effect.World = LanvaNor.Renderer.Instance.ModelView;
                effect.DiffuseColor = LanvaNor.Renderer.Instance.DiffuseColor.ToVector3();
                effect.Alpha = LanvaNor.Renderer.Instance.DiffuseColor.A/255.0f;
                LanvaNor.Renderer.Instance.DrawQuad(vertexPosition, vertexUv, effect);
            }
        }

        /// <summary>
        /// Batch form that takes an XNA texture directly; quadCount must not exceed MaxQuads, and
        /// pos and uv need at least 12 and 8 floats per quad.
        /// </summary>
        public static void DrawQuadsInternal(float[] pos, float[] uv, MGTexture2DAlias texture, int quadCount)
        {
            for (int i = 0; i < quadCount*4; i++)
            {
                quadsPosition[i] = new Vector3(pos[i*3], pos[i*3 + 1], pos[i*3 + 2]);
                quadsUv[i] = new Vector2(uv[i*2], 1 - uv[i*2 + 1]);
            }
            
			MGBasicEffect effect = LanvaNor.Renderer.Instance.GetEffect("TextureNoLight") as MGBasicEffect; 
            effect.Texture = texture;
            // With a null texture, texturing is off and quads draw in the diffuse colour alone.
            effect.TextureEnabled = (texture != null);
            effect.Projection = LanvaNor.Renderer.Instance.Projection;
			effect.View = MGMatrix.Identity;
            effect.World = LanvaNor.Renderer.Instance.ModelView;
            effect.DiffuseColor = LanvaNor.Renderer.Instance.DiffuseColor.ToVector3();
            effect.Alpha = LanvaNor.Renderer.Instance.DiffuseColor.A/255.0f;
            LanvaNor.Renderer.Instance.DrawQuads(quadsPosition, quadsUv, effect, quadCount);
        }

        public static void DrawIndexedQuads(float[] pos, float[] uv, short[] indices, Texture texture, int quadCount)
        {
            for (int i = 0; i < quadCount*4; i++)
            {
                quadsPosition[i] = new Vector3(pos[i*3], pos[i*3 + 1], pos[i*3 + 2]);
                // Unlike DrawQuadInternal and DrawQuadsInternal, V is copied without flipping.
                quadsUv[i] = new Vector2(uv[i*2], uv[i*2 + 1]);
            }

			MGBasicEffect effect = LanvaNor.Renderer.Instance.GetEffect("TextureNoLight") as MGBasicEffect; 
			MGTexture2DAlias untileTexture = (texture != null) ? texture.XnaTexture : null;
            effect.Texture = untileTexture;
            effect.TextureEnabled = (untileTexture != null);
            effect.Projection = LanvaNor.Renderer.Instance.Projection;
			effect.View = MGMatrix.Identity;
            effect.World = LanvaNor.Renderer.Instance.ModelView;
            effect.DiffuseColor = LanvaNor.Renderer.Instance.DiffuseColor.ToVector3();
            effect.Alpha = LanvaNor.Renderer.Instance.DiffuseColor.A/255.0f;

            // indices refer to positions in the scratch arrays; SetQuadIndices fills six per quad.
            LanvaNor.Renderer.Instance.DrawIndexedQuads(quadsPosition, quadsUv, indices, effect, quadCount);
        }
        
        /// <summary>
        /// The two triangles of quad number quad, whose corners are its four vertices in the order
        /// top-left, top-right, bottom-left, bottom-right.
        /// </summary>
        public static void SetQuadIndices(short[] indices, int quad)
        {
            // For quad 2: v = 8 and n = 12, so indices[12..17] become 8, 10, 11, 8, 11, 9. The
            // array needs six entries per quad, and vertex numbers above 32767 no longer fit in a
            // short.
            int v = quad * 4;
            int n = quad * 6;
            indices[n + 0] = (short)(v + 0);
            indices[n + 1] = (short)(v + 2);
            indices[n + 2] = (short)(v + 3);
            indices[n + 3] = (short)(v + 0);
            indices[n + 4] = (short)(v + 3);
            indices[n + 5] = (short)(v + 1);
        }

        /// <summary>
        /// Draws caller-supplied vertices as a triangle list, with primitiveCount triangles and
        /// per-vertex colours applied.
        /// </summary>
        public static void DrawIndexedVertices<T>(T[] vertices, int vertexCount, short[] indices, int primitiveCount, Texture texture) where T : struct, Microsoft.Xna.Framework.Graphics.IVertexComponents
        {
			MGBasicEffect effect = LanvaNor.Renderer.Instance.GetEffect("TextureNoLight") as MGBasicEffect; 
            if (texture != null)
            {
                effect.Texture = texture.XnaTexture;
                effect.TextureEnabled = (texture.XnaTexture != null);
            }
            else
            {
                effect.Texture = null;
                effect.TextureEnabled = false;
            }
            
            effect.Projection = LanvaNor.Renderer.Instance.Projection;
			effect.View = MGMatrix.Identity;
            effect.World = LanvaNor.Renderer.Instance.ModelView;
            effect.DiffuseColor = LanvaNor.Renderer.Instance.DiffuseColor.ToVector3();
            effect.Alpha = LanvaNor.Renderer.Instance.DiffuseColor.A/255.0f;
            // Vertex colours are switched on only for this draw and off again afterwards, because
            // the effect is shared with the other helpers.
            effect.VertexColorEnabled = true;
            LanvaNor.Renderer.Instance.DrawUserIndexedPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, vertices, vertexCount, indices, primitiveCount, effect);
            effect.VertexColorEnabled = false;
        }
    }
}
