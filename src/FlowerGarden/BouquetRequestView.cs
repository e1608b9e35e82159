/*
 * Draws a tappable seed packet for a bouquet request. The packet image fills the frame, the seed
 * image sits in a sub-rectangle, and the name is drawn in black, shrunk to fit. Both images and
 * the text are rotated about the packet image's center by the view's transform. HitTest undoes
 * that transform so taps match the rotated shape.
 */
using System;
using LanvaNor;

namespace FlowerGarden
{
    public class BouquetRequestPacketViewParams
    {
        public static readonly int Width = 120;
        /// <summary>
        /// Integer math keeps a 220:304 aspect ratio, giving 120 * 304 / 220 = 165.
        /// </summary>
        public static readonly int Height = Width * 304 / 220;
    }

    public class BouquetRequestPacketView : UIButton
    {
        private const int PacketNameY = 24;

        private const int XOffset = -2;

        private const int SeedPictureWidth = 80;
        private const int SeedPictureHeight = 78;

        private const int FontSize = 12;

        private string m_name;
        private UIImage m_packetImage;
        private UIImage m_seedImage;

        /// <summary>
        /// 120 - 20 = 100.
        /// </summary>
        private readonly int PacketNameWidth = BouquetRequestPacketViewParams.Width - 20;
        /// <summary>
        /// With the constants here the x is (120 - 80) / 2 - 2 = 18, giving an 80x78 rectangle at
        /// (18, 49).
        /// </summary>
        private Rect SeedPictureRect = Rect.CGRectMake((BouquetRequestPacketViewParams.Width - SeedPictureWidth) / 2 + XOffset, 49, SeedPictureWidth, SeedPictureHeight);
        private readonly Rect PacketPictureRect = Rect.CGRectMake(10, 60, 95, 91);
        private readonly Rect PacketNameRect = Rect.CGRectMake(12, 28, 90, 32);
        /// <summary>
        /// Static, so one sprite batch is created by the first constructed view and shared by all
        /// of them.
        /// </summary>
        private static Microsoft.Xna.Framework.Graphics.SpriteBatch batch;

        /// <summary>
        /// Centers the frame on center. For a center at (200, 300): left 140, right 260, bottom
        /// 217.5, top 382.5, since top = bottom + 165.
        /// </summary>
        public BouquetRequestPacketView(Vec2 center, string name, UIImage packetImage, UIImage seedImage)
            : base(Rect.Zero, "BouquetRequestPacketView")
        {
            frame.left = center.x - BouquetRequestPacketViewParams.Width / 2.0f;
            frame.bottom = center.y - BouquetRequestPacketViewParams.Height / 2.0f;
            frame.right = frame.left + BouquetRequestPacketViewParams.Width;
            frame.top = frame.bottom + BouquetRequestPacketViewParams.Height;

            m_name = name;
            m_packetImage = packetImage;
            m_seedImage = seedImage;

            if (batch == null)
            {
                batch = LanvaNor.Renderer.Instance.CreateSpriteBatch();
            }

            // The font is loaded only if it is not already set.
            if (font == null)
            {
                font = LanvaNor.Renderer.Instance.LoadFont("droid20bold");
            }
        }

        private void Dealloc()
        {
            m_packetImage = null;
            m_seedImage = null;
        }

        /// <summary>
        /// Draw order is base, packet image, seed image, then name. imageCenter is set only when
        /// the packet image draws; otherwise it stays zero and the seed image and text rotate about
        /// the origin.
        /// </summary>
        public override void Draw(GraphicsDevice graphicsDevice, Vec2 offset)
        {
            base.Draw(graphicsDevice, offset);

            UIImage currentImage;
            Vec2 imageCenter = new Vec2();
            currentImage = m_packetImage;
            if (currentImage != null && currentImage.texture != null)
            {
                Rect FrameRect = this.frame + offset;
                imageCenter = FrameRect.Center();
                // Source rectangle spanning the whole texture.
                Rect textureRect = new Rect(0, currentImage.texture.Height, 0, currentImage.texture.Width);
                ScreenSpaceRenderer.RenderUIImageTrf(FrameRect, textureRect, currentImage.texture, graphicsDevice, GraphicsState.BlendingType.Alpha, new Color(1.0f, 1.0f, 1.0f, this.alpha), this.transform, imageCenter);
            }

            currentImage = m_seedImage;
            if (currentImage != null && currentImage.texture != null)
            {
                // The seed image is placed in PacketPictureRect (offset 10,60, size 95x91), not in
                // SeedPictureRect, and enlarged by Inflate(1, 1).
                Rect FrameRect = this.frame + offset + PacketPictureRect.origin;
                FrameRect.Width = this.PacketPictureRect.Width;
                FrameRect.Height = this.PacketPictureRect.Height;
                FrameRect.Inflate(1, 1);
                Rect textureRect = new Rect(0, currentImage.texture.Height, 0, currentImage.texture.Width);

                ScreenSpaceRenderer.RenderUIImageTrf(FrameRect, textureRect, currentImage.texture, graphicsDevice, GraphicsState.BlendingType.Alpha, new Color(1.0f, 1.0f, 1.0f, this.alpha), this.transform, imageCenter);
            }
            // Draw Texts
            string text = m_name;
            float _scale = this.scale;
            Microsoft.Xna.Framework.Vector2 stringSizeVec2 = font.MeasureString(text);
            // Shrinks text that is wider than the 90-unit name box. At scale 1, a 180-wide name is
            // drawn at 0.5.
            if (stringSizeVec2.X > PacketNameRect.Width)
                _scale = PacketNameRect.Width * this.scale / stringSizeVec2.X;

            // Leftover width, half of which is added to the left edge to center the name. At scale
            // 1, a 60-wide name leaves 30, so it moves right by 15.
            float widthOffsetToAdd = PacketNameRect.Width * this.scale - stringSizeVec2.X * _scale;
            Rect nameRect = this.frame + offset + PacketNameRect.origin;
            // The start point is taken relative to imageCenter, rotated by the view transform,
            // shifted back, and truncated to whole pixels.
            Rect rotateRect = nameRect - imageCenter;
            rotateRect.left += (int)(widthOffsetToAdd / this.scale / 2.0f);
            Vec4 rotateResult = Mat4.Transform(new Vec4(rotateRect.left, rotateRect.bottom, 0, 1), this.transform);
            Microsoft.Xna.Framework.Vector2 startPos = new Microsoft.Xna.Framework.Vector2((int)(rotateResult.x + imageCenter.x), (int)(rotateResult.y + imageCenter.y));

            Microsoft.Xna.Framework.Vector2 origin2 = Microsoft.Xna.Framework.Vector2.Zero;

            // Render states are saved and restored around the sprite batch so its state changes do
            // not leak into the rest of the UI rendering.
            LanvaNor.Renderer.Instance.SaveRenderStates();

            batch.Begin();
            batch.DrawString(font, text, startPos, Microsoft.Xna.Framework.Color.Black
                            , -this.rotation
                            , origin2
                            , _scale
                            , Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);
            batch.End();

            LanvaNor.Renderer.Instance.RestoreRenderStates();
        }

        /// <summary>
        /// Returns null when interaction is disabled. Otherwise the point is moved into unrotated
        /// space by the inverse transform about the bounds center before the plain rectangle test;
        /// with an identity transform this is just a Contains check.
        /// </summary>
        public override UIView HitTest(Vec2 point)
        {
            if (!IsUserInterationEnabled())
            {
                return null;
            }

            Rect rect = GetBounds();

            Vec2 center = rect.Center();

            Vec2 pivotDelta = point - center;
            Mat4 inverseTransform = Mat4.Inverse(this.transform);

            Vec4 transformedPoint = Mat4.Transform(new Vec4(pivotDelta), inverseTransform);

            Vec2 transformedPivotDelta = new Vec2(transformedPoint.x, transformedPoint.y);

            transformedPivotDelta += center;

            if (!rect.Contains(transformedPivotDelta))
            {
                return null;
            }

            return this;
        }
    }
}
