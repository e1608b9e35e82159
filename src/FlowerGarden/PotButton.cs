/*
 * A pot-shaped button that accepts touches only inside a circle around its centre, and draws its
 * background in its current image colour so the pressed tint shows.
 */
namespace FlowerGarden
{
    public class PotButton : UIButton
    {
        public PotButton(Rect frame, string name) : base(frame, name)
        {
            layer = new CALayer();
            this.downColor = Color.LightGrey;
        }

        public override UIView HitTest(Vec2 point)
        {
            if (!this.IsUserInterationEnabled())
            {
                return null;
            }

            Rect bounds = this.GetBounds();
            if (!bounds.Contains(point))
            {
                return null;
            }

            float radius = 0.7f * bounds.Width / 2;
            float radiusSquared = radius * radius;

            // For a 100-wide button the radius is 35, so a corner point about 70 from the centre
            // is rejected even though it lies inside the bounds.
            Vec2 center = new Vec2(bounds.left + bounds.Width / 2, bounds.bottom + bounds.Height / 2);

            if (Vec2.LengthSquared(center - point) > radiusSquared)
            {
                return null;
            }

            return this;
        }

        public override void Draw(GraphicsDevice graphicsDevice, Vec2 offset)
        {
            // Copies imageColor into backgroundColor on each draw, so the light-grey pressed tint
            // shows on the background.
            this.backgroundColor = this.imageColor;
            base.Draw(graphicsDevice, offset);
        }
    }
}
