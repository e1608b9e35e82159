namespace Microsoft.Xna.Framework.Graphics
{
	/// <summary>
	/// Blend modes as fixed shared instances: the device picks the engine material by comparing
	/// its BlendState with these by reference. Modulate (destination times source) and Screen are
	/// this layer's own additions.
	/// </summary>
	public class BlendState
	{
		public static readonly BlendState Opaque = new BlendState();
		public static readonly BlendState AlphaBlend = new BlendState();
		public static readonly BlendState NonPremultiplied = new BlendState();
		public static readonly BlendState Additive = new BlendState();
		public static readonly BlendState Modulate = new BlendState();
		public static readonly BlendState Screen = new BlendState();

		BlendState()
		{
		}
	}

	public class RasterizerState
	{
		public RasterizerState()
		{
			FillMode = FillMode.Solid;
			CullMode = CullMode.CullCounterClockwiseFace;
		}

		public FillMode FillMode { get; set; }

		public CullMode CullMode { get; set; }

		public bool ScissorTestEnable { get; set; }
	}

	public enum CompareFunction
	{
		LessEqual,
		Equal
	}

	public enum DepthFormat
	{
		Depth24
	}

	public enum SurfaceFormat
	{
		Color
	}

	public enum PrimitiveType
	{
		TriangleList
	}

	/// <summary>
	/// The pixel rectangle drawn to, with its depth range.
	/// </summary>
	public struct Viewport
	{
		public Viewport(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
			MinDepth = 0f;
			MaxDepth = 1f;
		}

		public int X { get; set; }
		public int Y { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public float MinDepth { get; set; }
		public float MaxDepth { get; set; }
	}

	/// <summary>
	/// A texture the device can draw into; its pixels are copied into the texture when the device
	/// switches away from it with SetRenderTexture.
	/// </summary>
	public class RenderTarget2D : Texture2D
	{
		public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap,
			SurfaceFormat preferredFormat, DepthFormat preferredDepthFormat)
			: base(graphicsDevice, width, height, mipMap, preferredFormat)
		{
		}
	}

	/// <summary>
	/// A vertex buffer the game rewrites often; stored the same way as VertexBuffer.
	/// </summary>
	public class DynamicVertexBuffer : VertexBuffer
	{
		public DynamicVertexBuffer(GraphicsDevice graphicsDevice, System.Type vertexType, int vertexCount, BufferUsage usage)
			: base(graphicsDevice, vertexType, vertexCount, usage)
		{
		}

		public DynamicVertexBuffer(GraphicsDevice graphicsDevice, VertexDeclaration vertexDeclaration, int vertexCount, BufferUsage usage)
			: base(graphicsDevice, vertexDeclaration, vertexCount, usage)
		{
		}
	}

	public enum VertexElementFormat
	{
		Vector2,
		Vector3
	}

	public enum VertexElementUsage
	{
		Position,
		TextureCoordinate,
		Normal
	}

	/// <summary>
	/// One attribute of a vertex layout: where it starts in the vertex (bytes), its format and use;
	/// usageIndex tells apart attributes of the same use (texture coordinates 0 and 1).
	/// </summary>
	public struct VertexElement
	{
		public VertexElement(int offset, VertexElementFormat elementFormat, VertexElementUsage elementUsage, int usageIndex)
		{
			Offset = offset;
			VertexElementFormat = elementFormat;
			VertexElementUsage = elementUsage;
			UsageIndex = usageIndex;
		}

		public int Offset { get; private set; }
		public VertexElementFormat VertexElementFormat { get; private set; }
		public VertexElementUsage VertexElementUsage { get; private set; }
		public int UsageIndex { get; private set; }
	}

	/// <summary>
	/// A vertex with a position and a color.
	/// </summary>
	public struct VertexPositionColor
	{
		public Vector3 Position;
		public Color Color;

		public VertexPositionColor(Vector3 position, Color color)
		{
			Position = position;
			Color = color;
		}
	}

	/// <summary>
	/// Pixel rectangle of one glyph in a font atlas.
	/// </summary>
	public struct CharInfo
	{
		public int x;
		public int y;
		public int width;
		public int height;

		public CharInfo(int x, int y, int width, int height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}
}
