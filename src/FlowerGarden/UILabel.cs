/*
 * A text view that draws a string, optionally over a filled background, with a one-pixel shadow,
 * left, right or centered alignment, vertical centering and line wrapping. Setting text or turning
 * multiLine on wraps the text into textLines through the renderer. Draw then takes either the
 * single-line path, which uses TextToDraw, or the multi-line path over textLines. Positions and
 * text size follow the label's own scale and, when inheritScale is set, the parent's scale about
 * the parent's bounds center.
 */
using System.Collections.Generic;
using LanvaNor;
using Microsoft.Xna.Framework.Graphics;

namespace FlowerGarden
{
    public class UILabel : UIView
    {
        public UILabel(string name) : base(name) {
            font = Renderer.Instance.LoadFont("droid20bold");
            scale = 1f;
            alignRight = false;
            alignCenter = false;
            drawBackground = false;
            drawShadow = true;
            textColor = Color.Black;
            shadowColor = Color.White;
            centerVertical = false;
        }

        public SpriteFont font {
            get;
            set;
        }

        public bool alignRight {
            get;
            set;
        }

        public bool alignCenter {
            get;
            set;
        }

        public bool drawBackground {
            get;
            set;
        }

        public bool drawShadow {
            get;
            set;
        }

        public Color textColor {
            get;
            set;
        }

        public Color shadowColor {
            get;
            set;
        }

        public bool centerVertical {
            get;
            set;
        }

        private string _text;
        /// <summary>
        /// Setting the text rewraps it at once; later changes to font, frame or scale do not rewrap
        /// until text or multiLine is set again.
        /// </summary>
        public virtual string text { 
            get { 
                return _text;
            } set {
                _text = value;
                BreakMultiLine();
            }
        }
		
        /// <summary>
        /// This is what Draw and single-line measurement use; subclasses can override it to show
        /// something other than the stored text.
        /// </summary>
        protected virtual string TextToDraw {
            get {
                return _text; 
            }
        }
		
        protected List<string> textLines;
		
        private bool _multiLine;
        public bool multiLine {
            get {
                return _multiLine;
            } set {
                // Turning multiLine off leaves textLines as it was, but Draw and TextHeight then
                // ignore it.
                _multiLine = value;
                if (_multiLine) {
                    BreakMultiLine();
                }
            }
        }

        protected virtual void BreakMultiLine() {
            textLines = null;
            if (multiLine) {
                // Wraps at the frame width in unscaled font units, since lines are drawn at scale:
                // a 200 wide frame at scale 0.5 wraps at 400.
                textLines = Renderer.Instance.BreakMultiLine(font, text, frame.Width/scale);
            }
        }

        /// <summary>
        /// Installs ready-made lines without wrapping. The text field is set to a single space,
        /// bypassing the setter, so Draw sees non-empty text and the lines are kept. multiLine must
        /// already be true for them to be drawn, and turning it on afterwards would rewrap that
        /// space.
        /// </summary>
        public void SetTextLines(string[] lines)
        {
            textLines = new List<string>(lines.Length);
            foreach(string s in lines)
            {
                textLines.Add(s);
            }
            _text = " ";
        }

        /// <summary>
        /// Height of the text block after all scaling: one measured line, or the sum of every
        /// wrapped line, times scale and then times the parent's scale when inherited.
        /// </summary>
        public float TextHeight()
        {
            float result = 0;
            if (!multiLine)
            {
                result = (font.MeasureString(TextToDraw)).Y * scale;
            }
            else
            {
                foreach(string s in textLines)
                {
                    result += (font.MeasureString(s)).Y * scale;
                }
            }
            if (inheritScale && superview != null)
            {
                result *= superview.scale;
            }
            return result;
        }

        private Texture whiteTex;
        
        public override void Draw(GraphicsDevice graphicsDevice, Vec2 offset)
        {
            base.Draw(graphicsDevice, offset);
            if (hidden)
            {
                return;
            }

            if (drawBackground)
            {
                // The white texture is loaded on first use and cached per label; if loading fails
                // the background is skipped and the load is tried again next frame.
                if (whiteTex == null)
                {
                    whiteTex = TextureUtils.LoadCompressedTexture("white");
                }
                if (whiteTex != null)
                {
                    var dst = frame + offset;
                    Rect uvs = new Rect(0f, whiteTex.Height, 0f, whiteTex.Width);
                    Color col = backgroundColor;
                    col.a = alpha;
                    ScreenSpaceRenderer.RenderUIImage(dst, uvs, whiteTex, graphicsDevice,
                                          GraphicsState.BlendingType.PreMulAlpha, col);
                }
            }

            string toDraw = TextToDraw;
            if (!string.IsNullOrEmpty(toDraw))
            {
                var spriteBatch = Renderer.Instance.SharedSpriteBatch();
                var xnaShadow = shadowColor.ToXnaColor();
                var xnaTextColor = textColor.ToXnaColor();
                // Multiplying an XNA color by a float scales every channel, so the view's alpha
                // fades the color components as well as the alpha.
                if (alpha != 1.0f){
                    xnaShadow *= alpha;
                    xnaTextColor *= alpha;
                }
                Renderer.Instance.SaveRenderStates();
                spriteBatch.Begin();

                var h = 0.0f;
                if (centerVertical) {
                    h = TextHeight();
                }

                if (!multiLine)
                {
                    var dstPos = frame.origin + offset;
                    if (centerVertical) {
                        // With a 40 high frame and a 24 high text block, the text moves 8 units
                        // into the frame.
                        dstPos.y += (frame.Height-h)*0.5f;
                    }
                    var dstPos2 = dstPos;
                    if (alignRight)
                    {
                        var m = font.MeasureString(toDraw)*scale;
                        dstPos2.x += frame.Width - m.X;
                    }
                    else if (alignCenter)
                    {
                        var m = font.MeasureString(toDraw)*scale;
                        dstPos2.x += (frame.Width - m.X)*0.5f;
                    }
                    var drawScale = this.scale;
                    // Alignment is computed at the label's own scale, then the whole position is
                    // scaled about the parent's center.
                    if (inheritScale && superview != null)
                    {
                        drawScale *= superview.scale;
                        var parentCenter = superview.GetBounds().Center();
                        dstPos2 = (dstPos2 - parentCenter) * superview.scale + parentCenter;
                    }
                    Microsoft.Xna.Framework.Vector2 xnaPosition = dstPos2.RoundPosition();
                    if (drawShadow)
                    {
                        // The shadow is the same string drawn one pixel lower in sprite batch
                        // coordinates, before the text so that the text covers it.
                        spriteBatch.DrawString(font, toDraw, xnaPosition + new Microsoft.Xna.Framework.Vector2(0f, 1f), xnaShadow, 0,
                                               Microsoft.Xna.Framework.Vector2.Zero, drawScale, SpriteEffects.None, 0);
                    }
                    spriteBatch.DrawString(font, toDraw, xnaPosition, xnaTextColor, 0,
                                           Microsoft.Xna.Framework.Vector2.Zero, drawScale, SpriteEffects.None, 0);
                }
                else
                {
                    var drawScale = this.scale;
                    var parentCenter = Vec2.Zero;
                    // The parent center is taken once; each line's position is then scaled about
                    // it separately, after alignment.
                    if (inheritScale && superview != null)
                    {
                        drawScale *= superview.scale;
                        parentCenter = superview.GetBounds().Center();
                    }
                    var dstPos = frame.origin + offset;
                    if (centerVertical) {
                        dstPos.y += (frame.Height - h)*0.5f;
                    }
                    foreach(string s in textLines)
                    {
                        Vec2 dstPos2 = dstPos;
                        if (alignRight)
                        {
                            var m = font.MeasureString(s)*scale;
                            dstPos2.x += frame.Width - m.X;
                        }
                        else if (alignCenter)
                        {
                            var m = font.MeasureString(s)*scale;
                            dstPos2.x += (frame.Width - m.X)*0.5f;
                        }
                        if (inheritScale && superview != null)
                        {
                            dstPos2 = (dstPos2 - parentCenter) * superview.scale + parentCenter;
                        }

                        Microsoft.Xna.Framework.Vector2 xnaPosition = dstPos2.RoundPosition();
                        if (drawShadow)
                        {
                            spriteBatch.DrawString(font, s, xnaPosition + new Microsoft.Xna.Framework.Vector2(0f, 1f), xnaShadow, 0,
                                                   Microsoft.Xna.Framework.Vector2.Zero, drawScale, SpriteEffects.None, 0);
                        }
                        spriteBatch.DrawString(font, s, xnaPosition, xnaTextColor, 0, Microsoft.Xna.Framework.Vector2.Zero,
                                               drawScale, SpriteEffects.None, 0);
                        // Moves down by the line height at this view's scale, as the alignment
                        // above does; the parent's scale is applied to the position.
                        dstPos.y += font.MeasureString(s).Y * scale;

                    }
                }
                spriteBatch.End();
                Renderer.Instance.RestoreRenderStates();
            }
        }
    }
}
