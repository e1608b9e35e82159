/*
 * Flips a point's y about the screen height to move between UI and OpenGL space; for example, (10,
 * 100) on a 480-high screen becomes (10, 380).
 */
using Microsoft.Xna.Framework;

namespace FlowerGarden
{
    public class TouchEventUtils
    {
        // -------------------------------------------------------------------
        public static Vec2 TransformUIToOGLSpace( Vec2 p, int screenHeight )
        {
            return new Vec2( p.x, screenHeight - p.y );
        }
    }
}
