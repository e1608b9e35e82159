/*
 * Drives and draws a bouquet view: each frame Update advances the flower action controller, keeps
 * the gift tag on screen, spins and slides the bouquet with decaying momentum, simulates every
 * flower at a fixed 1/60 s step, and rebuilds flower geometry for the current eye position. Render
 * then draws in layers: background, unselected flowers, gift tag, screen buttons, the selected
 * flower over a dim quad, and the controller's own buttons. The bouquet, plant group instance,
 * controller and resources are handed in through the constructor and used directly. Flower i of
 * the bouquet always pairs with state, description and model i of the group instance.
 */
using LanvaNor;

namespace FlowerGarden
{
    public class BouquetScreen
    {
        /// <summary>
        /// Bounds for UpdateTag: the tag position is clamped to [-50, width + 50] and [-30, height
        /// + 30], so it may sit up to 50 or 30 units past the viewport edge.
        /// </summary>
        const float TagBorderX = -50;
        const float TagBorderY = -30;
        /// <summary>
        /// Base of the momentum decay in UpdateBouquet: times 15 it gives a rate of 5 per second
        /// for spin, doubled to 10 for vertical sliding.
        /// </summary>
        const float CameraYRotSpeed = 1F/3F;
        const float BackgroundAnimationDuration = 0.5F;
        /// <summary>
        /// Holds one slot per BouquetButton value, indexed by casting the enum; AddButtons fills
        /// all three used slots.
        /// </summary>
        public CountedArrayStorage<Button> m_buttons = new CountedArrayStorage<Button>((int)BouquetButton.Count);

        Rect TextDestRect = new Rect(98, 10, 18, 218);
        
        // Layout-objects
        Bouquet m_bouquet;
        PlantGroupInstance m_groupInstance;
        FlowerActionController m_flowerActionController;
        GraphicsDevice m_graphicsDevice;
		Resources m_resources;
        
		// Misc
        Random m_random = new Random();
        Wind m_wind = new Wind(0);
        /// <summary>
        /// Time carried between frames by SimulateAtFixedTimestep that was too short for a full
        /// 1/60 s step.
        /// </summary>
        float m_remainingDt;
        
        float m_backgroundPos;
        CubicInterpolator m_backgroundPosInterp;
        
        UITextField m_tagTextView = new UITextField("tagText");
        string m_lastRenderedTagText;

        public BouquetScreen(
		    Bouquet bouquet,
		    PlantGroupInstance groupInstance,
		    FlowerActionController flowerActionController,
            GraphicsDevice graphicsDevice,
            Resources resources)
        {
            m_bouquet = bouquet;
            m_groupInstance = groupInstance;
            m_flowerActionController = flowerActionController;
			m_graphicsDevice = graphicsDevice;
			m_resources = resources;
			
            m_remainingDt = 0;
            m_backgroundPos = 0;

            m_lastRenderedTagText = "";

            // Small amplitudes at start; SimulatePlant only passes wind to petals and leaves once
            // amplitude 1 exceeds 0.5.
            m_wind.m_amplitudes[0] = 0.01F;
            m_wind.m_amplitudes[1] = 0.01F;
            
            // The tag text view must be set up before the first Render draws it.
            UpdateTagText();
            AddButtons();
        }

        ~BouquetScreen()
        {
        }
        
        /// <summary>
        /// Rebuilds the tag text view from the bouquet's current text, so it can be called again
        /// after that text changes. Font scale: ScreenScaleMin / 1.5 is clamped to [1, 2] and
        /// multiplied by 0.7, so ScreenScaleMin 1 gives 0.7 and ScreenScaleMin 3 gives 1.4.
        /// </summary>
        public void UpdateTagText()
        {
            string tagText = m_bouquet.m_tagText;

            float ScaledTagWidth = BouquetParams.TagWidth;
            float ScaledTagHeight = BouquetParams.TagHeight;
            float fontScale = Clamp.Do(1, 2, DeviceParams.ScreenScaleMin / 1.5F) * 0.7F;
            
            m_tagTextView.font = LanvaNor.Renderer.Instance.LoadFont("droid14");
            m_tagTextView.scale = 0.9230769F * fontScale;
            m_tagTextView.drawShadow = false;
            m_tagTextView.multiLine = true;
            m_tagTextView.centerVertical = false;
            // The text box is inset 7.5% from the tag's left and 8% from its top, and covers 80%
            // of the tag's width and height.
            m_tagTextView.frame = Rect.CGRectMake(ScaledTagWidth * 0.075F, ScaledTagHeight * 0.08F, ScaledTagWidth * 0.80F, ScaledTagHeight * 0.80F);
            m_tagTextView.maxLines = 4;
            m_tagTextView.text = tagText;
        }
        
        void AddButtons() {

            // Ratio ScreenScaleMin / ScreenScale that turns source pixel sizes into on-screen
            // sizes; the same ratio is used again in RenderBackgroundGlow.
            float scale = 1 / DeviceParams.ScreenScale * DeviceParams.ScreenScaleMin;
            m_buttons.Resize((int)BouquetButton.Count);
            
            // Sketch
            {
                Rect srcRect = m_resources.m_guiElements.frames[9].region;
                // Bottom-left corner with a 5 unit margin; the magnitude of the region height is
                // used, so the position holds whatever the sign of the stored height.
                Vec2 pos = new Vec2(5, DeviceParams.ScreenHeight - scale * System.Math.Abs(srcRect.Height) - 5);
                Button button = new Button(true, (int)BouquetButton.BackgroundButton, pos, srcRect);
                button.m_blending = GraphicsState.BlendingType.PreMulAlpha;
                m_buttons[(int)BouquetButton.BackgroundButton] = button;
            }
            
            // Send
            {
                Rect srcRect = m_resources.m_guiElements.frames[7].region;
                // Bottom-right corner with a 5 unit margin on both sides; this button goes into
                // the Help slot, which Render draws next to the background button.
                Vec2 pos = new Vec2(DeviceParams.ScreenWidth - 5 - scale * srcRect.Width, DeviceParams.ScreenHeight - scale * System.Math.Abs(srcRect.Height) - 5);
                Button button = new Button(true, (int)BouquetButton.Help, pos, srcRect);
                button.m_blending = GraphicsState.BlendingType.PreMulAlpha;
                m_buttons[(int)BouquetButton.Help] = button;
            }

            // Green thumb
            {
                // Placed at the fixed green thumb position, moved down by the UI tab height.
                Button button = new Button(
                    true,
                    (int)BouquetButton.GreenThumb,
                    (GuiElementsDest.GreenThumbPos + new Vec2(0, DeviceParams.UITabHeight)),
                    GuiElementsSrc.GreenThumb);
                button.m_blending = GraphicsState.BlendingType.PreMulAlpha;
                m_buttons[(int)BouquetButton.GreenThumb] = button;
            }
        }
        
        public void Update(float dt)
        {
            // The controller runs first, so a selection it has just ended is cleared before
            // anything is simulated or drawn this frame.
            UpdateFlowerActionController(dt);
            UpdateTag();
            
            // The camera orbits a point at the bouquet's height, at its distance and x rotation;
            // the bouquet's own y rotation is applied later, when the eye is moved into bouquet
            // space.
            Vec4 cameraPosWS = CameraUtils.GetCameraPosWS(new Vec4(0, m_bouquet.m_yPos, 0), m_bouquet.m_dist, 0, m_bouquet.m_xRot);
            UpdateBouquet(dt, cameraPosWS);

            for (int i = 0; i < m_buttons.GetCount(); ++i) {
                // Each button is copied out, updated by ref and written back, so the change
                // reaches the stored element even if Button is a value type.
                Button button = m_buttons[i];
                ButtonUtils.Update(dt, ref button);
                m_buttons[i] = button;
            }
        }

        void UpdateTag()
        {
            Rect vp = m_graphicsDevice.GetViewport();
            float viewportWidth = vp.Width;
            float viewportHeight = System.Math.Abs(vp.Height);
            
            // Only the stored position is limited here; GetTagTopLeftCorner applies a stricter
            // clamp when the tag is drawn.
            m_bouquet.m_tagPos.x = Clamp.Do(TagBorderX, viewportWidth - TagBorderX, m_bouquet.m_tagPos.x);
            m_bouquet.m_tagPos.y = Clamp.Do(TagBorderY, viewportHeight - TagBorderY, m_bouquet.m_tagPos.y);
        }

        void UpdateFlowerActionController(float dt)
        {
            m_flowerActionController.Update(dt);
            // The selection is dropped once the controller has returned to Inactive.
            if (m_bouquet.m_selectedFlower != -1 && m_flowerActionController.GetState() == FlowerActionControllerState.Inactive) {
                m_bouquet.m_selectedFlower = -1;
            }
        }

        void UpdateBouquet(float dt, Vec4 eyeWS)
        {
            // Both speed magnitudes are read before decay, and these older values decide
            // m_movingWithMomentum and the rotation force below.
            float yRotSpeedAbs = System.Math.Abs(m_bouquet.m_yRotSpeed);
            if (m_bouquet.m_movingWithMomentum) {
                if (yRotSpeedAbs > 0.0001F) {
                    // Exponential-style decay: at dt = 1/60 a speed of 1.2 becomes 1.2 - 1.2 * 5 /
                    // 60 = 1.1. A dt above 0.2 s would give a negative value, which Max turns into
                    // 0.
                    float yRotSpeedAbsNew = yRotSpeedAbs - yRotSpeedAbs * (CameraYRotSpeed * 15) * dt;
                    float yRotSpeedAbsClamped = System.Math.Max(yRotSpeedAbsNew, 0);
                    float sign = Sign.Do(m_bouquet.m_yRotSpeed);
                    m_bouquet.m_yRotSpeed = sign * yRotSpeedAbsClamped;
                    
                    m_bouquet.m_yRot += m_bouquet.m_yRotSpeed * dt;
                }
                
                float yPosSpeedAbs = System.Math.Abs(m_bouquet.m_yPosSpeed);
                if (yPosSpeedAbs > 0.0001F) {
                    // Vertical speed fades twice as fast: at dt = 1/60 it keeps 1 - 10/60, about
                    // 83%, per frame.
                    float yPosSpeedAbsNew = yPosSpeedAbs - yPosSpeedAbs * (CameraYRotSpeed * 15 * 2) * dt;
                    float yPosSpeedAbsClamped = System.Math.Max(yPosSpeedAbsNew, 0);
                    float sign = Sign.Do(m_bouquet.m_yPosSpeed);
                    m_bouquet.m_yPosSpeed = sign * yPosSpeedAbsClamped;
                    
                    m_bouquet.m_yPos += m_bouquet.m_yPosSpeed * dt;
                }
                
                // Uses the pre-decay magnitudes, so the flag stays set for one more frame after
                // the speeds drop below the threshold.
                m_bouquet.m_movingWithMomentum = yRotSpeedAbs > 0.0001F || yPosSpeedAbs > 0.0001F;
            }
            
            // Applied every frame, with or without momentum, so the vertical position always stays
            // within [-0.16, 0.25].
            m_bouquet.m_yPos = Clamp.Do(-0.16F, 0.25F, m_bouquet.m_yPos);

            for (int i = 0; i < m_bouquet.m_flowerCount; ++i) {
                // Descriptions are regenerated from each flower's info and state on every frame,
                // before sizes and simulation use them.
                PlantDescriptionGenerator.GeneratePlant(
                    ref m_groupInstance.m_descriptions[i],
                    m_bouquet.m_flowers[i].m_info,
                    m_groupInstance.m_states[i]);
            }

            // Update stem sizes according to what time of the year it is
            for (int i = 0; i < m_bouquet.m_flowerCount; ++i) {
                PlantSimulationStateUtils.UpdateStateSizes(
                    ref m_groupInstance.m_states[i],
                    m_bouquet.m_flowers[i].m_info);
            }

            // Do the simulation
            Vec2 gravForce = new Vec2(0, yRotSpeedAbs * (CameraYRotSpeed * 15) * dt);
            SimulateAtFixedTimestep(dt, gravForce);

            // When simulation is done, update the transforms
            for (int i = 0; i < m_bouquet.m_flowerCount; ++i) {
                // Transforms follow the simulation, so geometry below uses this frame's simulated
                // shape.
                PlantSimulationStateUtils.UpdateTransforms(
                    ref m_groupInstance.m_states[i],
                    m_groupInstance.m_descriptions[i]);
            }

            // Compute eye vector in bouquet space
            Vec4 eye = Mat4.Transform(eyeWS, new Mat4(Mat4.Axis.YAxis, -m_bouquet.m_yRot));
            
            // Update flowers geometry
            for (int i = 0; i < m_bouquet.m_flowerCount; ++i) {
                BouquetFlower flower = m_bouquet.m_flowers[i];
                // Flower is copied, its flower-to-bouquet transform computed on the copy, and the
                // copy written back at the end of the loop.
                BouquetUtils.ComputeFlowerToBouquet(ref flower);

                // The transpose undoes the rotation in the transform, so rotating the eye by it
                // gives the eye direction in the flower's own space for geometry creation.
                Mat4 flowerToBouquetTranspose = Mat4.Transpose(flower.m_transform);
                Vec4 eyeOS = Mat4.Rotate(eye, flowerToBouquetTranspose);
                PlantGeometryCreator.CreateAndFixup(
                    ref m_groupInstance.m_models[i],
                    m_groupInstance.m_states[i],
                    m_groupInstance.m_descriptions[i],
                    flower.m_info,
                    m_resources,
                    eyeOS);

                m_bouquet.m_flowers[i] = flower;
            }
        }

        void SimulateAtFixedTimestep(float dt, Vec2 rotationForce)
        {
            m_remainingDt += dt;

            // Fixed-step loop: with dt = 0.025 the first frame runs one step and carries 0.00833
            // s; the next frame has 0.0333 s and runs two steps. A dt below 1/60 may run no step
            // at all.
            while (m_remainingDt >= 1F / 60F) {
                // Update wind
                WindUtils.Update(1F / 60F, ref m_wind, m_random);

                // Calculate total force
                Vec2 windForce = m_wind.m_dir * m_wind.m_intensity;
                // The same rotation force is used in every step of one frame, while the wind
                // changes from step to step.
                Vec2 totalForce = windForce + rotationForce;

                // Simulate plants
                for (int i = 0; i < m_bouquet.m_flowerCount; ++i) {
                    SimulatePlant(
                        1F / 60F,
                        ref m_groupInstance.m_states[i],
                        m_groupInstance.m_descriptions[i],
                        m_bouquet.m_flowers[i].m_info,
                        totalForce);
                }

                m_remainingDt -= 1F / 60F;
            }
        }

        void SimulatePlant(float dt, ref PlantSimulationState state, PlantDescription desc, PlantInfo info, Vec2 totalForce)
        {
            // No wind if it isn't strong enough
            float windStrength = 0;
            // Petals and leaves get a tenth of amplitude 1 as wind strength, only while the wind
            // is active and that amplitude is above 0.5; otherwise they get 0.
            if (m_wind.m_active && m_wind.m_amplitudes[1] > 0.5F) {
                windStrength = m_wind.m_amplitudes[1] / 10;
            }

            // One fixed finger position, shared by all three petal calls below.
            Vec2 noFingerPos = new Vec2(1000F, 0);

            // The stem goes first because each petal call below takes the updated stem state.
            PlantSimulation.SimulateStem(
                dt, ref state.m_stem, info.m_stemInfo, totalForce);

            PlantSimulation.SimulatePetals(
                dt, ref state.m_petals, state.m_stem, info.m_petalInfo,
                desc.m_petals, 50, windStrength, noFingerPos, 0);
           
            // Sepals get 0 for both the value passed as 50 to petals and leaves and the wind
            // strength.
            PlantSimulation.SimulatePetals(
                dt, ref state.m_sepals, state.m_stem, info.m_sepalInfo,
                desc.m_sepals, 0, 0, noFingerPos, 0);

            PlantSimulation.SimulatePetals(
                dt, ref state.m_leaves, state.m_stem, info.m_foliageInfo.m_leafInfo,
                desc.m_leaves, 50, windStrength, noFingerPos, 0);
        }

        public void Render(bool drawButtons, bool drawTag, float greenThumbPercentage, float greenThumbGlow, float backgroundGlow)
        {
			// The clear colour shows anywhere the background quad does not cover, such as the
			// strip above it.
			m_graphicsDevice.Clear(new Microsoft.Xna.Framework.Color(0.3F, 0.3F, 0.4F));

            LightingInfo lightingInfo = new LightingInfo(0);
            PlantRenderer.SetUpLighting(lightingInfo);
            
            Rect vp = m_graphicsDevice.GetViewport();
            
            Mat4 projection;
            BouquetUtils.ComputeProjection(out projection, vp, BouquetParams.FovY);

            Mat4 worldToView;
            BouquetUtils.ComputeWorldToView(out worldToView, m_bouquet);

            Mat4 bouquetToWorld;
            BouquetUtils.ComputeBouquetToWorld(out bouquetToWorld, m_bouquet);

            Renderer.Instance.EnableLighting(false);
            
            // Background
            m_graphicsDevice.SetDepthMask(false);
            RenderBackground();
            m_graphicsDevice.SetDepthMask(true);
            
            // Bouquet
            RenderBouquet(bouquetToWorld, worldToView, projection);
            
            // Tag
            if (drawTag) {
                // The tag is drawn in its selected state, with dimming and the transition
                // position, only when buttons are shown and the tag is selected.
                RenderGiftTag(drawButtons && m_bouquet.m_tagSelected);
            }
            // Screen buttons are hidden while the tag is selected; the glow is skipped when it is
            // close to zero.
            if (drawButtons && !m_bouquet.m_tagSelected) {
                if (backgroundGlow > 0.0001F) {
                    RenderBackgroundGlow(m_buttons[(int)BouquetButton.BackgroundButton], backgroundGlow, m_graphicsDevice, m_resources);    
                }
                ButtonUtils.RenderButton(m_buttons[(int)BouquetButton.BackgroundButton], m_graphicsDevice, m_resources);
                ButtonUtils.RenderButton(m_buttons[(int)BouquetButton.Help], m_graphicsDevice, m_resources);

				PlantRenderer.RenderGreenThumb(
				    m_buttons[(int)BouquetButton.GreenThumb],
				    greenThumbPercentage, greenThumbGlow,
					m_graphicsDevice, m_resources);
            }

            // Selected flower
            RenderSelectedFlower(bouquetToWorld, worldToView, projection, m_resources.m_sphericalMap, m_flowerActionController.m_backgroundAlpha);

            // Flower buttons
            ButtonUtils.RenderButtons(m_flowerActionController.m_buttons, m_graphicsDevice, m_resources);
        }

		void RenderBackground()
		{
            int vpWidth = (int) (m_graphicsDevice.GetViewport().Width / m_graphicsDevice.GetScale());
            int vpHeight = (int) (System.Math.Abs(m_graphicsDevice.GetViewport().Height) / m_graphicsDevice.GetScale());
			Rect texRect = GetBackgroundSourceRect();
			Rect rect = new Rect(
			    vpHeight, 0,
			    m_backgroundPos, m_backgroundPos + vpWidth);

            Texture background = m_bouquet.m_background;
            
            // The Rect arguments here are top, bottom, left and right, as elsewhere in this code:
            // the texture rect covers the whole background with top at its height and bottom at 0,
            // and the screen rect fills the width from 0.8 of the UI tab height up to the screen
            // height.
            texRect = new Rect(background.Height, 0, 0, background.Width);
            rect = new Rect( 
                DeviceParams.ScreenHeight, DeviceParams.UITabHeight * 0.8F,
                0, DeviceParams.ScreenWidth);
			ScreenSpaceRenderer.RenderQuad(rect, texRect, m_bouquet.m_background, m_graphicsDevice, GraphicsState.BlendingType.None);
		}
		
		Rect GetBackgroundSourceRect()
		{
		    // One of three fixed source rectangles: one for iPad, one for screens with a scale
		    // above 1, and one for the rest.
		    if (DeviceParams.IsiPad) {
		        return new Rect(985, 10, 0, 768);
		    } else if (DeviceParams.ScreenScale > 1) {
		        return new Rect(995, 0, 10, 758);
		    } else {
				return new Rect(431, 0, 0, 320);
		    }
		}

        void RenderBouquet(Mat4 bouquetToWorld, Mat4 worldToView, Mat4 projection)
        {
            LightingInfo lightingInfo = new LightingInfo(0);
            PlantRenderer.Options options = new PlantRenderer.Options(0);

            for (int i = 0; i < m_bouquet.m_flowerCount; ++i) {
                // The selected flower is skipped here and drawn later by RenderSelectedFlower,
                // above the dim quad.
                if (m_bouquet.m_selectedFlower == i) {
                    continue;
                }

                BouquetFlower flower = m_bouquet.m_flowers[i];

                Mat4 worldFlower;
                // Flower-to-bouquet then bouquet-to-world, giving the flower's world transform.
                Mat4.Mat4Mul(out worldFlower, flower.m_transform, bouquetToWorld);

                PlantRenderer.Render(
                    m_graphicsDevice,
                    worldFlower,
                    worldToView,
                    projection,
                    m_groupInstance.m_models[i],
                    m_groupInstance.m_states[i],
                    flower.m_info,
                    m_resources.m_sphericalMap,
                    lightingInfo,
                    options);
            }
        }

        void RenderGiftTag(bool drawSelectedState)
        {
            if (drawSelectedState) {
                // Dims the scene under the tag while the tag is selected.
                RenderDimQuad(m_bouquet.m_dimValue);
            }

            float windowWidth = m_graphicsDevice.GetViewport().Width / m_graphicsDevice.GetScale();
            float windowHeight = m_graphicsDevice.GetViewport().Height / m_graphicsDevice.GetScale();
            // A selected tag is drawn at its transition position; otherwise at its stored
            // position.
            Vec2 tagPosInterp = drawSelectedState ? m_bouquet.m_tagTransitionPos : m_bouquet.m_tagPos;

            // Compute texture rect
            int texWidth, texHeight;
            m_resources.m_giftTag.GetDimensions(out texWidth, out texHeight);

            // Whole tag texture, with rows running from its height down to 0.
            Rect texRect = new Rect(texHeight, 0, 0, texWidth);

            // Compute tag rect
            Vec2 topLeft = GetTagTopLeftCorner(tagPosInterp, windowWidth, windowHeight);

            float tagRelWidth = BouquetParams.TagWidth;
            float tagRelHeight = BouquetParams.TagHeight;

            // Top at the corner's y, bottom one tag height lower, so y grows upward here.
            Rect tagRect = new Rect(
                topLeft.y, topLeft.y - tagRelHeight,
                topLeft.x, topLeft.x + tagRelWidth);

            // Render tag border texture
            ScreenSpaceRenderer.RenderQuad(tagRect, texRect, m_resources.m_giftTag, m_graphicsDevice, GraphicsState.BlendingType.PreMulAlpha);

            // The text view is placed with y measured down from the top of the screen, hence
            // ScreenHeight minus the tag's top.
            m_tagTextView.Draw(m_graphicsDevice, new Vec2(
                topLeft.x,
                DeviceParams.ScreenHeight - topLeft.y));
        }

        /// <summary>
        /// Full-viewport black quad with alpha dimValue; depth test and depth writes are off so it
        /// covers the scene without blocking what is drawn after it.
        /// </summary>
        void RenderDimQuad(float dimValue)
        {
            // Render quad that increasingly dims the screen
            Rect vp = m_graphicsDevice.GetViewport();

            GraphicsState state = new GraphicsState(0);
            state.m_depthTestOn = false;
            state.m_blending = GraphicsState.BlendingType.Alpha;
            state.m_color = new Color(0, 0, 0, dimValue);
            
            m_graphicsDevice.SetDepthMask(false);
            ScreenSpaceRenderer.RenderQuad(vp, state, m_graphicsDevice);
            m_graphicsDevice.SetDepthMask(true);
        }

        /// <summary>
        /// Scales the stored centre by viewport width over screen width, then clamps it so the tag
        /// stays inside the viewport, with 18 units of slack to the right and at the bottom. With a
        /// viewport and screen 320 wide, a tag 120 wide and a centre x of 400, the centre clamps to
        /// 320 - 60 + 18 = 278 and the top-left x becomes 218.
        /// </summary>
        Vec2 GetTagTopLeftCorner(Vec2 center, float viewportWidth, float viewportHeight)
        {
            float viewportScale = viewportWidth / DeviceParams.ScreenWidth;
            
            // Take the tag border texture size into account
            float relTagWidth = BouquetParams.TagWidth / 2;
            float relTagHeight = BouquetParams.TagHeight / 2;

            Vec2 relCenter = center * viewportScale;
            relCenter.x = Clamp.Do(relTagWidth, viewportWidth - relTagWidth + 18, relCenter.x);
            relCenter.y = Clamp.Do(relTagHeight - 18, viewportHeight - relTagHeight, relCenter.y);

            // Half a width to the left and half a height up gives the top-left corner, since y
            // grows upward.
            Vec2 relTopLeftCorner = relCenter + new Vec2(-relTagWidth, relTagHeight);

            return relTopLeftCorner;
        }

        void RenderBackgroundGlow(Button button, float glow, GraphicsDevice graphicsDevice, Resources resources)
        {
            float scale = 1 / DeviceParams.ScreenScale * DeviceParams.ScreenScaleMin;
            
            // Compute screen-space transform
            Rect glowSrcRect = GuiElementsSrc.IconGlow;

            // Half the size difference between button and glow, scaled to the screen, centres the
            // glow on the button; the extra -4 moves it 2 source units further left.
            Vec2 offset = 0.5F * scale * new Vec2(button.m_srcRect.Width - glowSrcRect.Width - 4, button.m_srcRect.Height - glowSrcRect.Height);

            Vec2 pos = button.m_pos + offset;
            // The glow covers its own source size scaled to the screen, starting at the offset
            // position.
            Rect glowRect = new Rect(pos.y, pos.y + scale * (glowSrcRect.bottom - glowSrcRect.top), pos.x,pos.x + scale * (glowSrcRect.right - glowSrcRect.left));

            Color glowColor = ColorUtils.PackedToColor(0xFF3AD03Du);
            // The colour's alpha follows the glow amount passed in, so the glow fades in and out
            // with it.
            glowColor.a = glow;
            ScreenSpaceRenderer.RenderQuad(glowRect, glowSrcRect, resources.m_guiElements.texture, graphicsDevice, GraphicsState.BlendingType.PreMulAlpha, glowColor);
        }

        void RenderSelectedFlower(Mat4 bouquetToWorld, Mat4 worldToView, Mat4 projection, Texture sphericalMap, float dimValue)
        {
            if (m_bouquet.m_selectedFlower < 0) {
                return;
            }

            // Dims with the controller's background alpha, then draws only the selected flower
            // over the dimmed scene.
            RenderDimQuad(dimValue);

            LightingInfo lightingInfo = new LightingInfo(0);
            PlantRenderer.Options options = new PlantRenderer.Options(0);

            int i = m_bouquet.m_selectedFlower;
                
            BouquetFlower flower = m_bouquet.m_flowers[i];

            Mat4 worldFlower;
            Mat4.Mat4Mul(out worldFlower, flower.m_transform, bouquetToWorld);

            PlantRenderer.Render(m_graphicsDevice,
                                 worldFlower,
                                 worldToView,
                                 projection,
                                 m_groupInstance.m_models[i],
                                 m_groupInstance.m_states[i],
                                 flower.m_info,
                                 m_resources.m_sphericalMap,
                                 lightingInfo,
                                 options);
        }
    }
}
