/*
 * A button control that adds a title centered over the base control's drawing, an optional glow
 * image behind it, and press feedback. The touch methods form a press cycle through the shared
 * UIView.touchTarget. A press inside claims the target and shows the down color and glow. Moves
 * toggle that highlight while this button holds the target. Release clears the target and reports
 * whether it ended inside.
 */
using LanvaNor;
using FlowerGarden;
using Microsoft.Xna.Framework.Graphics;

namespace FlowerGarden
{
    public class UIButton : UIControl
    {
        public static readonly Color pressedColor = Color.Black;

        public static readonly Color releasedColor = Color.White;

        public bool multipleTouchEnabled;

        public Color downColor = pressedColor;

        public Color upColor = releasedColor;

        public string title;

        public SpriteFont font;

        public float textScale;

        public bool glow;

        public Texture glowTexture;

        public UIButton(Rect frame, string name) : base(frame,name) {
            font = Renderer.Instance.LoadFont("droid20bold");
            textScale = 0.8f;
        }

        public void SetTitle(string title, UIControlState state)
        {
            this.title = title;
        }

        public override void Draw(GraphicsDevice graphicsDevice, Vec2 offset)
        {
            if (hidden)
            {
                return;
            }

            // The glow is drawn before the base control so it sits behind it, in a rectangle
            // enlarged by Inflate with half the frame's width and height and pivoting on the
            // frame's center.
            if (glow && glowTexture != null)
            {
                Rect uvs = GuiElementsSrc.IconGlow;
                Rect dst = frame + offset;
                Vec2 center = dst.Center();
                dst.Inflate(dst.Width*0.5f, dst.Height*0.5f);
                Color col = Color.White;
                col.a = alpha;

                ScreenSpaceRenderer.RenderUIImageTrf(dst, uvs, glowTexture, graphicsDevice,
                                          GraphicsState.BlendingType.Screen, col, Mat4.Identity, center);

            }

            base.Draw(graphicsDevice, offset);

            if (!string.IsNullOrEmpty(title))
            {				
                var spriteBatch = Renderer.Instance.SharedSpriteBatch();
                // Render states are saved and restored around the sprite batch so the changes it
                // makes do not carry into later screen-space quad drawing.
                Renderer.Instance.SaveRenderStates();
                spriteBatch.Begin();
                var textSize = font.MeasureString(title) * textScale;
                var offs = frame.origin + offset;
                // Centers the title: with a 100 by 40 frame and text measuring 60 by 20 after
                // scaling, the text is offset by (20, 10) from the frame origin.
                offs += (frame.size.ToVec2() - new Vec2(textSize.X, textSize.Y))*0.5f;
                Microsoft.Xna.Framework.Vector2 position = offs.RoundPosition();
                Microsoft.Xna.Framework.Color xnaColor = Microsoft.Xna.Framework.Color.White;
                xnaColor.A = (byte)(alpha * 255.0f);
                spriteBatch.DrawString(font, title, position, xnaColor, 0, Microsoft.Xna.Framework.Vector2.Zero, textScale, SpriteEffects.None, 0);
                spriteBatch.End();
                Renderer.Instance.RestoreRenderStates();
            }
        }

        public void TouchSelect()
        {
            UIView.touchTarget = this;
            imageColor = downColor;
            glow = true;
        }
        
        public bool TouchTargetBegan(Vec2 touchPosition)
        {
            if (HitTest(touchPosition) != null)
            {
                TouchSelect();
                return true;
            }
            else
            {
                return false;
            }
        }
        
        public bool TouchTargetMoved(Vec2 touchPosition)
        {
            var view = HitTest(touchPosition);
            var highlighted = (view != null);
            
            if (UIView.touchTarget == this)
            {
                imageColor = highlighted ? downColor : upColor;
                glow = highlighted;
            }
            
            // Returns whether the touch is over the button even when another control holds the
            // touch target.
            return highlighted;
        }
        
        public bool TouchTargetEnded(Vec2 touchPosition)
        {
            if (UIView.touchTarget == this)
            {
                imageColor = upColor;
                glow = false;
                UIView.touchTarget = null;
                // A press that slides off and is released outside returns false, as does a release
                // on a button that never held the target.
                if (HitTest(touchPosition) != null)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
