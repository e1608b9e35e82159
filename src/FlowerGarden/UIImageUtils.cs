/*
 * Loads textures into UIImage objects and rounds integers up to powers of two.
 */
using LanvaNor;

namespace FlowerGarden
{
    public class UIImageUtils
    {
        public static UIImage CreateUIImageFromFile(string filename) {

            var t = Renderer.Instance.LoadCompressedTexture(filename);            
            if ( t != null) {
                return new UIImage(new Texture(t));
            } else {
                return null;
            }
        }

        public static int GetNextPowerOfTwo(int val)
        {
            // Smears the highest set bit downward, then adds one: 5 becomes 4, then 7, then 8,
            // while 8 stays 8 and 0 gives 0.
            val--;
            val = (val >> 1) | val;
            val = (val >> 2) | val;
            val = (val >> 4) | val;
            val = (val >> 8) | val;
            val = (val >> 16) | val;
            val++;
            return val;
        }
    }
}
