/*
 * Draws textured or plain screen-space quads for UI and 2D overlays. Each entry point sets render
 * state, through SetQuadState or a given GraphicsState. It then loads an orthographic projection
 * into the shared renderer, built from the device viewport divided by the device scale, with an
 * identity model-view. Finally it fills the static vertex and uv arrays and hands them to
 * PrimitiveDrawUtils.DrawQuad. Because the arrays are shared, each call overwrites what the
 * previous call left. RenderUIImage and RenderQuadNoTexEnv pass the viewport's top and bottom to
 * glOrthof in opposite order, so their projections run the y axis in opposite directions.
 */
using LanvaNor;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FlowerGarden
{
    public class ScreenSpaceRenderer
    {
        public ScreenSpaceRenderer()
        {
        }

        /// <summary>
        /// uv holds four u,v pairs and vertices holds four x,y,z corners. Both are reused by every
        /// draw instead of being allocated per call.
        /// </summary>
        private static float[] uv = new float[8];
        private static float[] vertices = new float[12];

        /// <summary>
        /// The destination size is the source size times pixelScale. For example, a 32×16 source at
        /// pixelScale 2 becomes a 64×32 quad whose top-left is pos. alpha is used for all four
        /// color channels.
        /// </summary>
        public static void RenderQuad(Vec2 pos, Rect srcRect, Texture texture, GraphicsDevice device, GraphicsState.BlendingType blending, float alpha, float pixelScale)
        {
            Rect destRect;
            destRect.top = pos.y;
            destRect.bottom = pos.y + pixelScale * (srcRect.bottom - srcRect.top);
            destRect.left = pos.x;
            destRect.right = pos.x + pixelScale * (srcRect.right - srcRect.left);

            RenderQuad(destRect, srcRect, texture, device, blending, new Color(alpha, alpha, alpha, alpha));
        }

        public static void RenderQuad(Rect rect, Rect srcRect, Texture texture, GraphicsDevice device, GraphicsState.BlendingType blending)
        {
            RenderQuad(rect, srcRect, texture, device, blending, Color.White);
        }

        public static void RenderQuad(Rect rect, Rect srcRect, Texture texture, GraphicsDevice device, GraphicsState.BlendingType blending, Color color)
        {
            SetQuadState(device, blending, color);
            RenderQuadNoTexEnv(rect, srcRect, texture, device);
        }

        /// <summary>
        /// Culling and depth testing are switched off so a flat quad draws no matter its winding or
        /// depth. The state is returned so callers can reuse or adjust it.
        /// </summary>
        public static GraphicsState SetQuadState(GraphicsDevice device, GraphicsState.BlendingType blending, Color color)
        {
            GraphicsState state = new GraphicsState(0);
            state.m_backFaceCullingOn = false;
            state.m_depthTestOn = false;
            state.m_blending = blending;
            state.m_color = color;
            device.SetState(state);
            return state;
        }

        /// <summary>
        /// Takes top before bottom and passes them on to XNA's CreateOrthographicOffCenter, which
        /// maps the bottom value to -1 and the top value to +1 in clip space. Callers choose the y
        /// direction by the order in which they pass the viewport's edges.
        /// </summary>
        public static Microsoft.Xna.Framework.Matrix glOrthof(float left, float right, float top, float bottom, float near, float far)
        {
            return Microsoft.Xna.Framework.Matrix.CreateOrthographicOffCenter(left, right,
                                                        bottom, top,
                                                        near, far); // glOrtho
        }

        public static void RenderUIImage(Rect rect, Rect srcRect, Texture texture, GraphicsDevice device, GraphicsState.BlendingType blending, Color color)
        {
            SetQuadState(device, blending, color);
            Rect viewport = device.GetViewport();
            // Dividing by the device scale turns the viewport into scaled units. For example, a
            // viewport 640 wide at scale 2 spans 0 to 320, so rects are given in those units.
            float inverseScale = 1.0f / device.GetScale();
            // Passes the viewport top as top and bottom as bottom, the reverse of
            // RenderQuadNoTexEnv.
            LanvaNor.Renderer.Instance.Projection = glOrthof(viewport.left * inverseScale, viewport.right * inverseScale,
                                                                viewport.top * inverseScale, viewport.bottom * inverseScale,
                                                                0.0f, 1.0f);
            LanvaNor.Renderer.Instance.ModelView = Microsoft.Xna.Framework.Matrix.Identity;
            RenderQuadNoTexEnvNoTrf(rect, srcRect, texture);
        }

        /// <summary>
        /// Like RenderUIImage, but each corner is transformed by trf about rotationCenter before
        /// drawing.
        /// </summary>
        public static void RenderUIImageTrf(Rect rect, Rect srcRect, Texture texture, GraphicsDevice device, GraphicsState.BlendingType blending, Color color, Mat4 trf, Vec2 rotationCenter)
        {
            SetQuadState(device, blending, color);
            Rect viewport = device.GetViewport();
            float inverseScale = 1.0f / device.GetScale();
            LanvaNor.Renderer.Instance.Projection = glOrthof(viewport.left * inverseScale, viewport.right * inverseScale,
                viewport.top * inverseScale, viewport.bottom * inverseScale,
                0.0f, 1.0f);
            LanvaNor.Renderer.Instance.ModelView = Microsoft.Xna.Framework.Matrix.Identity;
            RenderQuadNoTexEnvTrf(rect, srcRect, texture, trf, rotationCenter);
        }

        public static void RenderQuadNoTexEnv(Rect rect, Rect srcRect, Texture texture, GraphicsDevice device)
        {
            Rect viewport = device.GetViewport();
            float inverseScale = 1.0f / device.GetScale();
            // The viewport bottom is passed as top and the top as bottom, the opposite of the
            // RenderUIImage projection.
            LanvaNor.Renderer.Instance.Projection = glOrthof(viewport.left * inverseScale, viewport.right * inverseScale,
                viewport.bottom * inverseScale, viewport.top * inverseScale,
                0.0f, 1.0f);
            LanvaNor.Renderer.Instance.ModelView = Microsoft.Xna.Framework.Matrix.Identity;
            RenderQuadNoTexEnvNoTrf(rect, srcRect, texture);
        }

        private static void UpdateUvs(Rect srcRect, Texture texture)
        {
            // With no texture the uv array keeps whatever the previous call stored.
            if (texture == null) return;
            int texWidth = texture.Width;
            int texHeight = texture.Height;
            // Edges become fractions of the texture size. For example, a left edge of 64 on a
            // 256-wide texture gives 0.25.
            Rect fracRect = new Rect(srcRect.top / texHeight, srcRect.bottom / texHeight, srcRect.left / texWidth, srcRect.right / texWidth);

            // The top corners take the source bottom v and the bottom corners take the source top
            // v. Texture rows are therefore flipped relative to vertex y. The corner order matches
            // the vertex order used below.
            uv[0] = fracRect.left;
            uv[1] = fracRect.bottom;
            uv[2] = fracRect.right;
            uv[3] = fracRect.bottom;
            uv[4] = fracRect.left;
            uv[5] = fracRect.top;
            uv[6] = fracRect.right;
            uv[7] = fracRect.top;
        }

        public static void RenderQuadNoTexEnvNoTrf(Rect rect, Rect srcRect, Texture texture)
        {
            UpdateUvs(srcRect, texture);
            // Corners are filled in the order top-left, top-right, bottom-left, bottom-right, with
            // z always 0.
            vertices[0] = rect.left;
            vertices[1] = rect.top;
            vertices[2] = 0.0f;

            vertices[3] = rect.right;
            vertices[4] = rect.top;
            vertices[5] = 0.0f;

            vertices[6] = rect.left;
            vertices[7] = rect.bottom;
            vertices[8] = 0.0f;

            vertices[9] = rect.right;
            vertices[10] = rect.bottom;
            vertices[11] = 0.0f;


            PrimitiveDrawUtils.DrawQuad(vertices, uv, texture);
        }

        private static void RenderQuadNoTexEnvTrf(Rect rect, Rect srcRect, Texture texture, Mat4 trf, Vec2 rotationCenter)
        {
            UpdateUvs(srcRect, texture);

            Vec2 translation = rotationCenter;
            // Corners are moved so rotationCenter is the origin, transformed, then moved back, so
            // trf pivots about that point. For example, with center (100,100) and a uniform scale
            // of 2, corner (110,100) becomes (10,0), then (20,0), then (120,100).
            Rect rectTrans = rect - translation;

            Vec4 vec1 = Mat4.Transform(new Vec4(rectTrans.left, rectTrans.top, 0.0f, 1.0f), trf);
            vertices[0] = vec1.x + translation.x;
            vertices[1] = vec1.y + translation.y;
            // Only x and y of the transformed corner are kept; z is always 0.
            vertices[2] = 0.0f;

            Vec4 vec2 = Mat4.Transform(new Vec4(rectTrans.right, rectTrans.top, 0.0f, 1.0f), trf);
            vertices[3] = vec2.x + translation.x;
            vertices[4] = vec2.y + translation.y;
            vertices[5] = 0.0f;

            Vec4 vec3 = Mat4.Transform(new Vec4(rectTrans.left, rectTrans.bottom, 0.0f, 1.0f), trf);
            vertices[6] = vec3.x + translation.x;
            vertices[7] = vec3.y + translation.y;
            vertices[8] = 0.0f;

            Vec4 vec4 = Mat4.Transform(new Vec4(rectTrans.right, rectTrans.bottom, 0.0f, 1.0f), trf);
            vertices[9] = vec4.x + translation.x;
            vertices[10] = vec4.y + translation.y;
            vertices[11] = 0.0f;


            PrimitiveDrawUtils.DrawQuad(vertices, uv, texture);
        }

        /// <summary>
        /// Draws an untextured quad in the caller's state. The uv array is passed unchanged from
        /// whatever the last textured draw left.
        /// </summary>
        public static void RenderQuad(Rect rect, GraphicsState state, GraphicsDevice device)
        {
            device.SetState(state);
            Rect viewport = device.GetViewport();
            LanvaNor.Renderer.Instance.ModelView = Microsoft.Xna.Framework.Matrix.Identity;
            float inverseScale = 1.0f / device.GetScale();
            LanvaNor.Renderer.Instance.Projection = glOrthof(viewport.left * inverseScale, viewport.right * inverseScale,
                viewport.bottom * inverseScale, viewport.top * inverseScale,
                0.0f, 1.0f);
            vertices[0] = rect.left;
            vertices[1] = rect.top;
            vertices[2] = 0.0f;

            vertices[3] = rect.right;
            vertices[4] = rect.top;
            vertices[5] = 0.0f;

            vertices[6] = rect.left;
            vertices[7] = rect.bottom;
            vertices[8] = 0.0f;

            vertices[9] = rect.right;
            vertices[10] = rect.bottom;
            vertices[11] = 0.0f;


            PrimitiveDrawUtils.DrawQuad(vertices, uv, null);
        }

        public static void RenderQuadInvertY(Rect rect, GraphicsState state, GraphicsDevice device)
        {
            // Mirrors the rect vertically within the screen height. For example, with a height of
            // 480, top 10 and bottom 50 become 470 and 430.
            rect.top = DeviceParams.ScreenHeight - rect.top;
            rect.bottom = DeviceParams.ScreenHeight - rect.bottom;
            RenderQuad(rect, state, device);
        }



    }
}
