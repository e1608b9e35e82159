/*
 * A page indicator: a translucent black bar with one dot per page, added on top, where the current
 * page's dot is opaque and the rest are at quarter alpha.
 */
using LanvaNor;

namespace FlowerGarden
{
    public class UIPageControl : UIControl
    {
        public int currentPage;
        public int numberOfPages = 1;

        public UIPageControl(Rect frame, string name) : base(frame, name)
        {
            // Sets the bar's default opacity to 70 percent.
            alpha = 0.7f;
            image = UIImageUtils.CreateUIImageFromFile("dot");
        }

        public override void Draw(GraphicsDevice graphicsDevice, Vec2 offset)
        {
            if (hidden)
            {
                return;
            }

            var dst = frame + offset;
            GraphicsState gfx = new GraphicsState(0);
            gfx.m_depthTestOn = false;
            gfx.m_blending = GraphicsState.BlendingType.Alpha;
            gfx.m_color = new Color(0f,0f,0f,alpha);
            ScreenSpaceRenderer.RenderQuadInvertY(dst, gfx, graphicsDevice);

            // compute a rough guess for layout
            float m = frame.Height*0.25f;
            // Dots are half the frame height with a quarter-height margin; each sits centered in a
            // cell 1.5 dots wide, and dots are spaced two cells apart. For height 20, width 100
            // and 3 pages: diameter 10, cell 15, span 75, and pos.x runs 15, 45, 75.
            float diameter = frame.Height - 2.0f*m;
            float w = diameter;
            float invw = diameter*1.5f;
            float m2 = (invw - w)*0.5f;
            float tw = (numberOfPages*2-1)*invw;
            var pos = new Vec2((frame.Width-tw)*0.5f + m2, m);
            var dst2 = dst + new Vec2(0f, m);
            dst2.top = dst2.bottom + diameter;
            var uvs = new Rect(0f, image.texture.Height, 0f, image.texture.Width);
            var dotCol = new Color(1f,1f,1f,1f);
            
            for (int i=0; i<numberOfPages; ++i)
            {
                dst2.left = pos.x;
                dst2.right = pos.x + w;
                dotCol.a = (i==currentPage) ? 1f : 0.25f;
                ScreenSpaceRenderer.RenderUIImage(dst2, uvs, image.texture, graphicsDevice,
                                                  GraphicsState.BlendingType.Additive, dotCol);
                pos.x += 2.0f*invw;
            }
        }
    }
}
