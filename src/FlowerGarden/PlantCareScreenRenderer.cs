/*
 * Draws the plant care screen each frame from a PlantCareScreenRenderState: the sky backdrop, the
 * ground and greenhouse, the pot and its plants with their shadows, the ladybug, the plant tag,
 * water drops and sparkles, and the button overlay with the water meter and the pot overview grid.
 * Render is the only public drawing entry point and fixes the draw order, so later passes such as
 * the selected tag card and the dimmed selected flower sit above everything drawn before them.
 * UpdateProjectionMatrix rebuilds the projection field from the viewport, and every 3D pass reads
 * that field, so it has to run before Render. Most passes build a fresh GraphicsState and switch
 * depth writes off around translucent quads, and the quad passes share two scratch arrays that
 * each one rewrites before drawing.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using LanvaNor;

namespace FlowerGarden
{
    /// <summary>
    /// Holds only per-screen render settings and scratch buffers; all scene data comes in through
    /// the state passed to Render each frame.
    /// </summary>
    class PlantCareScreenRenderer
    {
        /// <summary>
        /// Half of the tag card's width in tag space, so the card is 0.035 wide and 0.07 tall with
        /// its base on the tag origin.
        /// </summary>
        const float TagHalfWidth = 0.0175f;
        const float TagHeight    = 0.07f;

        GraphicsDevice    m_graphicsDevice;
        PrimitiveRenderer m_primRenderer;

        /// <summary>
        /// Viewport size used for the last projection build; starting at zero means the first
        /// UpdateProjectionMatrix call builds the matrix unless the viewport is itself 0 by 0.
        /// </summary>
        float m_lastWidth;
        float m_lastHeight;

        /***** rendering stuff ********************/

        bool m_renderBackground;
        /// <summary>
        /// Feature switches read by Render to skip whole passes; the constructor sets them, and the
        /// joint, simulation, grid and pivot switches are not read anywhere in this class.
        /// </summary>
        bool m_renderPot;
        bool m_renderPotDirtOnly;
        bool m_renderPotShadow;
        bool m_renderPlantShadows;
        bool m_renderGround;
        bool m_renderTag;
        bool m_renderButtons;
        bool m_renderWater;
        bool m_clearScreen;
        bool m_renderStemJoints;
        bool m_renderStemSimulation;
        bool m_renderGrid;
        bool m_renderPivot;

        /// <summary>
        /// Upper bound on how many plants in a pot get drawn and get a shadow, applied as Min with
        /// the pot's plant count.
        /// </summary>
        int m_maxPlantsToRender;

        /***************************************** tweakable ****************/

        float m_backgroundHeight;
        /// <summary>
        /// Backdrop quad layout: its bottom edge sits at m_backgroundHeight, it is m_backgroundSize
        /// tall and half as wide, at view depth m_backgroundDepth.
        /// </summary>
        float m_backgroundSize;
        float m_backgroundDepth;

        float m_greenhouseHeight;
        /// <summary>
        /// Greenhouse quad layout used by RenderGround: bottom edge height, full height (the width
        /// is 0.9 of it) and depth.
        /// </summary>
        float m_greenhouseSize;
        float m_greenhouseDepth;

        /********** locals ***************************************/

        Mat4 m_projectionMatrix = new Mat4();

        /// <summary>
        /// Step between the three ground copies drawn by RenderGround, also used to place the
        /// greenhouse quad.
        /// </summary>
        float GroundPieceOffset;

        /// <summary>
        /// Default options passed unchanged to PlantRenderer.Render for every flower.
        /// </summary>
        PlantRenderer.Options m_plantOptions = new PlantRenderer.Options(PlantRenderer.Options.Type.Default);


        /// <summary>
        /// Sets the default switches and layout values and creates the primitive renderer; the
        /// projection matrix stays unset until UpdateProjectionMatrix runs.
        /// </summary>
        public PlantCareScreenRenderer(GraphicsDevice device, bool landscape)
        {
            m_graphicsDevice = device;

            m_lastWidth  = 0.0f;
            m_lastHeight = 0.0f;

            m_renderBackground      = true;
            m_renderPot             = true;
            m_renderPotDirtOnly     = false;
            m_renderPotShadow       = true;
            m_renderPlantShadows    = true;
            m_renderGround          = true;
            m_renderTag             = true;
            m_renderButtons         = true;
            m_renderWater           = true;
            m_clearScreen           = true;
            m_renderStemJoints      = false;
            m_renderStemSimulation  = false;
            m_renderGrid            = false;
            m_renderPivot           = false;

            m_maxPlantsToRender     = 32;

            m_backgroundHeight      = -0.75f;
            m_backgroundSize        = 1.0f;
            m_backgroundDepth       = 0.64f;

            m_greenhouseHeight      = -0.23f;
            m_greenhouseSize        = 0.84f;
            m_greenhouseDepth       = 0.30f;

            GroundPieceOffset = 0.7428f;

            m_primRenderer = new PrimitiveRenderer(m_graphicsDevice);
        }

        ~PlantCareScreenRenderer()
        {
            m_primRenderer = null;
        }

        public void Render(ref PlantCareScreenRenderState state, Resources resources)
        {
            // Without a full clear the old color is kept, but depth is still reset so last frame's
            // depths cannot hide this frame's geometry.
            if(m_clearScreen) m_graphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);
            else m_graphicsDevice.ClearDepth();

            // Background comes first because it draws with depth testing and depth writes off, so
            // everything after it covers it.
            if(m_renderBackground) RenderBackground(state.m_worldToView, state.m_drawClouds, state.m_drawMoon, state.m_clouds, state.m_backgroundBlendFactor, state.m_cloudsAlpha, state.m_moonAlpha, resources);
            if(m_renderGround) RenderGround(state.m_worldToView, state.m_lightingInfo, state.m_cameraOffset, resources);

            // Lighting is set up after the unlit background and ground and before the pot, ladybug
            // and flowers that use it.
            PlantRenderer.SetUpLighting(state.m_lightingInfo);

            // Mat4 is copied here, so lowering the pot below does not move the instance transform
            // that the plants, ladybug and tag still use.
            Mat4 potToWorld = state.m_instance.m_transform;

            // Drops the pot by 0.25, the same drop RenderGround applies to the ground, so the pot
            // base and ground line up.
            potToWorld.v3 += new Vec4(0, -0.25f, 0);
            if(m_renderPot)
                PlantRenderer.RenderPot(m_graphicsDevice, potToWorld, state.m_worldToView, m_projectionMatrix,
                                        PlantGroupUtils.GetGroundWater(state.m_pot), resources,
                                        m_renderPotDirtOnly);
            // The ladybug is placed with the unlowered instance transform, not potToWorld.
            if(state.m_ladybug.active) RenderLadybug(state.m_ladybug, state.m_instance.m_transform, state.m_worldToView, m_projectionMatrix, m_graphicsDevice, resources);
            // Plant shadows draw before the flowers with depth testing off, so the flowers drawn
            // next land on top of them.
            if(m_renderPlantShadows) RenderPlantShadows(state.m_pot, state.m_instance, state.m_worldToView, resources);

            // Stops at the smaller of the pot's plant count and m_maxPlantsToRender; with 40
            // plants and the default 32, plants 32 to 39 are not drawn.
            for(int i = 0, count = System.Math.Min(state.m_pot.m_count, m_maxPlantsToRender); i < count; ++i)
            {
                // Skips the selected plant, which RenderSelectedFlower draws last, and any plant
                // whose germination time is still later than the pot's age.
                if(state.m_instance.m_selectedPlant != i && state.m_pot.m_growthInfos[i].m_germinationTime <= state.m_pot.m_age)
                {
                    RenderFlower(state.m_instance.m_models[i], state.m_instance.m_states[i], state.m_pot.m_plantInfos[i],
                                 state.m_worldToView, state.m_instance.m_transform, resources.m_sphericalMap, state.m_lightingInfo);
                }
            }

            // The tag is drawn in the pot only when it is not selected; a selected tag is drawn as
            // a screen card further down.
            if(m_renderTag && !state.m_instance.m_tag.m_selected)
                RenderTagInPot(state.m_instance.m_tag, state.m_instance.m_transform, state.m_worldToView, state.m_lightingInfo, resources);

            // The pot shadow uses the lowered pot position, so it sits just above the ground.
            if(m_renderPotShadow) RenderPotShadow(potToWorld.v3, state.m_worldToView, resources);
            if(m_renderWater)
            {
                // Drops and sparkles come after the opaque geometry because they draw without
                // writing depth.
                RenderWater(state.m_worldToView, state.m_dropCount, state.m_dropVertices, state.m_dropIndices, resources);
                RenderColorDust(state.m_worldToView, state.m_sparkleCount, state.m_sparkleVertices, state.m_sparkleIndices, resources);
            }

            if(m_renderButtons)
            {
                // The overview grid reads the pot states from the render state; the button array
                // is indexed by the PlantCareButton values.
                RenderOverviewButton (state.m_buttons[(int)PlantCareButton.Overview], state.m_pots, resources);
                RenderWaterMeter     (state.m_buttons,                          state.m_pot,  resources);
                RenderFertilizer     (state.m_buttons,                          resources);

                // The green thumb button is drawn only while active; the camera button is always
                // handed to RenderButton.
                if(state.m_buttons[(int)PlantCareButton.GreenThumb].m_active) PlantRenderer.RenderGreenThumb(state.m_buttons[(int)PlantCareButton.GreenThumb], state.m_greenThumbPercentage, state.m_greenThumbGlow, m_graphicsDevice, resources);
                RenderCameraButton(state.m_buttons[(int)PlantCareButton.Camera], resources);
            }

            // The selected tag card comes after the buttons so its dimmer covers them.
            if(m_renderTag && state.m_instance.m_tag.m_selected)
                RenderTagSelected(state.m_instance.m_tag, resources);

            // Drawn after all the above so its dimming quad darkens the whole scene and the flower
            // then shows undimmed on top.
            RenderSelectedFlower(state.m_pot, state.m_instance, state.m_worldToView, resources.m_sphericalMap, state.m_dimValue, state.m_lightingInfo);

            if(m_renderButtons)
            {
                // Modal buttons come last of all, so they stay above the dimmers and the selected
                // flower.
                ButtonUtils.RenderButtons(state.m_modalButtons, m_graphicsDevice, resources);
            }
        }

        /// <summary>
        /// Darkens the screen with a black quad of alpha dimValue and then draws the selected plant
        /// over it; a negative selection index means no plant is selected and nothing is drawn.
        /// </summary>
        void RenderSelectedFlower(PlantGroup group, PlantGroupInstance instance, Mat4 worldToView,
                                  Texture sphericalMap, float dimValue, LightingInfo lighting)
        {
            if(instance.m_selectedPlant < 0) return;

            Rect viewport = m_graphicsDevice.GetViewport();

            GraphicsState state = new GraphicsState(GraphicsState.Type.Default);
            state.m_depthTestOn = false;
            // Depth writes stay off for the dimming quad, so the flower drawn next still tests
            // against the scene's depth and not against the quad.
            m_graphicsDevice.SetDepthMask(false);
            state.m_blending    = GraphicsState.BlendingType.Alpha;
            state.m_color       = new Color(0, 0, 0, dimValue);

            ScreenSpaceRenderer.RenderQuad(viewport, state, m_graphicsDevice);

            m_graphicsDevice.SetDepthMask(true);

            int selectedPlant = instance.m_selectedPlant;

            RenderFlower(instance.m_models[selectedPlant], instance.m_states[selectedPlant], group.m_plantInfos[selectedPlant],
                         worldToView, instance.m_transform, sphericalMap, lighting);
        }

        void RenderCameraButton(Button button, Resources resources)
        {
            ButtonUtils.RenderButton(button, m_graphicsDevice, resources);
        }

        /// <summary>
        /// Draws the overview button and, over it, a 3 by 4 grid of small pot markers, one per
        /// entry of potStates, so the array needs at least 12 entries.
        /// </summary>
        void RenderOverviewButton(Button button, PotState.Enum[] potStates, Resources resources)
        {
            if(button.m_active == false) return;

            ButtonUtils.RenderButton(button, m_graphicsDevice, resources);

            float dx = 8.0f * DeviceParams.ScreenScaleMin;
            float dy = 8.0f * DeviceParams.ScreenScaleMin;
            // Same screen scale as CustomRenderQuad; for example ScreenScale 2 and ScreenScaleMin
            // 1.5 give 0.75.
            float scale = 1.0f / DeviceParams.ScreenScale * DeviceParams.ScreenScaleMin;

            // Row 0 starts three steps of dy from the overview anchor, and each later row moves
            // one step back, so row 3 lands on the anchor itself.
            Vec2 startPos = GuiElementsDest.Overview + new Vec2(0.0f, dy * 3.0f);

            for(int y = 0; y < 4; ++y)
            {
                for(int x = 0; x < 3; ++x)
                {
                    Vec2 pos = startPos + new Vec2(x * dx, -y * dy);
                    // Entries are read row by row: x + y * 3, so the second row's first marker is
                    // potStates[3].
                    Rect src = GetOverviewButtonForState(potStates[x + y * 3]);

                    ScreenSpaceRenderer.RenderQuad(pos, src, resources.m_guiElements.texture, m_graphicsDevice, GraphicsState.BlendingType.PreMulAlpha, 1.0f, scale);
                }
            }
        }


        /// <summary>
        /// Maps a pot state to its marker in the GUI atlas; any state other than the three handled
        /// ones shows the empty marker.
        /// </summary>
        Rect GetOverviewButtonForState(PotState.Enum state)
        {
            switch(state)
            {
                case PotState.Enum.Empty:      return GuiElementsSrc.OverviewEmpty;
                case PotState.Enum.Full:       return GuiElementsSrc.OverviewFull;
                case PotState.Enum.Current:    return GuiElementsSrc.OverviewCurrent;
                default:                       return GuiElementsSrc.OverviewEmpty;
            }
        }


        public void RegisterTweaks(TweakRegistry registry, Resources resources)
        {
        }

        /// <summary>
        /// Rebuilds the projection only when the viewport size changed since the last build, and
        /// does nothing otherwise.
        /// </summary>
        public void UpdateProjectionMatrix()
        {
            Rect viewport = m_graphicsDevice.GetViewport();

            if(viewport.right == m_lastWidth && viewport.bottom == m_lastHeight)
                return;

            float aspectRatio = viewport.right / viewport.bottom;
            // 30 degrees in radians
            float fovy = 0.5235988f / aspectRatio;
            ProjectionUtils.CreatePerspectiveMatrix(out m_projectionMatrix, fovy, aspectRatio, 0.1f, 3.0f);

            // Saved only after a successful build, so the next call with the same size returns
            // early.
            m_lastWidth  = viewport.right;
            m_lastHeight = viewport.bottom;
        }

        public Mat4 GetProjectionMatrix()
        {
            return m_projectionMatrix;
        }

        /// <summary>
        /// Draws the first mesh of the ladybug model with the texture chosen by the ladybug's type,
        /// placed by its pot-local transform composed with the pot transform.
        /// </summary>
        void RenderLadybug(Ladybug ladybug, 
                           Mat4 potTransform, Mat4 worldToView, Mat4 projMatrix,
                           GraphicsDevice graphicsDevice, Resources resources)
        {
            Mat4 transform;
            Mat4.Mat4Mul(out transform, ladybug.localToPotTransform, potTransform);

            GraphicsState state = new GraphicsState(GraphicsState.Type.Default);
            state.m_proj = projMatrix;
            Mat4.Mat4Mul(out state.m_objToView, transform, worldToView);
            Texture tex = resources.m_ladybugTextures[(int)ladybug.type];
            CountedArray<Mesh> ladybugMeshes = resources.m_ladybug;

            // Lighting is switched on only for this draw and switched off again right after it.
            LanvaNor.Renderer.Instance.EnableLighting(true);
            graphicsDevice.Render(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, ladybugMeshes[0].vb, ladybugMeshes[0].ib, tex, state);
            LanvaNor.Renderer.Instance.EnableLighting(false);
        }

        /// <summary>
        /// Shared scratch buffers for single quads: eight UV values and four vertices of three
        /// floats each, rewritten by every pass that draws a quad.
        /// </summary>
        float[] uv       = new float[8];
        float[] vertices = new float[4 * 3];

        /// <summary>
        /// Draws the sky as a quad fixed in front of the camera, optionally blended between two
        /// textures, then the clouds and the moon at the same depth.
        /// </summary>
        void RenderBackground(Mat4 worldToView, bool drawClouds, bool drawMoon, CountedArray<Cloud> clouds,
                              float backgroundBlendFactor, float cloudsAlpha, float moonAlpha, Resources resources)
        {
            Mat4 tmp = worldToView;
            // Zeroing the translation keeps only the camera's rotation, so the sky follows camera
            // turns but not camera movement.
            tmp.v3   = new Vec4(0, 0, 0, 1);

            uv[0] = 1; uv[1] = 0;
            uv[2] = 0; uv[3] = 0;
            uv[4] = 1; uv[5] = 1;
            uv[6] = 0; uv[7] = 1;

            // With the defaults the quad spans x from -0.25 to 0.25 and y from -0.75 to 0.25 at
            // depth 0.64, listed top-left, top-right, bottom-left, bottom-right.
            vertices[0] = -m_backgroundSize / 4;  vertices[ 1] = m_backgroundHeight + m_backgroundSize;    vertices[ 2] = m_backgroundDepth;
            vertices[3] =  m_backgroundSize / 4;  vertices[ 4] = m_backgroundHeight + m_backgroundSize;    vertices[ 5] = m_backgroundDepth;
            vertices[6] = -m_backgroundSize / 4;  vertices[ 7] = m_backgroundHeight;                       vertices[ 8] = m_backgroundDepth;
            vertices[9] =  m_backgroundSize / 4;  vertices[10] = m_backgroundHeight;                       vertices[11] = m_backgroundDepth;

            GraphicsState state = new GraphicsState(GraphicsState.Type.Default);
            state.m_proj        = m_projectionMatrix;
            state.m_objToView   = tmp;
            state.m_depthTestOn = false;

            m_graphicsDevice.SetState(state);
            m_graphicsDevice.SetDepthMask(false);

            // A factor of exactly zero draws only the first texture; any other value blends the
            // second texture in.
            if(backgroundBlendFactor != 0.0f)
            {
                PrimitiveDrawUtils.DrawQuad(vertices, uv, resources.m_background2, resources.m_background1, backgroundBlendFactor);
            }
            else
            {
                PrimitiveDrawUtils.DrawQuad(vertices, uv, resources.m_background1);
            }

            if(drawClouds)
            {
                for(int i = 0, count = clouds.GetCount(); i < count; ++i)
                {
                    Cloud cloud = clouds[i];

                    float halfSize = cloud.m_size / 2.0f;
                    // Each cloud is a square of side m_size centered on m_pos, reusing the
                    // backdrop's UVs and depth.
                    vertices[0] = cloud.m_pos.x - halfSize;  vertices[ 1] = cloud.m_pos.y + halfSize;    vertices[ 2] = m_backgroundDepth;
                    vertices[3] = cloud.m_pos.x + halfSize;  vertices[ 4] = cloud.m_pos.y + halfSize;    vertices[ 5] = m_backgroundDepth;
                    vertices[6] = cloud.m_pos.x - halfSize;  vertices[ 7] = cloud.m_pos.y - halfSize;    vertices[ 8] = m_backgroundDepth;
                    vertices[9] = cloud.m_pos.x + halfSize;  vertices[10] = cloud.m_pos.y - halfSize;    vertices[11] = m_backgroundDepth;

                    state.m_blending    = GraphicsState.BlendingType.Alpha;
                    state.m_color       = new Color(1, 1, 1, cloudsAlpha);
                    // The state is reapplied for each cloud after changing blend and color, since
                    // the backdrop draw used the state without alpha blending.
                    m_graphicsDevice.SetState(state);

                    PrimitiveDrawUtils.DrawQuad(vertices, uv, resources.m_clouds);
                }
            }

            if(drawMoon)
            {
                // The moon is a fixed 0.2 square centered at (-0.10, -0.16), faded by moonAlpha.
                Vec2 center = new Vec2(-0.10f, -0.16f);
                vertices[0] = center.x - 0.1f;  vertices[ 1] = center.y + 0.1f;    vertices[ 2] = m_backgroundDepth;
                vertices[3] = center.x + 0.1f;  vertices[ 4] = center.y + 0.1f;    vertices[ 5] = m_backgroundDepth;
                vertices[6] = center.x - 0.1f;  vertices[ 7] = center.y - 0.1f;    vertices[ 8] = m_backgroundDepth;
                vertices[9] = center.x + 0.1f;  vertices[10] = center.y - 0.1f;    vertices[11] = m_backgroundDepth;

                state.m_blending    = GraphicsState.BlendingType.Alpha;
                state.m_color       = new Color(1, 1, 1, moonAlpha);
                m_graphicsDevice.SetState(state);

                PrimitiveDrawUtils.DrawQuad(vertices, uv, resources.m_moon);
            }

            // Restores depth writes that were switched off for the sky.
            m_graphicsDevice.SetDepthMask(true);
        }

        /// <summary>
        /// Draws the sparkle particles in one indexed call, each particle being a quad of 4
        /// vertices and 2 triangles, so 5 particles use 20 vertices and 10 triangles.
        /// </summary>
        void RenderColorDust(Mat4 worldToView, int count, SparkleVertex[] vertices, short[] indices, Resources resources)
        {
            if(count == 0) return;

            GraphicsState state = new GraphicsState(GraphicsState.Type.Default);
            state.m_proj        = m_projectionMatrix;
            state.m_objToView   = worldToView;
            // Additive blending lets overlapping sparkles brighten each other, and order among
            // them does not matter.
            state.m_blending    = GraphicsState.BlendingType.Additive;

            m_graphicsDevice.SetState(state);
            LanvaNor.Renderer.Instance.EnableDepthBuffer(false);
            LanvaNor.Renderer.Instance.Wireframe = false;

            PrimitiveDrawUtils.DrawIndexedVertices<SparkleVertex>(vertices, count * 4, indices, count * 2, resources.m_sparkleTexture);
        }

        /// <summary>
        /// Draws three copies of the ground mesh side by side, then the greenhouse backdrop quad
        /// behind them with alpha blending.
        /// </summary>
        void RenderGround(Mat4 worldToView, LightingInfo lighting, float cameraOffset, Resources resources)
        {
            GraphicsState state = new GraphicsState(GraphicsState.Type.Default);
            state.m_backFaceCullingOn = false;
            state.m_proj        = m_projectionMatrix;
            state.m_objToView   = worldToView;

            // The ground follows the camera offset along x and sits 0.25 lower, matching the
            // lowered pot.
            Mat4 groundPos      = new Mat4(new Vec4(cameraOffset, -0.25f, 0, 1.0f));

            Mat4.Mat4Mul(out state.m_objToView, groundPos, worldToView);
            m_graphicsDevice.Render(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, resources.m_ground[0].vb, resources.m_ground[0].ib, resources.m_ground[0].texture, state);
            
            // Moves the translation of the combined matrix by one step along x for each further
            // copy, so copies sit at 0, one and two steps from the first.
            state.m_objToView.v3.x -= GroundPieceOffset;
            m_graphicsDevice.Render(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, resources.m_ground[0].vb, resources.m_ground[0].ib, resources.m_ground[0].texture, state);

            state.m_objToView.v3.x -= GroundPieceOffset;
            m_graphicsDevice.Render(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, resources.m_ground[0].vb, resources.m_ground[0].ib, resources.m_ground[0].texture, state);

            state = new GraphicsState(GraphicsState.Type.Default);
            state.m_backFaceCullingOn = false;
            state.m_proj        = m_projectionMatrix;
            state.m_objToView   = worldToView;

            // The greenhouse sits one ground step from the camera offset along x, at ground level
            // before its own height is applied.
            Mat4 background      = new Mat4(new Vec4(cameraOffset - GroundPieceOffset, 0, 0, 1.0f));

            Mat4.Mat4Mul(out state.m_objToView, background, worldToView);

            state.m_blending    = GraphicsState.BlendingType.Alpha;
            m_graphicsDevice.SetState(state);

            Vec4 pos = new Vec4(0.0f, m_greenhouseHeight, m_greenhouseDepth);

            // With the default size 0.84 the quad is about 0.756 wide and 0.84 tall, from y -0.23
            // upward at depth 0.30.
            float halfWidth = 0.9f * m_greenhouseSize / 2;
            float height    = m_greenhouseSize;

            // Vertices here run bottom-left, top-left, bottom-right, top-right, so the UVs below
            // are refilled in that order rather than the backdrop's.
            vertices[0] = pos.x - halfWidth;    vertices[1] = pos.y;              vertices[2]  = pos.z;
            vertices[3] = pos.x - halfWidth;    vertices[4] = pos.y + height;     vertices[5]  = pos.z;
            vertices[6] = pos.x + halfWidth;    vertices[7] = pos.y;              vertices[8]  = pos.z;
            vertices[9] = pos.x + halfWidth;    vertices[10] = pos.y + height;    vertices[11] = pos.z;

            uv[0] = 1;   uv[1] = 1;
            uv[2] = 1;   uv[3] = 0;
            uv[4] = 0;   uv[5] = 1;
            uv[6] = 0;   uv[7] = 0;

            LanvaNor.Renderer.Instance.EnableLighting(false);

            PrimitiveDrawUtils.DrawQuad(vertices, uv, resources.m_greenhouseBackground);

            LanvaNor.Renderer.Instance.EnableLighting(false);
        }

        /// <summary>
        /// Draws a flat square of side 0.4 under the pot, shifted from the pot position by (0.10,
        /// 0.01, -0.10).
        /// </summary>
        void RenderPotShadow(Vec4 potPos, Mat4 worldToView, Resources resources)
        {
            uv[0] = 1; uv[1] = 1;
            uv[2] = 0; uv[3] = 1;
            uv[4] = 1; uv[5] = 0;
            uv[6] = 0; uv[7] = 0;

            Vec4 pos = potPos + new Vec4(0.10f, 0.01f, -0.10f);
            // The square spans x from pos.x - 0.4 to pos.x and z from pos.z to pos.z + 0.4, so
            // relative to the pot it covers x -0.3 to 0.1 and z -0.1 to 0.3.
            vertices[0] = pos.x - 0.4f;     vertices[ 1] = pos.y;      vertices[ 2] = pos.z + 0.4f;
            vertices[3] = pos.x;            vertices[ 4] = pos.y;      vertices[ 5] = pos.z + 0.4f;
            vertices[6] = pos.x - 0.4f;     vertices[ 7] = pos.y;      vertices[ 8] = pos.z;
            vertices[9] = pos.x;            vertices[10] = pos.y;      vertices[11] = pos.z;

            GraphicsState state = new GraphicsState(GraphicsState.Type.Default);
            state.m_proj        = m_projectionMatrix;
            state.m_objToView   = worldToView;
            // Modulate blending multiplies the scene by the shadow texture, so it only darkens
            // what is behind it.
            state.m_blending    = GraphicsState.BlendingType.Modulate;
            m_graphicsDevice.SetState(state);

            m_graphicsDevice.SetDepthMask(false);
            PrimitiveDrawUtils.DrawQuad(vertices, uv, resources.m_potShadow);
            m_graphicsDevice.SetDepthMask(true);
        }

        /// <summary>
        /// The shell is drawn before the fertilizer button so the button lies on top of it.
        /// </summary>
        void RenderFertilizer(CountedArray<Button> buttons, Resources resources)
        {
            ButtonUtils.RenderButton(buttons[(int)PlantCareButton.FertilizerShell], m_graphicsDevice, resources);
            ButtonUtils.RenderButton(buttons[(int)PlantCareButton.Fertilizer], m_graphicsDevice, resources);
        }

        void RenderWaterMeter(CountedArray<Button> buttons, PlantGroup group, Resources resources)
        {
            // The whole meter, frame included, is hidden when the shell button is
            // inactive.
            if(buttons[(int)PlantCareButton.WaterMeterShell].m_active == false) return;

            // Layering runs back to front: scale, colored segments, shell, indicator, then the
            // water button.
            ButtonUtils.RenderButton(buttons[(int)PlantCareButton.WaterMeterScale],    m_graphicsDevice, resources);
            RenderWaterMeterScale(group, resources);
            // Alpha testing is on only for the shell quad. Its transparent texels are
            // discarded instead of blended.
            LanvaNor.Renderer.Instance.Device.AlphaTesting = true;
            Button shell = buttons[(int)PlantCareButton.WaterMeterShell];
            CustomRenderQuad(shell.m_pos, shell.m_srcRect, resources.m_guiElements.texture, m_graphicsDevice, shell.m_blending, shell.m_alpha, true);
            LanvaNor.Renderer.Instance.Device.AlphaTesting = false;
            Button indicator = buttons[(int)PlantCareButton.WaterMeterIndicator];
            CustomRenderQuad(indicator.m_pos, indicator.m_srcRect, resources.m_guiElements.texture, m_graphicsDevice, indicator.m_blending, indicator.m_alpha, true);
            ButtonUtils.RenderButton(buttons[(int)PlantCareButton.Water],   m_graphicsDevice, resources);
        }

        /// <summary>
        /// Draws one atlas region at pos scaled by the screen scale, with its own depth-test choice
        /// instead of the button defaults.
        /// </summary>
        void CustomRenderQuad(Vec2 pos, Rect srcRect, Texture texture, GraphicsDevice device, GraphicsState.BlendingType blending,
                              float alpha, bool depthTest)
        {
            float scale = 1.0f / DeviceParams.ScreenScale * DeviceParams.ScreenScaleMin;

            // The Rect is built as the vertical span then the horizontal span; a 40 by 20 source
            // with scale 0.75 covers 30 by 15 on screen.
            Rect destRect = new Rect(pos.y, pos.y + scale * (srcRect.bottom - srcRect.top), pos.x, pos.x + scale * (srcRect.right - srcRect.left));

            GraphicsState state = new GraphicsState(GraphicsState.Type.Default);
            state.m_backFaceCullingOn  = false;
            state.m_depthTestOn        = depthTest;
            state.m_blending           = blending;
            // Alpha goes into all four channels, which keeps the tint in premultiplied form.
            state.m_color              = new Color(alpha, alpha, alpha, alpha);
            
            device.SetState(state);
            
            ScreenSpaceRenderer.RenderQuadNoTexEnv(destRect, srcRect, texture, device);
        }

        /// <summary>
        /// Draws ten colored meter segments left to right: a start piece, eight middle pieces and
        /// an end piece, each tinted by GetSegmentColor.
        /// </summary>
        void RenderWaterMeterScale(PlantGroup group, Resources resources)
        {
            float scale = 1.0f / DeviceParams.ScreenScale * DeviceParams.ScreenScaleMin;
            // This works out to DeviceParams.ScreenScale, since scale is ScreenScaleMin divided by
            // ScreenScale.
            float gap   = 1.0f / scale * DeviceParams.ScreenScaleMin;
            m_graphicsDevice.SetDepthMask(false);

            // The vertical span is set once here and kept for all ten segments; only left and
            // right change.
            Rect pos = new Rect(GuiElementsDest.WaterMeterSegmentsStart.y, 
                                GuiElementsDest.WaterMeterSegmentsStart.y + scale * System.Math.Abs(GuiElementsSrc.WaterMeterSegmentStart.Height),
                                GuiElementsDest.WaterMeterSegmentsStart.x,
                                GuiElementsDest.WaterMeterSegmentsStart.x + scale * GuiElementsSrc.WaterMeterSegmentStart.Width);

            Color color = GetSegmentColor(0, group.m_water);
            ScreenSpaceRenderer.RenderQuad(pos, GuiElementsSrc.WaterMeterSegmentStart, resources.m_guiElements.texture, m_graphicsDevice, GraphicsState.BlendingType.Alpha, color);
            // Steps past the start piece by its on-screen width plus the gap.
            pos.left += pos.Width + gap;

            Rect src = GuiElementsSrc.WaterMeterSegmentMiddle;
            for(int i = 1; i < 9; ++i)
            {
                pos.right = pos.left + scale * GuiElementsSrc.WaterMeterSegmentMiddle.Width;
                color     = GetSegmentColor(i, group.m_water);
                ScreenSpaceRenderer.RenderQuad(pos, src, resources.m_guiElements.texture, m_graphicsDevice, GraphicsState.BlendingType.Alpha, color);
                // The source rectangle also moves by width plus gap each time, so the eight middle
                // pieces are read from successive atlas regions.
                float segmentStep = GuiElementsSrc.WaterMeterSegmentMiddle.Width + gap;
                pos.left += scale * segmentStep;
                src.left += segmentStep;
                src.right += segmentStep;
            }

            pos.right = pos.left + scale * GuiElementsSrc.WaterMeterSegmentEnd.Width;
            // The last segment has index 9, so a level of 10 or more turns every segment dry or
            // normal.
            color     = GetSegmentColor(9, group.m_water);
            ScreenSpaceRenderer.RenderQuad(pos, GuiElementsSrc.WaterMeterSegmentEnd, resources.m_guiElements.texture, m_graphicsDevice, GraphicsState.BlendingType.Alpha, color);
            
            m_graphicsDevice.SetDepthMask(true);
        }


        /// <summary>
        /// Chooses a segment color by its index against the two water levels; with a dry level of 3
        /// and an overwater level of 7, segments 0 to 2 are dry, 3 to 6 normal and 7 to 9
        /// overwatered.
        /// </summary>
        Color GetSegmentColor(int segment, WaterInfo info)
        {
            if(segment < info.m_dryLevel)      return GuiElementsSrc.WaterMeterDry;
            if(segment < info.m_overwaterLevel) return GuiElementsSrc.WaterMeterNormal;
            return GuiElementsSrc.WaterMeterOverwatered;
        }

        void RenderFlower(PlantModel model, PlantSimulationState state, PlantInfo info,
                          Mat4 worldToView, Mat4 potTransform, Texture sphericalMap, LightingInfo lighting)
        {
            Mat4 plantToPot;
            // The result is used here as the plant's transform inside the pot, before the pot
            // transform is applied.
            PlantUtils.GetPlantToWorldTransform(out plantToPot, info);
            Mat4 plantToWorld;
            // The plant is placed first by its own layout in the pot, then by the pot transform.
            Mat4.Mat4Mul(out plantToWorld, plantToPot, potTransform);

            PlantRenderer.Render(m_graphicsDevice, plantToWorld, worldToView, m_projectionMatrix, model, state, info, sphericalMap, lighting, m_plantOptions);
        }
    

        /// <summary>
        /// Draws the water drops in one indexed call, 4 vertices and 2 triangles per drop, and
        /// returns at once when there are none.
        /// </summary>
        void RenderWater(Mat4 worldToView, int count, DropVertex[] vertices, short[] indices, Resources resources)
        {
            if(count == 0) return;

            GraphicsState state = new GraphicsState(GraphicsState.Type.Default);
            state.m_proj        = m_projectionMatrix;
            state.m_objToView   = worldToView;
            state.m_blending    = GraphicsState.BlendingType.Alpha;

            m_graphicsDevice.SetState(state);
            // Depth writes go off so overlapping translucent drops do not hide each other, and are
            // restored after the draw.
            m_graphicsDevice.SetDepthMask(false);
            LanvaNor.Renderer.Instance.Wireframe = false;

            PrimitiveDrawUtils.DrawIndexedVertices<DropVertex>(vertices, count * 4, indices, count * 2, resources.m_dropTexture);

            m_graphicsDevice.SetDepthMask(true);
        }


        /// <summary>
        /// Draws a modulated shadow square under each active plant whose position is at ground
        /// level, skipping raised plants.
        /// </summary>
        void RenderPlantShadows(PlantGroup group, PlantGroupInstance instance, Mat4 worldToView, Resources resources)
        {
            uv[0] = 1; uv[1] = 1;
            uv[2] = 0; uv[3] = 1;
            uv[4] = 1; uv[5] = 0;
            uv[6] = 0; uv[7] = 0;

            GraphicsState state = new GraphicsState(GraphicsState.Type.Default);
            state.m_proj        = m_projectionMatrix;
            state.m_objToView   = worldToView;
            state.m_depthTestOn = false;
            state.m_blending    = GraphicsState.BlendingType.Modulate;

            m_graphicsDevice.SetDepthMask(false);

            for(int i = 0, count = System.Math.Min(group.m_count, m_maxPlantsToRender); i < count; ++i)
            {
                PlantInfo info = group.m_plantInfos[i];
                // Plants with y above 0.0001 are treated as off the ground and get no shadow.
                if(info.m_active == false || info.m_pos.y > 0.0001f) continue;

                // The square's half side is petal length plus arrangement radius: 0.02 and 0.03
                // give a 0.1 square, raised 0.001 above its origin.
                float radius = info.m_petalInfo.m_length + info.m_petalArrangement.m_radius;
                vertices[0] = -radius;  vertices[ 1] = 0.001f;  vertices[ 2] =  radius;
                vertices[3] =  radius;  vertices[ 4] = 0.001f;  vertices[ 5] =  radius;
                vertices[6] = -radius;  vertices[ 7] = 0.001f;  vertices[ 8] = -radius;
                vertices[9] =  radius;  vertices[10] = 0.001f;  vertices[11] = -radius;

                Mat4 transform;
                GetPlantShadowToWorldTransform(out transform, instance.m_transform, instance.m_models[i], info);

                // Each plant gets its own view matrix in the shared state, which is applied again
                // before its draw.
                Mat4.Mat4Mul(out state.m_objToView, transform, worldToView);

                m_graphicsDevice.SetState(state);
                PrimitiveDrawUtils.DrawQuad(vertices, uv, resources.m_plantShadow);
            }

            m_graphicsDevice.SetDepthMask(true);
        }


        /// <summary>
        /// Builds the shadow transform: the flower's position dropped to height 0.01, carried
        /// through the plant layout and pot transform, shifted by a fixed offset and kept within
        /// the pot radius.
        /// </summary>
        void GetPlantShadowToWorldTransform(out Mat4 trans, Mat4 potTransform, PlantModel model, PlantInfo info)
        {
            Vec4 shadowOffset = new Vec4(-0.03f, 0, 0.03f);
            float distance    = Vec4.Length(shadowOffset);
            Vec4 direction    = Vec4.Normalize(shadowOffset);

            Vec4 flowerPos    = model.m_flower.m_transform.v3;
            // Only the flower's x and z are kept, so the shadow lies under the flower head at
            // ground height whatever the stem's height.
            Mat4 groundPos    = new Mat4(new Vec4(flowerPos.x, 0.01f, flowerPos.z, 1));

            Mat4 plantToWorld;
            PlantUtils.GetPlantToWorldTransform(out plantToWorld, info);

            Mat4 plantToPot;
            Mat4.Mat4Mul(out plantToPot, groundPos, plantToWorld);
            
            Mat4 plantToWorldTrans;
            Mat4.Mat4Mul(out plantToWorldTrans, plantToPot, potTransform);

            // find the main shadow pos
            Vec4 potPos       = potTransform.v3;
            // The fixed offset (-0.03, 0, 0.03) is about 0.042 long and is added in world space
            // after the pot transform.
            Vec4 targetPos    = plantToWorldTrans.v3 + shadowOffset;
            Vec4 vecFromPot   = (targetPos - potPos);
            float targetDist  = Vec4.Length(vecFromPot);

            // do not move the shadow out of the pot bounds
            float potRadius     = 0.108f;
            // A target 0.15 from the pot origin is pulled in along the same direction to 0.108;
            // targets within 0.108 stay where they are.
            Vec4 finalShadowPos = (targetDist > potRadius) ? (potPos + Vec4.Normalize(vecFromPot) * potRadius) : targetPos;

            // The rotation and scale of the plant transform are kept; only the translation is
            // replaced by the clamped position.
            trans   = plantToWorldTrans;
            trans.v3 = new Vec4(finalShadowPos, 1);
        }


        /// <summary>
        /// Two quads for the tag card: the second lists the same corners mirrored in x, giving it
        /// the opposite winding so with culling on one face shows from each side and the texture
        /// reads unmirrored from behind.
        /// </summary>
        float[] tagVerts = { -TagHalfWidth,  0.0f,       0.0f,
                              TagHalfWidth,  0.0f,       0.0f,
                             -TagHalfWidth,  TagHeight,  0.0f,
                              TagHalfWidth,  TagHeight,  0.0f,
                              TagHalfWidth,  0.0f,       0.0f,
                             -TagHalfWidth,  0.0f,       0.0f,
                              TagHalfWidth,  TagHeight,  0.0f,
                             -TagHalfWidth,  TagHeight,  0.0f };

        float[] tagUvs   = {  0, 0,
                              1, 0,
                              0, 1,
                              1, 1,
                              0, 0,
                              1, 0,
                              0, 1,
                              1, 1};

        /// <summary>
        /// Six indices per quad, two triangles each, over the eight vertices above.
        /// </summary>
        short[] tagIndices = { 0, 1, 2, 2, 1, 3, 4, 5, 6, 6, 5, 7 };

        /// <summary>
        /// Draws the tag standing in the pot, composing its pot-local transform with the pot and
        /// view transforms, tinted by the ambient light.
        /// </summary>
        void RenderTagInPot(PlantTag tag, Mat4 potToWorld, Mat4 worldToView, LightingInfo lighting, Resources resources)
        {
            Mat4 tagToPot;
            PlantTagUtils.GetTagToPot(out tagToPot, tag);
            Mat4 tagToWorld;

            Mat4.Mat4Mul(out tagToWorld, tagToPot, potToWorld);
            Mat4 finalTrans;
            Mat4.Mat4Mul(out finalTrans, tagToWorld, worldToView);

            // Depth writes are off so the premultiplied translucent card does not block what is
            // drawn after it.
            m_graphicsDevice.SetDepthMask(false);

            GraphicsState state = new GraphicsState(GraphicsState.Type.Default);
            state.m_proj            = m_projectionMatrix;
            state.m_objToView       = finalTrans;
            state.m_blending        = GraphicsState.BlendingType.PreMulAlpha;
            // Culling is on so only the face toward the camera of the two tag quads draws.
            state.m_backFaceCullingOn = true;
            state.m_color           = lighting.m_ambient;
            m_graphicsDevice.SetState(state);

            // The IsTagInfo flag is raised only for this draw and cleared right after, so it does
            // not affect other geometry.
            LanvaNor.Renderer.Instance.Device.IsTagInfo = true;
            PrimitiveDrawUtils.DrawIndexedQuads(tagVerts, tagUvs, tagIndices, resources.m_tagInfoTexture, 2);
            LanvaNor.Renderer.Instance.Device.IsTagInfo = false;

            m_graphicsDevice.SetDepthMask(true);
        }

        /// <summary>
        /// Draws the selected tag as a screen card: a black full-screen dimmer faded by the tag's
        /// background alpha, then the tag texture in a rectangle that either grows from the start
        /// position or flips in place.
        /// </summary>
        void RenderTagSelected(PlantTag tag, Resources resources)
        {
            // render the dimmer
            Rect viewport = m_graphicsDevice.GetViewport();

            GraphicsState state       = new GraphicsState(GraphicsState.Type.Default);
            state.m_depthTestOn       = false;
            state.m_blending          = GraphicsState.BlendingType.Alpha;
            state.m_color             = new Color(0, 0, 0, tag.m_backgroundAlpha.m_current);

            ScreenSpaceRenderer.RenderQuad(viewport, state, m_graphicsDevice);

            // render the card
            float flipValue = (float)System.Math.Abs( System.Math.Cos(tag.m_flip.m_current * 3.141592f));

            Rect tagContent;
            // When the size animation is not active the card sits at its final spot with the flip
            // applied to its width only.
            if(!tag.m_tagSizeT.m_active)
            {
                Rect.RectAtCenter(out tagContent, PlantTagUtils.GetTagFinalDestPos(),
                    flipValue * PlantTagParams.FinalDestWidth * DeviceParams.ScreenScaleMin, PlantTagParams.FinalDestHeight * DeviceParams.ScreenScaleMin);
            }
            else
            {
                // While growing, the card scales from 0.2 to 1 and moves from the tag's start
                // position to the final spot; the flip is not applied here.
                float scale = Lerp.Do(0.2f, 1.0f, tag.m_tagSizeT.m_current);
                Vec2 position = Lerp.Do(tag.m_startPos, PlantTagUtils.GetTagFinalDestPos(), tag.m_tagSizeT.m_current);
                Rect.RectAtCenter(out tagContent, position,
                    scale * PlantTagParams.FinalDestWidth * DeviceParams.ScreenScaleMin, scale * PlantTagParams.FinalDestHeight * DeviceParams.ScreenScaleMin);
            }


            int iw, ih;
            resources.m_tagInfoTexture.GetDimensions(out iw, out ih);

            // The source rectangle covers the whole tag texture in pixels, taken from its reported
            // size.
            Rect tagInfoRect = new Rect(ih, 0, 0, iw);
            LanvaNor.Renderer.Instance.Device.IsTagInfo = true;
            ScreenSpaceRenderer.RenderQuad(tagContent, tagInfoRect, resources.m_tagInfoTexture, m_graphicsDevice, GraphicsState.BlendingType.PreMulAlpha);
            LanvaNor.Renderer.Instance.Device.IsTagInfo = false;
        }
    }
}
