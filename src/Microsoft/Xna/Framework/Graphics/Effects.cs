namespace Microsoft.Xna.Framework.Graphics
{
	/// <summary>
	/// Fixed-function effect settings; the device reads them when a draw is queued and hands them
	/// to the engine material (matrices, colors, texture, lights).
	/// </summary>
	public class BasicEffect : Effect
	{
		public BasicEffect(GraphicsDevice device)
		{
			World = Matrix.Identity;
			View = Matrix.Identity;
			Projection = Matrix.Identity;
			DiffuseColor = new Vector3(1f);
			Alpha = 1f;
			DirectionalLight0 = new DirectionalLight();
			DirectionalLight1 = new DirectionalLight();
			DirectionalLight2 = new DirectionalLight();
		}

		public Matrix World { get; set; }
		public Matrix View { get; set; }
		public Matrix Projection { get; set; }
		public Vector3 DiffuseColor { get; set; }
		public float Alpha { get; set; }
		public Texture2D Texture { get; set; }
		public bool TextureEnabled { get; set; }
		public bool VertexColorEnabled { get; set; }
		public bool LightingEnabled { get; set; }
		public Vector3 AmbientLightColor { get; set; }
		public Vector3 EmissiveColor { get; set; }

		/// <summary>
		/// The texture-environment color the game blends with (RGBA, 0..1); not an XNA member.
		/// </summary>
		public Vector4 EnvColor { get; set; }

		public DirectionalLight DirectionalLight0 { get; private set; }
		public DirectionalLight DirectionalLight1 { get; private set; }
		public DirectionalLight DirectionalLight2 { get; private set; }
	}

	/// <summary>
	/// Two textures mixed by TextureFactor (0 shows Texture, 1 shows Texture2).
	/// </summary>
	public class DualTextureEffect : Effect
	{
		public DualTextureEffect(GraphicsDevice device)
		{
			World = Matrix.Identity;
			View = Matrix.Identity;
			Projection = Matrix.Identity;
			DiffuseColor = new Vector3(1f);
			Alpha = 1f;
		}

		public Matrix World { get; set; }
		public Matrix View { get; set; }
		public Matrix Projection { get; set; }
		public Vector3 DiffuseColor { get; set; }
		public float Alpha { get; set; }
		public Texture2D Texture { get; set; }
		public Texture2D Texture2 { get; set; }
		public bool VertexColorEnabled { get; set; }

		/// <summary>
		/// Blend weight of Texture2; not an XNA member.
		/// </summary>
		public float TextureFactor { get; set; }
	}

	/// <summary>
	/// One directional light of a BasicEffect; Direction is the way the light travels.
	/// </summary>
	public sealed class DirectionalLight
	{
		public DirectionalLight()
		{
			Direction = new Vector3(0f, 0f, -1f);
			DiffuseColor = new Vector3(1f);
		}

		public bool Enabled { get; set; }
		public Vector3 Direction { get; set; }
		public Vector3 DiffuseColor { get; set; }
		public Vector3 SpecularColor { get; set; }
	}
}
