/*
 * Loads a sprite sheet: a compressed texture plus a text file where each line gives a name, x, y,
 * width and height, which become Rect regions in frames. Load must come before texture or frames
 * are used. Unload releases the texture through the renderer and empties the frame list.
 */
using System.IO;
using LanvaNor;
using Microsoft.Xna.Framework;

namespace FlowerGarden
{
    public struct Frame : IInitStruct
    {
        public uint uid;
        public Rect region;

        public void Init()
        {
        }
    }

    public class SpritePage
    {
        public const int MaxFramesPerPage = 64;

        public Texture texture = null;
        public CountedArrayStorage<Frame> frames = new CountedArrayStorage<Frame>(MaxFramesPerPage);

        public SpritePage()
        {
        }

        public bool Load(
            string textureFilename,
            string textFilename,
            bool yflip)
        {
            texture = TextureUtils.LoadCompressedTexture(textureFilename);

            using (Stream inFileStream = TitleContainer.OpenStream(textFilename))
            {
                using (StreamReader inFile = new StreamReader(inFileStream))
                {
                    if (!LoadRegions(inFile, yflip))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public void Unload()
        {
            Renderer.Instance.UnloadTexture(texture);
            texture = null;

            // Without this, a later Load would append its frames after the old ones.
            frames.Resize(0);

            return;
        }

        private bool LoadRegions(
            StreamReader src,
            bool yflip)
        {
            while (true)
            {
                string line = ReadLine(src);
                // ReadLine returns null at the end of the stream, and that is the only way the
                // loop ends.
                if (line == null)
                {
                    break;
                }

                // Each line needs at least five space-separated tokens; fewer tokens, or a
                // non-integer among the four numbers, throws instead of returning false.
                string[] values = line.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                string symbol = values[0];
                int x = int.Parse(values[1]);
                int y = int.Parse(values[2]);
                int width = int.Parse(values[3]);
                int height = int.Parse(values[4]);
                
                Frame frame = new Frame();

                // The two branches differ only in the order of the first two Rect arguments: with
                // y 100 and height 20, yflip passes 80 then 100, and the other branch passes 100
                // then 80.
                if (yflip)
                {
                    //note: In OpenGL, textures have their origin in the lower left-hand corner of the image.
                    //So we need to flip the texture vertically
                    frame.region = new Rect(y - height, y, x, x + width);
                }
                else
                {
                    frame.region = new Rect(y, y - height, x, x + width);
                }

                frames.Add(frame);
            }

            return true;
        }

        private string ReadLine(StreamReader src)
        {
            //need this separate function so we can xform an artist friendly
            //text format into something that is nice for the game to use.
            return src.ReadLine();
        }
    }
}
