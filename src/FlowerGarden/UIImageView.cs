/*
 * A view that draws, in order, a stretched background texture, an image cropped by uvMin and
 * uvMax, and an optional border, then hands over to the base view. The target rectangle and pivot
 * are computed once and shared by both textured passes, which apply the view's transform. The
 * border strips use the same rectangle but no transform.
 */
using LanvaNor;

namespace FlowerGarden
{
    public class UIImageView : UIView
    {
        public UIImage background;

        public UIImage image;
		
        public ContentMode contentMode;

        public bool adjustsImageWhenHighlighted;

        public Color imageColor = Color.White;

        public GraphicsState.BlendingType blending = GraphicsState.BlendingType.Alpha;

        /// <summary>
        /// Fractions of the texture, from 0 to 1, that select the region of the image to draw.
        /// </summary>
        public Vec2 uvMin = Vec2.Zero, uvMax = Vec2.One;
        
        public UIImageView(Rect frame, string name) : base(frame, name)
        {

        }

        public void SetBackgroundImage(UIImage image, UIControlState state) {
            background = image;
        }
		
        public void SetImage(UIImage image, UIControlState state) {
            this.image = image;
        }

        public override void Draw(GraphicsDevice graphicsDevice, Vec2 offset)
        {
            if (hidden)
            {
                return;
            }
            Rect dst = frame + offset;
            var center = dst.Center();
            // Shifts the pivot from the frame center by the anchor point's offset from 0.5: an
            // anchor of (1, 0.5) moves it right by half the width. A zero anchor point leaves the
            // center in place.
            if (layer != null && layer.anchorPoint != Vec2.Zero) {
                center.x += (layer.anchorPoint.x-0.5f)*frame.Width;
                center.y += (layer.anchorPoint.y-0.5f)*frame.Height;
            }

            if (inheritScale && superview != null)
            {
                var parentCenter = superview.GetBounds().Center();
                // Scales the rectangle about the parent's bounds center: with a center x of 100
                // and a scale of 2, a left edge at 120 moves to 140.
                dst = (dst - parentCenter) * superview.scale + parentCenter;
            }

            if ( background != null && background.texture != null) {
                Rect uvs = new Rect(0f, background.texture.Height, 0f, background.texture.Width);
                Color col = backgroundColor;
                col.a = alpha;

                ScreenSpaceRenderer.RenderUIImageTrf(dst, uvs, background.texture, graphicsDevice,
                                          GraphicsState.BlendingType.Alpha, col, transform, center);
            }
            
            if (image != null && image.texture != null)
            {
                var tw = image.texture.Width;
                var th = image.texture.Height;
                // Rect takes the vertical range first, then the horizontal one, in texels: a 256
                // wide texture with uvMin.x 0.5 and uvMax.x 1 samples columns 128 to 256.
                Rect uvs = new Rect(th*uvMin.y, th*uvMax.y, tw*uvMin.x, tw*uvMax.x);
                Color col = imageColor;
                col.a = alpha;
                ScreenSpaceRenderer.RenderUIImageTrf(dst, uvs, image.texture, graphicsDevice, 
                                          blending, col, transform, center);
            }
            
            if (layer != null && layer.borderWidth > 0) {
                Color borderColor = layer.borderColor;
                // The border strips reuse the background texture, tinted with the layer's border
                // color, each borderWidth thick along one edge.
                Texture whiteTex = background.texture;
                var uvs = new Rect(0f, whiteTex.Height, 0f, whiteTex.Width);
                float borderWidth = layer.borderWidth;

                // top
                var bframe = Rect.CGRectMake(dst.left, dst.top - borderWidth, dst.Width, borderWidth);
                ScreenSpaceRenderer.RenderUIImage(bframe, uvs, whiteTex, graphicsDevice,
                                          GraphicsState.BlendingType.Alpha, borderColor);

                // bottom
                bframe = Rect.CGRectMake(dst.left, dst.bottom, dst.Width, borderWidth);
                ScreenSpaceRenderer.RenderUIImage(bframe, uvs, whiteTex, graphicsDevice,
                                          GraphicsState.BlendingType.Alpha, borderColor);

                // left
                bframe = Rect.CGRectMake(dst.left, dst.bottom, borderWidth, dst.Height);
                ScreenSpaceRenderer.RenderUIImage(bframe, uvs, whiteTex, graphicsDevice,
                                          GraphicsState.BlendingType.Alpha, borderColor);

                // right
                bframe = Rect.CGRectMake(dst.right - borderWidth, dst.bottom, borderWidth, dst.Height);
                ScreenSpaceRenderer.RenderUIImage(bframe, uvs, whiteTex, graphicsDevice,
                                          GraphicsState.BlendingType.Alpha, borderColor);
            }

            base.Draw(graphicsDevice, offset);
        }
    }
}
