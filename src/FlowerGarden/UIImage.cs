/*
 * Holds a texture reference so views can share and swap images through it.
 */
using Microsoft.Xna.Framework.Graphics;

namespace FlowerGarden
{
    public class UIImage
    {
        public UIImage(Texture texture) {
            this.texture = texture;
        }

        public Texture texture {
            get;
            set;
        }
    }
}
