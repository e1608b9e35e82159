/*
 * Wraps an XNA Texture2D so textures can be held in the game's storages, exposing its size and
 * disposal, and TextureUtils creates these wrappers from textures the renderer loads by name. The
 * parameterless constructor leaves the wrapped texture null, so Width, Height, GetDimensions and
 * Dispose need an instance built with a Texture2D.
 */
using Microsoft.Xna.Framework.Graphics;

namespace FlowerGarden
{
    public class Texture : IInitStruct
    {
		private Texture2D xnaTexture;

		public Texture() { }

        public Texture( Texture2D texture )
        {
            xnaTexture = texture;
        }
        
        public void Init() 
        {
            // Nothing to do; just here so it can be created in storages
        }

		public Texture2D XnaTexture
		{
			get { return xnaTexture; }
		}

		public void Dispose()
		{
			xnaTexture.Dispose();
		}

		public int Width
		{
			get { return xnaTexture.Width; }
		}
		public int Height
		{
			get { return xnaTexture.Height; }
		}
		/// <summary>
		/// Returns the same values as Width and Height, together.
		/// </summary>
		public void GetDimensions( out int width, out int height )
		{
			width = Width; height = Height;
		}
    }

	public class TextureUtils
	{
		// -------------------------------------------------------------------
		public static Texture LoadCompressedTexture( string name )
		{
			return new Texture( LanvaNor.Renderer.Instance.LoadCompressedTexture( name ) );
		}

		// -------------------------------------------------------------------
		public static Texture LoadRawTexture( string name )
		{
			return new Texture( LanvaNor.Renderer.Instance.LoadRawTexture( name ) );
		}

		// ------------------------------------------------------------------
		public static void PrintToTextureColor( Texture texture, Rect destRect, string txt, GraphicsDevice graphicsDevice )
		{
		}
	} // end class TextureUtils
} // end namespace FlowerGarden
