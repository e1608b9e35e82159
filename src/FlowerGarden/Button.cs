/*
 * Models a screen-space icon button as a plain value struct and gives it drawing, hit testing and
 * a press glow. ButtonUtils methods that change a button take it by ref, while rendering and hit
 * tests take a copy. A touch counts as a click only if it both starts and ends inside the button.
 * HandleTouchBegan and HandleTouchMoved keep m_pushed true while that holds, HandleTouchEnded
 * clears it and reports the click, and Update fades the glow toward m_pushed.
 */
using IntPtr = System.IntPtr;

namespace FlowerGarden {
    public struct Button : IInitStruct {
        public bool m_active;
        public bool m_userInteractionEnabled;
        public bool m_pushed;
        public bool m_eventEdge;
        public bool m_glowing;
        public int m_id;
        public Vec2 m_pos;
        public Vec2 m_offset;
        public int m_width;
        public int m_height;
        public Rect m_srcRect;
        public GraphicsState.BlendingType m_blending;
        public float m_alpha;
        public float m_glowAlpha;

        public const float FadeInAlphaSpeed = 20;
        public const float FadeOutAlphaSpeed = 5f;

        /// <summary>
        /// The int argument exists only to give the struct a constructor that sets defaults, since
        /// older C# rules forbid an explicit parameterless struct constructor. Init resets a button
        /// in place through it.
        /// </summary>
        public Button(int parameterless) {
            m_active = false;
            m_userInteractionEnabled = true;
            m_pushed = false;
            m_eventEdge = false;
            m_glowing = false;
            m_id = -1;
            m_pos = new Vec2(0, 0);
            m_srcRect = new Rect(0, 0, 0, 0);
            m_alpha = 0;
            m_glowAlpha = 0;
            m_offset = new Vec2();
            m_blending = GraphicsState.BlendingType.None;
            m_width = 0;
            m_height = 0;
        }

        public void Init() {
            this = new Button(0);
        }

        public Button(bool active, int id, Vec2 pos, Rect src, float alpha) {
            m_active = active;
            m_userInteractionEnabled = true;
            m_pushed = false;
            m_glowing = false;
            m_eventEdge = false;
            m_id = id;
            m_pos = pos;
            m_offset = new Vec2(0, 0);
            m_srcRect = src;
            m_blending = GraphicsState.BlendingType.Alpha;
            m_alpha = alpha;
            m_glowAlpha = 0;
            // Touch size is the source size converted by screen scale. With ScreenScale 2 and
            // ScreenScaleMin 1, a 100-pixel-wide source gives m_width 50.
            float scale = 1f / DeviceParams.ScreenScale * DeviceParams.ScreenScaleMin;
            m_width = (int)(scale * src.Width);
            m_height = (int)(scale * src.Height);
        }

        public Button(bool active, int id, Vec2 pos, Rect src)
        : this(active, id, pos, src, 1)
        {
        }

        public void SetActive(bool active) {
            m_active = active;
        }
    }

    public class ButtonUtils
    {
        public static void RenderButton(Button button, GraphicsDevice graphicsDevice, Resources resources)
        {
            if (!button.m_active) {
                return;
            }

            float scale = 1f / DeviceParams.ScreenScale * DeviceParams.ScreenScaleMin;
            if (button.m_glowing) {
                Rect glowSrc = GuiElementsSrc.IconGlow;
                // Centers the glow quad on the button by offsetting half the size difference,
                // scaled the same way as the button.
                Vec2 glowOffset = scale * 0.5f * new Vec2(button.m_srcRect.Width - glowSrc.Width, button.m_srcRect.Height - glowSrc.Height);
                ScreenSpaceRenderer.RenderQuad(button.m_pos + glowOffset, glowSrc,
                                resources.m_guiElements.texture, graphicsDevice,
                                GraphicsState.BlendingType.Screen, button.m_glowAlpha, scale);
            }
            // Rects are top, bottom, left, right; the drawn quad includes m_offset and the scaled
            // source size.
            Rect dest = new Rect(button.m_pos.y + button.m_offset.y,
                                 button.m_pos.y + scale * button.m_srcRect.Height + button.m_offset.y,
                                 button.m_pos.x + button.m_offset.x,
                                 button.m_pos.x + scale * button.m_srcRect.Width + button.m_offset.x);
            ScreenSpaceRenderer.RenderQuad(dest, button.m_srcRect, resources.m_guiElements.texture, graphicsDevice,
                            button.m_blending, new Color(button.m_alpha, button.m_alpha, button.m_alpha, button.m_alpha));
        }

        public static void RenderButtons(CountedArray<Button> buttons, GraphicsDevice graphicsDevice, Resources resources)
        {
            for (int ii = 0; ii < buttons.GetCount(); ii++) {
                RenderButton(buttons[ii], graphicsDevice, resources);
            }
        }

        public static bool HandleTouchBegan(ref Button button, Vec2 touchPos)
        {
            // An inactive or non-interactive button never becomes pushed.
            button.m_pushed = button.m_active && button.m_userInteractionEnabled && IsTouching(button, touchPos);
            return button.m_pushed;
        }

        public static void HandleTouchMoved(ref Button button, Vec2 touchPos, Vec2 touchStart)
        {
            // Pushed stays true only while both the current and starting touches are inside, so
            // sliding off drops the highlight and sliding back restores it.
            button.m_pushed = button.m_active && button.m_userInteractionEnabled && IsTouching(button, touchPos) 
                              && IsTouching(button, touchStart);
        }

        public static bool HandleTouchEnded(ref Button button, Vec2 touchPos, Vec2 touchStart)
        {
            button.m_pushed = false;
            // A click requires the touch to start inside; pushed is cleared first, whatever the
            // outcome.
            if (!button.m_active || !button.m_userInteractionEnabled || !IsTouching(button, touchStart)) {
                return false;
            }

            return IsTouching(button, touchPos);
        }

        public static void Update(float dt, ref Button button)
        {
            if (button.m_pushed) {
                button.m_glowing = true;
                // The glow rises at 20 per second and falls at 5. At a dt of 0.016 it reaches 1 in
                // 4 frames and fades over about 13, and m_glowing turns off only when it hits 0.
                button.m_glowAlpha = System.Math.Min(button.m_glowAlpha + dt * Button.FadeInAlphaSpeed, 1f);
            } else {
                button.m_glowAlpha -= dt * Button.FadeOutAlphaSpeed;
                if (button.m_glowAlpha <= 0) {
                    button.m_glowAlpha = 0f;
                    button.m_glowing = false;
                }
            }
        }

        public static bool IsTouching(Button button, Vec2 pos)
        {
            // The hit area uses the scaled m_width and m_height from m_pos and ignores m_offset;
            // it is then scaled by 1.5 through Rect.Scale before the test.
            Rect posRect = new Rect(button.m_pos.y + button.m_height, button.m_pos.y,
                                    button.m_pos.x, button.m_pos.x + button.m_width);
            posRect = posRect.Scale(posRect, 1.5f);
            return Rect.Contains(posRect, pos);
        }

        public static float Height(Button button)
        {
            // Returns the absolute value, so a source rect with negative height still yields a
            // positive size.
            return System.Math.Abs(button.m_srcRect.Height);
        }

        public static void GetDestRect(ref Rect rect, Button button)
        {
            // Uses the unscaled source size, unlike RenderButton, which scales it.
            rect = new Rect(button.m_pos.y + button.m_offset.y + button.m_srcRect.Height,
                            button.m_pos.y + button.m_offset.y,
                            button.m_pos.x + button.m_offset.x,
                            button.m_pos.x + button.m_srcRect.Width + button.m_offset.x);
        }

        public static void SetCenterAt(ref Button button, Vec2 pos, float pixelScale)
        {
            // Centers the scaled absolute source size on pos. For example, a 64-wide source at
            // pixelScale 0.5 centered at x 100 gets an m_pos.x of 84.
            button.m_pos = new Vec2(pos.x - pixelScale*System.Math.Abs(button.m_srcRect.Width)/2, pos.y - pixelScale*System.Math.Abs(button.m_srcRect.Height)/2);
        }
    }
}
