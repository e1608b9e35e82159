/*
 * Renderer is a single shared front end over a graphics device that also manages drawing state and
 * content. Initialize stores the device and content manager, records the viewport size and builds
 * the preset render states. Until then, every member that touches the device fails because the
 * device field is still null. Other methods switch the device among those presets, create buffers
 * and render targets, draw through each pass of an effect, and cache effects, textures and fonts
 * by name. The remaining methods lay out text with greedy word wrapping and brace-delimited
 * special codes. SaveRenderStates and RestoreRenderStates share four fields, so a save must come
 * before the matching restore.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LanvaNor
{
    public sealed class Renderer
    {
        /// <summary>
        /// The constructor is private, so this field created at type initialization is the only
        /// instance, and every caller reaches it through Instance.
        /// </summary>
        static readonly Renderer instance = new Renderer();

        private ContentManager contentMgr;
        private Matrix projection;
        private Matrix modelView;
        private GraphicsDevice device;
        /// <summary>
        /// Width and height are captured once in Initialize and never updated by the SetViewport
        /// methods, so clamping and scaling always use the first viewport's size.
        /// </summary>
        private int deviceWidth = 0;
        private int deviceHeight = 0;
        private SpriteBatch sharedSpriteBatch = null;
        private RasterizerState wireframeState = null;
        private RasterizerState solidState = null;
        private RasterizerState scissorEnabledState = null;
        private DepthStencilState depthWriteEnabledState = null;
        private DepthStencilState depthWriteDisabledState = null;
        private DepthStencilState depthEqualState = null;
        private SamplerState wrapState = null;
        private SamplerState noWrapState = null;
        private SamplerState filterState = null;
        private SamplerState noFilterState = null;
        /// <summary>
        /// Only DrawIndexedPrimitives reads this flag; when it is false, point sampling is forced
        /// on sampler slot 0 during that draw.
        /// </summary>
        private bool filtering = true;
        private BlendState blendNone = null;
        private BlendState blendAlpha = null;
        private BlendState blendModulate = null;
        private BlendState blendPreMulAlpha = null;
        private BlendState blendAdditive = null;
        private BlendState blendScreen = null;
        /// <summary>
        /// LoadDefaultEffects builds one identically configured BasicEffect for each name listed
        /// here.
        /// </summary>
        private string[] defaultShaders = new string[]
        {
            "FixedColor",
            "TextureNoLight",
        };
        IDictionary<string, Effect> effects = new Dictionary<string, Effect>();
        IDictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
        IDictionary<string, SpriteFont> fonts = new Dictionary<string, SpriteFont>();
        private bool wireframe = false;
        private bool debugHelp = false;
        /// <summary>
        /// These four fields are filled by SaveRenderStates; before the first save they are null,
        /// and RestoreRenderStates writes them back as they are.
        /// </summary>
        BlendState saveBlend;
        DepthStencilState saveDepth;
        RasterizerState saveRaster;
        SamplerState saveSampler;
        /// <summary>
        /// Holds the last value given to SetAmbientLight and is used as the multiplier in
        /// SetMaterialAmbient; it stays the zero vector until set, so a material ambient applied
        /// first yields black.
        /// </summary>
        Vector3 ambientLight;

        private Renderer()
        {
        }

        public static Renderer Instance
        {
            get
            {
                return instance;
            }
        }

        public Matrix Projection
        {
            get { return projection; }
            set { projection = value; }
        }

        public Matrix ModelView
        {
            get { return modelView; }
            set { modelView = value; }
        }

        public Color DiffuseColor { get; set; }

        public GraphicsDevice Device { get { return device; } }
        public int DeviceWidth { get { return deviceWidth; } }
        public int DeviceHeight { get { return deviceHeight; } }
        /// <summary>
        /// FullHeight returns the same stored viewport height as DeviceHeight.
        /// </summary>
        public int FullHeight { get { return deviceHeight; } }

        /// <summary>
        /// The scale is relative to an 800-pixel-wide layout: 1600 pixels gives 2.0 and 400 gives
        /// 0.5, while before Initialize the width is 0 and the scale is 0.
        /// </summary>
        public float DeviceScale { get { return deviceWidth / 800.0f; } }

        /// <summary>
        /// This must run before any other device-using member. CreateDefaultRenderStates writes
        /// sampler states to the device, so the device must be stored first.
        /// </summary>
        public void Initialize(GraphicsDevice device, ContentManager contentMgr)
        {
            this.device = device;
            this.contentMgr = contentMgr;

            deviceWidth = device.Viewport.Width;
            deviceHeight = device.Viewport.Height;
            CreateDefaultRenderStates();
        }

        public VertexBuffer CreateVertexBuffer<T>(int vertexCount)
        {
            // Buffers are write-only, and the vertex layout comes from the struct type T.
            return new VertexBuffer(device, typeof(T), vertexCount, BufferUsage.WriteOnly);
        }

        public VertexBuffer CreateVertexBuffer(int vertexCount, VertexDeclaration decl)
        {
            return new VertexBuffer(device, decl, vertexCount, BufferUsage.WriteOnly);
        }

        public VertexBuffer CreateDynamicVertexBuffer<T>(int vertexCount)
        {
            // The dynamic buffer is returned as its VertexBuffer base type, so callers need a cast
            // to use dynamic-only members.
            return new DynamicVertexBuffer(device, typeof(T), vertexCount, BufferUsage.WriteOnly);
        }

        public VertexBuffer CreateDynamicVertexBuffer(int vertexCount, VertexDeclaration decl)
        {
            return new DynamicVertexBuffer(device, decl, vertexCount, BufferUsage.WriteOnly);
        }

        public IndexBuffer CreateIndexBuffer<T>(int indexCount)
        {
            return new IndexBuffer(device, typeof(T), indexCount, BufferUsage.WriteOnly);
        }

        public SpriteBatch CreateSpriteBatch()
        {
            return new SpriteBatch(device);
        }

        /// <summary>
        /// The batch is created lazily on first request, and every later call returns that same
        /// object.
        /// </summary>
        public SpriteBatch SharedSpriteBatch()
        {
            if (sharedSpriteBatch == null)
            {
                sharedSpriteBatch = CreateSpriteBatch();
            }

            return sharedSpriteBatch;
        }

        public RenderTarget2D CreateRenderTarget(int width, int height)
        {
            // Targets have no mipmaps, a Color surface and a 24-bit depth buffer.
            return new RenderTarget2D(device, width, height, false, SurfaceFormat.Color,
                DepthFormat.Depth24);
        }

        public Texture2D CreateTexture(int width, int height, bool mipmaps, SurfaceFormat format)
        {
            return new Texture2D(device, width, height, mipmaps, format);
        }

        /// <summary>
        /// Neither the wireframe nor the solid preset culls faces, while the scissor preset culls
        /// clockwise faces. Slot 1 receives a point-clamp sampler, and slot 0 is set to clamped
        /// addressing through Wrap(false). The blend presets are aliases of the built-in states,
        /// with blendAlpha as non-premultiplied and blendPreMulAlpha as AlphaBlend.
        /// </summary>
        public void CreateDefaultRenderStates()
        {
            // Create a new wireframe RasterizerState
            this.wireframeState = new RasterizerState();
            this.wireframeState.FillMode = FillMode.WireFrame;
            this.wireframeState.CullMode = CullMode.None;

            // Create a new solid RasterizerState
            this.solidState = new RasterizerState();
            this.solidState.FillMode = FillMode.Solid;
            this.solidState.CullMode = CullMode.None;

            // Create a new scissor RasterizerState
            this.scissorEnabledState = new RasterizerState();
            this.scissorEnabledState.FillMode = FillMode.Solid;
            this.scissorEnabledState.CullMode = CullMode.CullClockwiseFace;
            this.scissorEnabledState.ScissorTestEnable = true;

            // create a depth write enabled state
            this.depthWriteEnabledState = new DepthStencilState();
            this.depthWriteEnabledState.DepthBufferEnable = true;
            this.depthWriteEnabledState.DepthBufferFunction = CompareFunction.LessEqual;
            this.depthWriteEnabledState.DepthBufferWriteEnable = true;

            // create a depth write disabled state
            this.depthWriteDisabledState = new DepthStencilState();
            this.depthWriteDisabledState.DepthBufferEnable = true;
            this.depthWriteDisabledState.DepthBufferFunction = CompareFunction.LessEqual;
            this.depthWriteDisabledState.DepthBufferWriteEnable = false;

            // create a depth equal state
            this.depthEqualState = new DepthStencilState();
            this.depthEqualState.DepthBufferEnable = true;
            this.depthEqualState.DepthBufferFunction = CompareFunction.Equal;
            this.depthEqualState.DepthBufferWriteEnable = false;

            // create a wrap texture sampler state
            this.wrapState = new SamplerState();
            this.wrapState.AddressU = TextureAddressMode.Wrap;
            this.wrapState.AddressV = TextureAddressMode.Wrap;

            // create a no-wrap texture sampler state
            this.noWrapState = new SamplerState();
            this.noWrapState.AddressU = TextureAddressMode.Clamp;
            this.noWrapState.AddressV = TextureAddressMode.Clamp;

            // create a linear texture sampler state
            this.filterState = new SamplerState();
            this.filterState.Filter = TextureFilter.Linear;
            this.filterState.AddressU = TextureAddressMode.Clamp;
            this.filterState.AddressV = TextureAddressMode.Clamp;

            // create a point texture sampler state
            this.noFilterState = new SamplerState();
            this.noFilterState.Filter = TextureFilter.Point;
            this.noFilterState.AddressU = TextureAddressMode.Clamp;
            this.noFilterState.AddressV = TextureAddressMode.Clamp;

            // This sampler is assigned only to slot 1 and kept in no field, so no method here can
            // restore it later.
            SamplerState pointClampState = new SamplerState();
            pointClampState.Filter = TextureFilter.Point;
            pointClampState.AddressU = pointClampState.AddressV = TextureAddressMode.Clamp;
            device.SamplerStates[1] = pointClampState;

            Wrap(false);

            this.blendNone = BlendState.Opaque;
            this.blendAlpha = BlendState.NonPremultiplied;
            this.blendPreMulAlpha = BlendState.AlphaBlend;
            this.blendAdditive = BlendState.Additive;
            this.blendModulate = BlendState.Modulate;
            this.blendScreen = BlendState.Screen;
        }

        /// <summary>
        /// Codes map as 0 opaque, 1 non-premultiplied alpha, 2 additive, 3 screen, 4 premultiplied
        /// alpha and 5 modulate. Any other value keeps the initial opaque state, so 9 behaves like
        /// 0.
        /// </summary>
        public void SetBlendingMode(int blending)
        {
            BlendState state = blendNone;

            switch (blending)
            {
                case 0: state = blendNone;
                    break;

                case 1: state = blendAlpha;
                    break;

                case 2: state = blendAdditive;
                    break;

                case 3: state = blendScreen;
                    break;

                case 4: state = blendPreMulAlpha;
                    break;

                case 5: state = blendModulate;
                    break;
            }

            device.BlendState = state;
        }

        public bool Wireframe
        {
            get { return wireframe; }

            set
            {
                wireframe = value;
                // The setter applies the state immediately and chooses only between the wireframe
                // and solid presets, never the scissor one.
                device.RasterizerState = wireframe ? wireframeState : solidState;
            }
        }

        public bool DebugHelp
        {
            get { return debugHelp; }

            set
            {
                debugHelp = value;
            }
        }

        /// <summary>
        /// Depth testing with LessEqual stays on in both presets; this toggles only whether depth
        /// is written.
        /// </summary>
        public void EnableDepthBuffer(bool enable)
        {
            device.DepthStencilState = enable ? depthWriteEnabledState
                : depthWriteDisabledState;
        }

        /// <summary>
        /// With Equal and writes off, only pixels whose depth matches the stored value pass, which
        /// allows drawing again over surfaces already laid down.
        /// </summary>
        public void DepthBufferEqual()
        {
            device.DepthStencilState = depthEqualState;
        }

        /// <summary>
        /// Wrap and Filter both write sampler slot 0 and replace each other. Both filter presets
        /// clamp, so a later Filter call drops an earlier Wrap(true).
        /// </summary>
        public void Wrap(bool wrap)
        {
            device.SamplerStates[0] = wrap ? wrapState :noWrapState;
        }

        public bool Filtering
        {
            get { return filtering; }
            // Setting the flag changes no device state by itself; it takes effect on the next
            // DrawIndexedPrimitives.
            set
            {
                filtering = value;
            }
        }

        private void Filter(bool filter)
        {
            device.SamplerStates[0] = filter ? filterState : noFilterState;
        }

        /// <summary>
        /// Only sampler slot 0 is captured, so changes made to other slots survive a restore.
        /// </summary>
        public void SaveRenderStates()
        {
            this.saveBlend = device.BlendState;
            this.saveDepth = device.DepthStencilState;
            this.saveRaster = device.RasterizerState;
            this.saveSampler = device.SamplerStates[0];
        }

        public void RestoreRenderStates()
        {
            device.BlendState = this.saveBlend;
            device.DepthStencilState = this.saveDepth;
            device.RasterizerState = this.saveRaster;
            device.SamplerStates[0] = this.saveSampler;
        }

        public void Clear(Color color)
        {
            // Clear the color and depth buffers in preparation for rendering.
            ClearOptions options = ClearOptions.Target | ClearOptions.DepthBuffer;
            // Depth is cleared to 1, the far end of the viewport depth range. The stencil value is
            // passed, but ClearOptions has no Stencil flag, so the stencil buffer is left
            // untouched.
            float depth = 1;
            int stencil = 128;
            device.Clear(options, color, depth, stencil);
        }

        public void ClearDepth()
        {
            // Clear the depth buffers in preparation for rendering.
            ClearOptions options = ClearOptions.DepthBuffer;
            float depth = 1;
            int stencil = 128;
            // Because ClearOptions lacks Target, the color argument has no effect here.
            device.Clear(options, Color.Pink, depth, stencil);
        }

        public void Present(Rectangle source, Rectangle destination, IntPtr handle)
        {
            device.Present(source, destination, handle);
        }

        public void Present()
        {
            device.Present();
        }

        public void SetRenderTarget(RenderTarget2D renderTarget)
        {
            device.SetRenderTarget(renderTarget);
        }

        public void SetRenderTexture(RenderTarget2D renderTarget)
        {
            device.SetRenderTexture(renderTarget);
        }

        public void SetViewport(int width, int height)
        {
            // Sizes are clamped to the initial device size, with the origin fixed at 0,0. Nothing
            // bounds them from below, so negative values pass through.
            width = System.Math.Min(width, deviceWidth);
            height = System.Math.Min(height, deviceHeight);

            Viewport vp = device.Viewport;
            vp.X = 0;
            vp.Y = 0;
            vp.Width = width;
            vp.Height = height;
            vp.MinDepth = 0.0F;
            vp.MaxDepth = 1.0F;
            device.Viewport = vp;
        }

        public void SetViewport(Rectangle rect)
        {
            Viewport vp = device.Viewport;
            vp.X = System.Math.Max(0, rect.X);
            vp.Y = System.Math.Max(0, rect.Y);
            // The rectangle counts its right and bottom edges as included, hence the +1. For
            // example, X=10 and Width=99 give 100 pixels. With X=750 and Width=99 on an 800-wide
            // device, the result is min(100, 50) = 50. A negative X is moved to 0, but the width
            // is not reduced to match.
            vp.Width = System.Math.Min(rect.Width + 1, deviceWidth - vp.X);
            vp.Height = System.Math.Min(rect.Height + 1, deviceHeight - vp.Y);
            vp.MinDepth = 0.0F;
            vp.MaxDepth = 1.0F;
            device.Viewport = vp;
        }

        /// <summary>
        /// Arguments are fractions of the device size, and the results are truncated. For example,
        /// x=0.5 and width=0.333 on an 800-wide device give X=400 and Width=266, since 266.4
        /// truncates to 266.
        /// </summary>
        public Rectangle ScreenRectangle(float x, float y, float width, float height)
        {
            Rectangle rect = Rectangle.Empty;
            rect.X = (int)(x * deviceWidth);
            rect.Y = (int)(y * deviceHeight);
            rect.Width = (int)(width * deviceWidth);
            rect.Height = (int)(height * deviceHeight);
            return rect;
        }

        public Rectangle SetViewportPercentage(float x, float y,
            float width,float height)
        {
            // Unlike the other overloads, this applies no clamping, and it returns the pixel
            // rectangle it set.
            Rectangle rect = this.ScreenRectangle(x, y, width, height);
            Viewport vp = device.Viewport;
            vp.X = rect.X;
            vp.Y = rect.Y;
            vp.Width = rect.Width;
            vp.Height = rect.Height;
            vp.MinDepth = 0.0F;
            vp.MaxDepth = 1.0F;
            device.Viewport = vp;
            return rect;
        }

        public void DrawUserPrimitives<T>(PrimitiveType type,
            T[] vertexData, int primitiveCount, Effect fx)
            where T : struct, IVertexComponents
        {
            // The effect is attached to the device, and the vertices are drawn once for each pass
            // of its current technique, starting at vertex offset 0.
            device.Fx = fx;

            foreach (EffectPass pass in fx.CurrentTechnique.Passes)
            {
                pass.Apply();

                device.DrawUserPrimitives(type, vertexData, 0, primitiveCount);
            }
        }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType type,
            T[] vertexData, int vertexCount, short[] indexData, int primitiveCount, Effect fx)
            where T : struct, IVertexComponents
        {
            device.Fx = fx;

            foreach (EffectPass pass in fx.CurrentTechnique.Passes)
            {
                pass.Apply();

                device.DrawUserIndexedPrimitives(type, vertexData, 0, vertexCount,
                    indexData, 0, primitiveCount);
            }
        }

        public void DrawQuad(UnityEngine.Vector3[] vertexPosition, UnityEngine.Vector2[] vertexUv, Effect fx)
        {
            // There is no pass loop here; the effect is only attached before the device draws the
            // quad.
            device.Fx = fx;
            device.DrawQuad(vertexPosition, vertexUv);
        }

        public void DrawQuads(UnityEngine.Vector3[] vertexPosition, UnityEngine.Vector2[] vertexUv, Effect fx, int quadCount)
        {
            device.Fx = fx;
            device.DrawQuads(vertexPosition, vertexUv, quadCount);
        }

        public void DrawIndexedQuads(UnityEngine.Vector3[] vertexPosition, UnityEngine.Vector2[] vertexUv, short[] indices, Effect fx, int quadCount)
        {
            device.Fx = fx;
            device.DrawIndexedQuads(vertexPosition, vertexUv, indices, quadCount);
        }

        public void DrawIndexedPrimitives(PrimitiveType type, VertexBuffer vertexBuffer,
            int vertexCount, IndexBuffer indexBuffer, int primitiveCount, Effect fx)
        {
            // Both buffers are bound before the effect is attached, and they stay bound afterwards
            // until UnsetBuffers runs.
            device.Indices = indexBuffer;
            device.SetVertexBuffer(vertexBuffer);
            device.Fx = fx;

            foreach (EffectPass pass in fx.CurrentTechnique.Passes)
            {
                pass.Apply();
                // The point sampler is set after each pass's Apply, so it is the sampler in force
                // for that draw call.
                if (!filtering) Filter(false);
                device.DrawIndexedPrimitives(type, 0, 0, vertexCount, 0, primitiveCount);
            }
            // This leaves slot 0 with the linear clamped preset, whatever sampler occupied it
            // before the draw.
            if (!filtering) Filter(true);
        }

        public void UnsetBuffers()
        {
            device.Indices = null;
            device.SetVertexBuffer(null);
        }

        public void AddEffect(string name, Effect fx)
        {
            // Registering a name that already exists replaces the stored effect.
            effects[name] = fx;
        }

        public Effect GetEffect(string name)
        {
            Effect fx;

            // An unregistered name leaves fx null, and that null is returned.
            effects.TryGetValue(name, out fx);
            return fx;
        }

        public void LoadDefaultEffects(ContentManager contentMgr)
        {
            foreach (string name in defaultShaders)
            {
                // Both default names get unlit, textured, opaque white BasicEffects with no
                // texture set yet.
                BasicEffect fx = new BasicEffect(device);
                fx.Alpha = 1.0f;
                fx.DiffuseColor = new Vector3(1.0f, 1, 1);
                fx.LightingEnabled = false;
                fx.TextureEnabled = true;
                fx.VertexColorEnabled = false;
                fx.Texture = null;
                AddEffect(name, fx);
            }

            DualTextureEffect dualFx = new DualTextureEffect(device);
            dualFx.Alpha = 1.0f;
            // The dual-texture default uses half-intensity diffuse color, unlike the full white of
            // the basic defaults.
            dualFx.DiffuseColor = new Vector3(0.5f);
            dualFx.VertexColorEnabled = false;
            dualFx.Texture = null;
            dualFx.Texture2 = null;
            AddEffect("DualTexture", dualFx);
        }

        public BasicEffect CreateBasicEffect(string name)
        {
            // The effect is registered unconfigured under the given name, replacing any earlier
            // effect with that name.
            BasicEffect fx = new BasicEffect(device);
            AddEffect(name, fx);
            return fx;
        }

        public DualTextureEffect CreateDualTextureEffect(string name)
        {
            DualTextureEffect fx = new DualTextureEffect(device);
            AddEffect(name, fx);
            return fx;
        }

        public void EnableLighting(bool enable)
        {
            // The lighting methods all act on the effect named TextureNoLight. If
            // LoadDefaultEffects or an equivalent registration has not run, the lookup returns
            // null and accessing fx throws NullReferenceException.
            BasicEffect fx = Instance.GetEffect("TextureNoLight") as BasicEffect;
            fx.LightingEnabled = enable;
        }


        public void EnableLight(int light, bool enable)
        {
            BasicEffect fx = Instance.GetEffect("TextureNoLight") as BasicEffect;
            switch (light)
            {
                case 0: fx.DirectionalLight0.Enabled = enable; break;
                case 1: fx.DirectionalLight1.Enabled = enable; break;
                case 2: fx.DirectionalLight2.Enabled = enable; break;
                // Only lights 0, 1 and 2 exist on the effect, so any other index is rejected.
                default: throw new Exception("invalid light index");
            }
        }

        public void SetAmbientLight(Vector3 ambient)
        {
            BasicEffect fx = Instance.GetEffect("TextureNoLight") as BasicEffect;
            fx.AmbientLightColor = ambient;
            // The ambient value is stored so that SetMaterialAmbient can scale it later.
            ambientLight = ambient;
        }

        public void SetMaterialAmbient(Vector3 ambient)
        {
            BasicEffect fx = Instance.GetEffect("TextureNoLight") as BasicEffect;
            // The product is componentwise: material (0.5,0.5,0.5) times light (0.4,0.2,1) gives
            // (0.2,0.1,0.5). This overwrites the effect's ambient color, so only a later
            // SetAmbientLight brings back the unscaled value.
            fx.AmbientLightColor = ambient * ambientLight;
        }

        public Texture2D LoadCompressedTexture(string name)
        {
            // This overload uses the content manager stored by Initialize.
            return LoadTexture(contentMgr, name);
        }

        public Texture2D LoadTexture(ContentManager contentMgr, string name)
        {
            Texture2D tex;

            textures.TryGetValue(name, out tex);

            // A cached texture is returned without touching the content manager. On a miss with a
            // null manager, the method returns null.
            if (tex == null && contentMgr != null)
            {
                tex = contentMgr.Load<Texture2D>(name);

                if (tex != null)
                {
                    textures[name] = tex;
                    // The cache key is also written to Name, so UnloadTexture can find the entry
                    // from the texture alone.
                    tex.Name = name;
                }
            }

            return tex;
        }

        public Texture2D LoadRawTexture(string name)
        {
            Texture2D tex;

            textures.TryGetValue(name, out tex);

            if (tex == null)
            {
                try
                {
                    // The path is the content root joined with the name, with backslashes turned
                    // into forward slashes. The resource must be a TextAsset holding encoded image
                    // bytes, and LoadImage resizes the 1x1 placeholder to fit the image.
                    string fileName = System.IO.Path.Combine(contentMgr.RootDirectory, name);

                    fileName = fileName.Replace("\\", "/");
                    UnityEngine.Object obj = UnityEngine.Resources.Load(fileName);
                    UnityEngine.TextAsset asset = obj as UnityEngine.TextAsset;

                    UnityEngine.Texture2D unityTex = new UnityEngine.Texture2D(1, 1);
                    unityTex.LoadImage(asset.bytes);

                    tex = (unityTex != null) ? new Texture2D(unityTex) : null;
                }
                catch (Exception)
                {
                    // Any failure, such as a missing asset making asset null, yields null. Null
                    // results are not cached, so a later call tries the load again.
                    tex = null;
                }

                if (tex != null)
                {
                    textures[name] = tex;
                    tex.Name = name;
                }
            }

            return tex;
        }

        public void UnloadTexture(Texture2D texture)
        {
            if (texture != null)
            {
                // The cache entry is removed by the texture's Name before disposal; a texture that
                // was never cached is simply disposed.
                textures.Remove(texture.Name);
                texture.Dispose();
            }
        }

        public void UnloadTexture(FlowerGarden.Texture texture)
        {
            if (texture != null)
            {
                // This unwraps the contained texture and follows the same removal and disposal
                // path.
                UnloadTexture(texture.XnaTexture);
            }
        }

        public SpriteFont LoadFont(string name)
        {
            return LoadFont(contentMgr, name);
        }

        public SpriteFont LoadFont(ContentManager contentMgr, string name)
        {
            SpriteFont f;

            fonts.TryGetValue(name, out f);

            if (f == null)
            {
                // Fonts are cached by name, and a successful load is stored so later calls skip
                // the content manager.
                f = contentMgr.Load<SpriteFont>(name);
                if (f != null)
                {
                    fonts[name] = f;
                }
            }

            if (f == null)
            {
                // A failed load returns a new empty font instead of null. That font is not cached,
                // so the next call tries loading again.
                f = new SpriteFont();
            }

            return f;
        }

        /// <summary>
        /// The callback receives the current pen position and the text inside the braces. It
        /// returns the offset to add to the pen, and the draw flag set to false means it should
        /// only measure.
        /// </summary>
        public delegate Vector2 DrawSpecialChr(Vector2 position, string chr, bool draw);

        // takes special code in '{}'
        public Vector2 DrawText(SpriteBatch sprite, SpriteFont font, string text, Vector2 position, Color color,
            bool draw, DrawSpecialChr drawSpecialChr)
        {
            // Plain runs and {code} spans alternate. For "Hi {x} yo", "Hi " is drawn and the pen
            // advances, then "x" goes to the callback, and " yo" is drawn last. Every '{' needs a
            // later '}'; otherwise IndexOf returns -1 and Substring throws. Without a callback,
            // codes are skipped with no advance. The returned pen position changes in Y only
            // through the callback.
            Vector2 draw_p = position;

            int i = 0;
            int m = text.IndexOf('{', i);
            while (i < text.Length)
            {
                // When no brace remains, the rest of the text is treated as one plain run.
                if (m < 0) m = text.Length;
                if (m > i)
                {
                    string snippet = text.Substring(i, m - i);
                    if (draw) sprite.DrawString(font, snippet, draw_p, color);
                    draw_p.X += font.MeasureString(snippet).X;
                    i = m;
                    if (i >= text.Length) break;
                }
                if (m == i)
                {
                    int n = text.IndexOf('}', m);
                    string snippet = text.Substring(m + 1, n - 1 - m);
                    if (drawSpecialChr != null)
                    {
                        draw_p += drawSpecialChr(draw_p, snippet, draw);
                    }
                    i = n + 1;
                    m = text.IndexOf('{', i);
                }
            }
            return draw_p;
        }

        public void DrawCenteredText(SpriteBatch sprite, SpriteFont font, string text,
            Vector2 position, Color color, DrawSpecialChr drawSpecialChr)
        {
            // The first pass only measures, and the second draws shifted right by half the space
            // left of the device width. With width 800, position.X 0 and text 300 wide, the end is
            // 300, the remainder 500, and drawing starts at 250.
            Vector2 textEnd = this.DrawText(sprite, font, text, position, color, false, drawSpecialChr);
            float remainingWidth = this.deviceWidth*1.0f - textEnd.X;
            this.DrawText(sprite, font, text, position + remainingWidth * 0.5f * Vector2.UnitX, color, true, drawSpecialChr);
        }

        public Vector2 DrawCenteredLine(SpriteBatch spriteBatch, SpriteFont font,
            string text, Vector2 position, Color color, bool draw, ref Rectangle textRect)
        {
            // The measured size is scaled by DeviceScale, matching the scale used in the
            // DrawString call below.
            Vector2 size = font.MeasureString(text) * DeviceScale;
            // textRect accumulates across calls: Width grows to the widest scaled line, and Height
            // grows to the lowest Y reached, which is an absolute coordinate.
            if (size.X > textRect.Width) textRect.Width = (int)size.X;
            // For example, on a 1600-wide device with scale 2, a 100x20 measurement becomes
            // 200x40. X is then 800 - 100 = 700, and the next line starts 36 pixels lower.
            position.X = (int)(Renderer.Instance.DeviceWidth / 2 - (size.X * 0.5f));
            if (draw) spriteBatch.DrawString(font, text, position, color,
                0, Vector2.Zero, DeviceScale, SpriteEffects.None, 0);
            position.Y += (int)(size.Y * 0.9f);

            if (position.Y > textRect.Height) textRect.Height = (int)position.Y;

            return position;
        }

        // returns the required height of the text
        public float DrawMultiLine(SpriteBatch spriteBatch, SpriteFont font,
            string text, Rectangle textRect, Color color)
        {
            // Wrapping is greedy. Each line starts with one word even if that word is too wide,
            // then takes following words while the joined string stays strictly narrower than the
            // rectangle. Splitting on single spaces turns repeated spaces into empty words.
            Vector2 position = new Vector2(textRect.X, textRect.Y);
            string[] words = text.Split(' ');
            for (int p = 0; p < words.Length; )
            {
                string line = words[p++];
                Vector2 size = font.MeasureString(line);

                while ((p < words.Length) && (size.X < textRect.Width))
                {
                    string try_line = line + ' ' + words[p];
                    Vector2 try_size = font.MeasureString(try_line);

                    if (try_size.X < textRect.Width)
                    {
                        line = try_line;
                        size = try_size;
                        p++;
                    }
                    else
                    {
                        break;
                    }
                }
                spriteBatch.DrawString(font, line, position, color);
                position.Y += size.Y;
            }
            // The returned height is the sum of all drawn line heights; lines are not clipped to
            // the rectangle's height.
            return position.Y - textRect.Y;
        }

        public List<string> BreakMultiLine(SpriteFont font, string text, float lineWidth)
        {
            List<string> lines = new List<string>();

            // A null text gives an empty list rather than an exception.
            if (text == null) return lines;

            // split on new lines
            string[] newLines = text.Split('\n');
            foreach (string newLine in newLines)
            {
                // split words
                string[] words = newLine.Split(' ');
                // break multi-word lines until too wide
                for (int p = 0; p < words.Length; )
                {
                    string line = words[p++];
                    Vector2 size = font.MeasureString(line);

                    while ((p < words.Length) && (size.X < lineWidth))
                    {
                        string try_line = line + ' ' + words[p];
                        Vector2 try_size = font.MeasureString(try_line);

                        if (try_size.X < lineWidth)
                        {
                            line = try_line;
                            size = try_size;
                            p++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    // Lines are returned instead of drawn, using the same greedy fit as
                    // DrawMultiLine but applied to each newline-separated paragraph.
                    lines.Add(line);
                }
            }
            return lines;
        }

        /// <summary>
        /// A maxLines value of -1 means no limit. Otherwise the method returns as soon as the list
        /// reaches maxLines, so a limit of 2 on three-line text returns the first two lines.
        /// </summary>
        public List<string> BreakMultiLineWrap(SpriteFont font, string text, float lineWidth, int maxLines)
        {
            List<string> lines = new List<string>();
            if (text == null) return lines;

            // split on new lines
            string[] newLines = text.Split('\n');
            foreach (string newLine in newLines)
            {
                // split words
                string[] words = newLine.Split(' ');
                // break multi-word lines until too wide or run out of words
                for (int p = 0; p < words.Length; )
                {
                    string line = words[p++];
                    Vector2 size = font.MeasureString(line);

                    // break line word into multiple lines
                    while (size.X >= lineWidth)
                    {
                        int chrsThatFit = font.ChrsThatFit(line, lineWidth);
                        lines.Add(line.Substring(0, chrsThatFit));
                        // The limit is checked after every piece so that a long word cannot push
                        // the list past maxLines.
                        if ((maxLines > -1) && (lines.Count >= maxLines)) return lines;
                        line = line.Substring(chrsThatFit);
                        size = font.MeasureString(line);
                    }

                    while ((p < words.Length) && (size.X < lineWidth))
                    {
                        string try_line = line + ' ' + words[p];
                        Vector2 try_size = font.MeasureString(try_line);

                        if (try_size.X < lineWidth)
                        {
                            line = try_line;
                            size = try_size;
                            p++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    lines.Add(line);
                    if ((maxLines > -1) && (lines.Count >= maxLines)) return lines;
                }
            }
            return lines;
        }
    }
}
