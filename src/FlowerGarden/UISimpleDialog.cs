/*
 * A centered message box: a semi-transparent background image with a one-pixel white outline and
 * wrapped, centered text. SetMessage wraps the message and sizes the box. Draw then renders it at
 * fixed screen positions, using the parent view's alpha for every element, so the dialog needs a
 * superview when drawn.
 */
using System.Collections.Generic;
using LanvaNor;
using Microsoft.Xna.Framework.Graphics;

namespace FlowerGarden
{
    public class UISimpleDialog : UIView
    {
        private const float margin = 16.0f;
        
        private const float messageScale = 1.0f;

        /// <summary>
        /// Drawn directly by this dialog rather than as a subview; its frame is the box set by
        /// SetMessage.
        /// </summary>
        private UIImageView backgroundView;

        private Texture whiteTex;
        
        private List<string> messageLines;
        
        private SpriteFont messageFont;
        
        public UISimpleDialog(Rect frame, string name) : base(frame, name)
        {
            backgroundView = new UIImageView(Rect.Zero, "background");
            backgroundView.background = UIImageUtils.CreateUIImageFromFile("AlertView");
            backgroundView.alpha = 0.8f;
            whiteTex = TextureUtils.LoadCompressedTexture("white");
            messageFont = Renderer.Instance.LoadFont("droid20");
        }

        public void SetMessage(string message)
        {
            float w = DeviceParams.ScreenWidth;
            float h = DeviceParams.ScreenHeight;
            // The box spans the middle half of the screen width; the vertical values here are
            // replaced below once the text height is known.
            Rect backgroundFrame = new Rect(h * 0.75f,
                                                             h * 0.25f,
                                                             w * 0.25f,
                                                             w * 0.75f);
            // Text wraps inside margins of 16 on each side, in unscaled font units.
            float wrapWidth = backgroundFrame.Width - margin*2.0f;
            float th = 0.0f;
            if (message != null)
            {
                messageLines = Renderer.Instance.BreakMultiLine(messageFont, message, wrapWidth/messageScale);
                foreach(string s in messageLines)
                {
                    th += (messageFont.MeasureString(s)).Y * messageScale;
                }
            }
            float totalHeight = margin*2.0f + th;
            // Centers the box vertically: on a 480 high screen with three 24 high lines, the total
            // is 104, so the box runs from 188 to 292.
            backgroundFrame.bottom = (h - totalHeight) * 0.5f;
            backgroundFrame.top = (h + totalHeight) * 0.5f;
            backgroundView.frame = backgroundFrame;
        }
        
        public override void Draw(GraphicsDevice graphicsDevice, Vec2 offset)
        {
            if (hidden)
            {
                return;
            }

            Renderer.Instance.Wireframe = false;
            // The background copies the parent's alpha each frame, replacing the 0.8 set in the
            // constructor.
            backgroundView.alpha= superview.alpha;
            // Drawn with a zero offset, so the box stays at its screen position whatever offset
            // this dialog receives.
            backgroundView.Draw(graphicsDevice, Vec2.Zero);
            Color outline = Color.White;
            outline.a = superview.alpha;
            Rect uvs = new Rect(0f, whiteTex.Height, 0f, whiteTex.Width);
            var backgroundFrame = backgroundView.frame;
            // Four one-pixel strips of the white texture outline the box, one per edge.
            Rect l = Rect.CGRectMake(backgroundFrame.left, backgroundFrame.top, backgroundFrame.Width, 1f);
            ScreenSpaceRenderer.RenderUIImage(l, uvs, whiteTex, graphicsDevice,
                                      GraphicsState.BlendingType.Alpha, outline);

            l = Rect.CGRectMake(backgroundFrame.left, backgroundFrame.bottom, backgroundFrame.Width, 1f);
            ScreenSpaceRenderer.RenderUIImage(l, uvs, whiteTex, graphicsDevice,
                                      GraphicsState.BlendingType.Alpha, outline);

            l = Rect.CGRectMake(backgroundFrame.left, backgroundFrame.bottom, 1f, backgroundFrame.Height);
            ScreenSpaceRenderer.RenderUIImage(l, uvs, whiteTex, graphicsDevice,
                                      GraphicsState.BlendingType.Alpha, outline);

            l = Rect.CGRectMake(backgroundFrame.right-1f, backgroundFrame.bottom, 1f, backgroundFrame.Height);
            ScreenSpaceRenderer.RenderUIImage(l, uvs, whiteTex, graphicsDevice,
                                      GraphicsState.BlendingType.Alpha, outline);

            var spriteBatch = Renderer.Instance.SharedSpriteBatch();
            Vec2 messageCenter = backgroundFrame.origin + new Vec2(0f, margin);
            Renderer.Instance.SaveRenderStates();
            spriteBatch.Begin();
            if (messageLines != null) 
            {
                foreach(string s in messageLines)
                {
                    var textSize = messageFont.MeasureString(s)*messageScale;
                    // Each line is centered across the box on its own. The next line starts its
                    // measured height further along y, and the first starts one margin from the
                    // box origin.
                    messageCenter.x = backgroundFrame.left + (backgroundFrame.Width-textSize.X)*0.5f;
                    Microsoft.Xna.Framework.Vector2 position = messageCenter.RoundPosition();
                    Microsoft.Xna.Framework.Color xnaColor = Microsoft.Xna.Framework.Color.White;
                    xnaColor.A = (byte)(superview.alpha * 255.0f);
                    spriteBatch.DrawString(messageFont, s, position, xnaColor, 0f, Microsoft.Xna.Framework.Vector2.Zero, messageScale,
                                           SpriteEffects.None, 0);
                    messageCenter.y += textSize.Y;
                }
            }

            spriteBatch.End();
            Renderer.Instance.RestoreRenderStates();
        }
    }
}
