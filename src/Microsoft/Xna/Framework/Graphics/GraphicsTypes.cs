/*
 * Gives the XNA-style layer its graphics helper types on top of the engine: plain state holders,
 * an effect technique with one pass, a SpriteBatch that turns textures and text into quads, an
 * XML-described SpriteFont and a Texture2D over an engine texture. SpriteBatch.Begin sets render
 * state and a screen-space projection on LanvaNor.Renderer. Draw, DrawString and AddDrawString
 * then fill position and UV arrays for FlowerGarden.PrimitiveDrawUtils.DrawQuadsInternal.
 * SpriteFont.MeasureChar writes glyph UVs straight into the batch's UV array, so both must use one
 * corner order.
 */
using System;
using System.Collections.Generic;
namespace Microsoft.Xna.Framework.Graphics {
    
    /// <summary>
    /// Depth settings stored under their XNA names; the type itself talks to no engine state.
    /// </summary>
    public class DepthStencilState {
        public DepthStencilState() {
        }

        public bool DepthBufferEnable { get; set; }

        public CompareFunction DepthBufferFunction { get; set; }

        public bool DepthBufferWriteEnable { get; set; }
    }

    /// <summary>
    /// Every effect starts with its own technique holding one pass, so XNA-style loops over
    /// CurrentTechnique.Passes run their body once.
    /// </summary>
    public class Effect {
        EffectTechnique currentTechnique = new EffectTechnique();

        public Effect() {
        }

        public EffectTechnique CurrentTechnique {
            get { return currentTechnique; }
            set { currentTechnique = value; }
        }
    }

    public class EffectPass {
        public EffectPass() {
        }

        /// <summary>
        /// Does nothing because the device reads the effect's settings when a draw is queued,
        /// leaving a pass no work to do.
        /// </summary>
        public void Apply() {
        }
    }

    public sealed class EffectTechnique {
        List<EffectPass> passes;

        public EffectTechnique() {
            var passes = new List<EffectPass>(1);
            passes.Add(new EffectPass());
            this.passes = passes;
        }

        public List<EffectPass> Passes {
            get { return passes; }
        }
    }

    public class SamplerState {
        public SamplerState() {
        }

        public TextureAddressMode AddressU { get; set; }

        public TextureAddressMode AddressV { get; set; }

        public TextureFilter Filter { get; set; }
    }

    public class SpriteBatch {
        /// <summary>
        /// Capacity in characters of one draw. DrawString cuts text at this length, and
        /// AddDrawString stops queuing once the arrays are full.
        /// </summary>
        public const int MaxChrs = 512;
        /// <summary>
        /// Each quad has four corners of x, y, z. The z slots are never written and stay 0 from the
        /// array's creation, and corners go top-left, top-right, bottom-left, bottom-right.
        /// </summary>
        const int quadCoords = 3 * 4;
        /// <summary>
        /// Two UV floats per corner and four corners per quad, written by SpriteFont.MeasureChar in
        /// the same corner order as the positions.
        /// </summary>
        const int quadUvs = 2 * 4;
        GraphicsDevice graphicsDevice;
        float[] coords = new float[MaxChrs * quadCoords];
        float[] customUvs = new float[MaxChrs * quadUvs];
        /// <summary>
        /// Quads AddDrawString has queued but not yet drawn. This is both the write offset into
        /// coords and customUvs and the quad count handed to DrawQuadsInternal.
        /// </summary>
        int currentChr = 0;
        /// <summary>
        /// Colour of the queued quads, compared with the next AddDrawString colour to decide
        /// whether those quads must be drawn first.
        /// </summary>
        Color queuedColor;
        int maxNbChrs;

        public SpriteBatch(GraphicsDevice graphicsDevice) {
            this.graphicsDevice = graphicsDevice;
        }

        internal void Begin() {
            var device = graphicsDevice.FGDevice;
            FlowerGarden.Rect viewport = device.GetViewport();
            Begin(viewport);
        }

        /// <summary>
        /// Sets 2D state for everything drawn afterwards: no back-face culling, no depth test,
        /// alpha blending and an identity model-view.
        /// </summary>
        internal void Begin(FlowerGarden.Rect viewport) {
            var device = graphicsDevice.FGDevice;
            var gfxState = new FlowerGarden.GraphicsState(0);
            gfxState.m_backFaceCullingOn = false;
            gfxState.m_depthTestOn = false;
            gfxState.m_blending = FlowerGarden.GraphicsState.BlendingType.Alpha;
            device.SetState(gfxState);

            // Divides the viewport by the device scale so sprite coordinates are in unscaled
            // units: with scale 2 and a viewport 960 wide, the projection spans 0 to 480.
            float coeff = 1f / device.GetScale();
            LanvaNor.Renderer.Instance.Projection = FlowerGarden.ScreenSpaceRenderer.glOrthof(viewport.left * coeff, viewport.right * coeff, viewport.top * coeff, viewport.bottom * coeff, 0f, 1f);
            LanvaNor.Renderer.Instance.ModelView = Matrix.Identity;
        }

        /// <summary>
        /// Has nothing to draw. Draw and DrawString issue their quads at once, and quads queued by
        /// AddDrawString wait for RenderStrings.
        /// </summary>
        internal void End() {
        }

        internal void Draw(Texture2D texture2D, Rectangle destination, Color color) {
            // One quad over the destination showing the whole texture, corners in the order
            // DrawString uses.
            LanvaNor.Renderer.Instance.DiffuseColor = color;
            // Positions are in the units Begin's projection sets up, with z left at 0.
            float[] pos = { destination.X, destination.Y, 0f, destination.X + destination.Width, destination.Y, 0f,
                destination.X, destination.Y + destination.Height, 0f, destination.X + destination.Width, destination.Y + destination.Height, 0f };
            // Covers the whole texture, 0 to 1 on both axes, listed in the same corner order as
            // the positions.
            float[] uvs = { 0f, 0f, 1f, 0f, 0f, 1f, 1f, 1f };
            FlowerGarden.PrimitiveDrawUtils.DrawQuadsInternal(pos, uvs, texture2D, 1);
        }

        internal void DrawString(SpriteFont font, string text, Vector2 position, 
            Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) {
            DrawStringInternal(font, text, position, color, rotation, origin, scale, effects, layerDepth);
        }

        internal void DrawString(SpriteFont font, string text, Vector2 position, 
            Color color) {
            DrawStringInternal(font, text, position, color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Draws the number in decimal, like DrawString with its text.
        /// </summary>
        internal void DrawInt32(SpriteFont font, int value, Vector2 position, Color color) {
            // Invariant culture keeps the digits and minus sign the same whatever the device
            // locale is.
            DrawStringInternal(font, value.ToString(System.Globalization.CultureInfo.InvariantCulture), position, color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }

        void DrawStringInternal(SpriteFont font, string text, Vector2 position,
            Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) {
            // A font built with the parameterless constructor has no atlas and draws nothing.
            if (font.Texture == null) {
                return;
            }

            // One colour tints the whole string through the renderer's diffuse colour, set before
            // the quads are issued.
            LanvaNor.Renderer.Instance.DiffuseColor = color;
            Vector2 currentPosition = position;
            // Characters past MaxChrs are not drawn, and an empty string passes zero quads to
            // DrawQuadsInternal.
            int nbChars = Math.Min(text.Length, MaxChrs);

            float cosAngle = 1f;
            float sinAngle = 0f;
            // The cosine and sine of the negated angle, used in the transposed form below, turn
            // each corner by +rotation about position. With rotation π/2, a corner at offset (10,
            // 0) lands at (0, 10).
            if (rotation != 0f) {
                cosAngle = (float)Math.Cos(-rotation);
                sinAngle = (float)Math.Sin(-rotation);
            }

            for (int i = 0; i < nbChars; i++) {
                int currentDrawChrCoords = quadCoords * i;
                char chr = text[i];
                // MeasureChar writes this glyph's UVs into slot i and returns its size already
                // multiplied by the font's own scale. The scale argument then multiplies it again.
                var measure = font.MeasureChar(chr, customUvs, i * quadUvs);
                measure *= scale;
                // Unrotated text writes axis-aligned corners directly, setting only x and y of
                // each corner.
                if (rotation == 0f) {
                    coords[currentDrawChrCoords] = currentPosition.X;
                    coords[currentDrawChrCoords + 1] = currentPosition.Y;
                    coords[currentDrawChrCoords + 3] = currentPosition.X + measure.X;
                    coords[currentDrawChrCoords + 4] = currentPosition.Y;
                    coords[currentDrawChrCoords + 6] = currentPosition.X;
                    coords[currentDrawChrCoords + 7] = currentPosition.Y + measure.Y;
                    coords[currentDrawChrCoords + 9] = currentPosition.X + measure.X;
                    coords[currentDrawChrCoords + 10] = currentPosition.Y + measure.Y;
                } else {
                    // Offsets are taken relative to position, so the whole string turns about its
                    // start point rather than each glyph about its own corner.
                    float x0 = currentPosition.X - position.X;
                    float x1 = currentPosition.X - position.X + measure.X;
                    float y0 = currentPosition.Y - position.Y;
                    float y1 = currentPosition.Y - position.Y + measure.Y;

                    coords[currentDrawChrCoords] = cosAngle * x0 + sinAngle * y0 + position.X;
                    coords[currentDrawChrCoords + 1] = -sinAngle * x0 + cosAngle * y0 + position.Y;
                    coords[currentDrawChrCoords + 3] = cosAngle * x1 + sinAngle * y0 + position.X;
                    coords[currentDrawChrCoords + 4] = -sinAngle * x1 + cosAngle * y0 + position.Y;
                    coords[currentDrawChrCoords + 6] = cosAngle * x0 + sinAngle * y1 + position.X;
                    coords[currentDrawChrCoords + 7] = -sinAngle * x0 + cosAngle * y1 + position.Y;
                    coords[currentDrawChrCoords + 9] = cosAngle * x1 + sinAngle * y1 + position.X;
                    coords[currentDrawChrCoords + 10] = -sinAngle * x1 + cosAngle * y1 + position.Y;
                }
                // Advances along x only, so the string is laid out on a single line with no line
                // breaks.
                currentPosition.X += measure.X;
            }

            FlowerGarden.PrimitiveDrawUtils.DrawQuadsInternal(coords, customUvs, font.Texture, nbChars);
        }

        internal void AddDrawString(SpriteFont font, string text, Vector2 position,
            Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) {
            if (font.Texture == null) {
                return;
            }

            // One DrawQuadsInternal call uses a single diffuse colour, so quads of different
            // colours cannot share one draw.
            if (currentChr > 0 && !color.Equals(queuedColor)) {
                LanvaNor.Renderer.Instance.DiffuseColor = queuedColor;
                FlowerGarden.PrimitiveDrawUtils.DrawQuadsInternal(coords, customUvs, font.Texture, currentChr);
                currentChr = 0;
            }
            queuedColor = color;
            LanvaNor.Renderer.Instance.DiffuseColor = color;
            Vector2 currentPosition = position;
            // Only the room left in the arrays is filled: with 500 quads queued, a 20-character
            // string adds 12 and drops the rest.
            int nbChars = Math.Min(text.Length, MaxChrs - currentChr);

            float cosAngle = 1f;
            float sinAngle = 0f;
            if (rotation != 0f) {
                cosAngle = (float)Math.Cos(-rotation);
                sinAngle = (float)Math.Sin(-rotation);
            }

            for (int i = 0; i < nbChars; i++) {
                // Writes after the quads already queued, at offset currentChr in both arrays.
                int currentDrawChrCoords = quadCoords * (i + currentChr);
                char chr = text[i];
                var measure = font.MeasureChar(chr, customUvs, (i + currentChr) * quadUvs);
                measure *= scale;
                if (rotation == 0f) {
                    coords[currentDrawChrCoords] = currentPosition.X;
                    coords[currentDrawChrCoords + 1] = currentPosition.Y;
                    coords[currentDrawChrCoords + 3] = currentPosition.X + measure.X;
                    coords[currentDrawChrCoords + 4] = currentPosition.Y;
                    coords[currentDrawChrCoords + 6] = currentPosition.X;
                    coords[currentDrawChrCoords + 7] = currentPosition.Y + measure.Y;
                    coords[currentDrawChrCoords + 9] = currentPosition.X + measure.X;
                    coords[currentDrawChrCoords + 10] = currentPosition.Y + measure.Y;
                } else {
                    float x0 = currentPosition.X - position.X;
                    float x1 = currentPosition.X - position.X + measure.X;
                    float y0 = currentPosition.Y - position.Y;
                    float y1 = currentPosition.Y - position.Y + measure.Y;

                    coords[currentDrawChrCoords] = cosAngle * x0 + sinAngle * y0 + position.X;
                    coords[currentDrawChrCoords + 1] = -sinAngle * x0 + cosAngle * y0 + position.Y;
                    coords[currentDrawChrCoords + 3] = cosAngle * x1 + sinAngle * y0 + position.X;
                    coords[currentDrawChrCoords + 4] = -sinAngle * x1 + cosAngle * y0 + position.Y;
                    coords[currentDrawChrCoords + 6] = cosAngle * x0 + sinAngle * y1 + position.X;
                    coords[currentDrawChrCoords + 7] = -sinAngle * x0 + cosAngle * y1 + position.Y;
                    coords[currentDrawChrCoords + 9] = cosAngle * x1 + sinAngle * y1 + position.X;
                    coords[currentDrawChrCoords + 10] = -sinAngle * x1 + cosAngle * y1 + position.Y;
                }
                currentPosition.X += measure.X;
            }
            // The running count is the offset the next AddDrawString writes at and the quad count
            // RenderStrings draws; RenderStrings resets it, and so does a change of colour, which
            // first draws the quads already queued in the previous colour.
            currentChr += nbChars;
        }

        /// <summary>
        /// Draws every queued quad with this font's texture and the renderer's current diffuse
        /// colour, which the last AddDrawString set, then empties the queue.
        /// </summary>
        internal void RenderStrings(SpriteFont font) {
            FlowerGarden.PrimitiveDrawUtils.DrawQuadsInternal(coords, customUvs, font.Texture, currentChr);
            currentChr = 0;
        }
    }

    public class SpriteFont : IDisposable {
        /// <summary>
        /// Glyph table size. The glyph for code c sits at slot c minus firstChar.
        /// </summary>
        const int MAX_CHAR = 256;
        int firstChar = 0;
        int lastChar = 0;
        int textureWidth = 0;
        int textureHeight = 0;
        Vector2 measure;
        /// <summary>
        /// Multiplies every glyph width and height the font reports.
        /// </summary>
        float scale = 1f;
        CharInfo[] charInfo = new CharInfo[MAX_CHAR];
        Texture2D texture = null;

        public SpriteFont() {
        }

        /// <summary>
        /// Reads only the first font element. A document without one gives a font with no texture,
        /// which SpriteBatch draws nothing with and MeasureString measures as zero.
        /// </summary>
        public SpriteFont(System.Xml.XmlDocument doc) {
            var nodeList = doc.GetElementsByTagName("font");
            if (nodeList.Count > 0) {
                ReadXml(nodeList[0]);
            }
        }

        public Texture2D Texture {
            get {
                return texture;
            }
        }

        public void Dispose() {
        }

        /// <summary>
        /// Missing attributes fall back to codes 32 to 127, scale 1 and a 1024 by 512 atlas. The
        /// atlas size serves only to turn glyph pixel positions into UVs.
        /// </summary>
        void ReadXml(System.Xml.XmlNode xmlNode) {
            var textureAttr = xmlNode.Attributes["texture"];
            var textureName = (textureAttr != null) ? textureAttr.Value : null;

            var firstCharAttr = xmlNode.Attributes["firstchar"];
            firstChar = (firstCharAttr != null) ? int.Parse(firstCharAttr.Value) : (int)' ';

            var lastCharAttr = xmlNode.Attributes["lastchar"];
            lastChar = (lastCharAttr != null) ? int.Parse(lastCharAttr.Value) : (int)'\x007f';

            var scaleAttr = xmlNode.Attributes["scale"];
            scale = (scaleAttr != null) ? float.Parse(scaleAttr.Value) : 1f;

            var widthAttr = xmlNode.Attributes["width"];
            textureWidth = (widthAttr != null) ? int.Parse(widthAttr.Value) : 1024;

            var heightAttr = xmlNode.Attributes["height"];
            textureHeight = (heightAttr != null) ? int.Parse(heightAttr.Value) : 512;

            // A font whose atlas cannot be loaded throws, unlike ContentManager, which returns
            // null for missing content.
            texture = LanvaNor.Renderer.Instance.LoadCompressedTexture(textureName);
            if (texture == null) {
                throw new Exception("cannot find texture: " + textureName);
            }

            // Child elements other than char are skipped, and a later char with the same code
            // replaces an earlier one.
            for (var explorer = xmlNode.FirstChild; explorer != null; explorer = explorer.NextSibling) {
                string name = explorer.Name;
                if (name == "char") {
                    ReadChar(explorer);
                }
            }
        }

        void ReadChar(System.Xml.XmlNode xmlNode) {
            var asciiAttr = xmlNode.Attributes["ascii"];
            int ascii = (asciiAttr != null) ? int.Parse(asciiAttr.Value) : -1;

            var xAttr = xmlNode.Attributes["x"];
            int x = (xAttr != null) ? int.Parse(xAttr.Value) : 0;

            var yAttr = xmlNode.Attributes["y"];
            int y = (yAttr != null) ? int.Parse(yAttr.Value) : 0;

            var widthAttr = xmlNode.Attributes["width"];
            int width = (widthAttr != null) ? int.Parse(widthAttr.Value) : 0;
            
            var heightAttr = xmlNode.Attributes["height"];
            int height = (heightAttr != null) ? int.Parse(heightAttr.Value) : 0;

            // Codes outside firstChar..lastChar are dropped. So is a char without an ascii
            // attribute (code -1) when firstChar is not negative.
            if (ascii >= firstChar && ascii <= lastChar) {
                var index = ascii - firstChar;
                charInfo[index] = new CharInfo(x, y, width, height);
            }
        }

        int ValidCharIndex(char chr) {
            int index = (int)chr;
            // Code 8364 is moved to code 256 before the range check. With firstChar 32 it reads
            // slot 224, which a char element fills only if lastChar reaches 256.
            if (index == 8364) {
                index = MAX_CHAR;
            }
            // Any other code below firstChar or beyond the table is drawn and measured as a space.
            if (index < firstChar || (index - firstChar) >= MAX_CHAR) {
                index = 32; // space
            }
            index -= firstChar;
            return index;
        }

        /// <summary>
        /// Sums glyph widths, takes the tallest glyph and applies the font scale: widths 10 and 12,
        /// heights 20 and 18 and scale 0.5 give (11, 10).
        /// </summary>
        public Vector2 MeasureString(string text) {
            if(texture == null || text == null) {
                return Vector2.Zero;
            }
            float x = 0f;
            float y = 0f;
            for (int i = 0; i < text.Length; i++) {
                var index = ValidCharIndex(text[i]);
                x += charInfo[index].width;
                y = Math.Max(y, charInfo[index].height);
            }
            measure.X = x * scale;
            measure.Y = y * scale;
            return measure;
        }

        /// <summary>
        /// uvs may be null to measure only. Pixel positions become 0..1 coordinates: a glyph at x
        /// 64, width 32, on a 1024-wide atlas gives u0 0.0625 and u1 0.09375.
        /// </summary>
        public Vector2 MeasureChar(char chr, float[] uvs, int startIndex) {
            var index = ValidCharIndex(chr);
            if (uvs != null) {
                float u0 = (float)charInfo[index].x / textureWidth;
                float v0 = (float)charInfo[index].y / textureHeight;
                float u1 = (float)(charInfo[index].x + charInfo[index].width) / textureWidth;
                float v1 = (float)(charInfo[index].y + charInfo[index].height) / textureHeight;
                // Corners follow the order SpriteBatch writes positions in: top-left, top-right,
                // bottom-left, bottom-right.
                uvs[startIndex] = u0;
                uvs[startIndex + 1] = v0;
                uvs[startIndex + 2] = u1;
                uvs[startIndex + 3] = v0;
                uvs[startIndex + 4] = u0;
                uvs[startIndex + 5] = v1;
                uvs[startIndex + 6] = u1;
                uvs[startIndex + 7] = v1;
            }
            measure.X = charInfo[index].width;
            measure.Y = charInfo[index].height;
            measure.X *= scale;
            measure.Y *= scale;
            return measure;
        }

        /// <summary>
        /// Counts the leading characters whose running scaled width stays below lineWidth; the
        /// character that reaches or passes it is left out. With glyphs 10 wide, scale 1 and
        /// lineWidth 25, the third character brings the sum to 30, so the result is 2. With
        /// lineWidth 20 it is 1, because reaching the width exactly already stops the count.
        /// </summary>
        public int ChrsThatFit(string text, float lineWidth) {
            if (texture == null || text == null) {
                return 0;
            }
            float x = 0f;
            for (int i = 0; i < text.Length; i++) {
                var index = ValidCharIndex(text[i]);
                x += charInfo[index].width*scale;
                if (x >= lineWidth) {
                    return i;
                }
            }
            return text.Length;
        }
    }

    public class Texture2D : IDisposable {
        public Texture2D() {
        }

        /// <summary>
        /// Wraps an existing engine texture, as ContentManager does for loaded textures.
        /// </summary>
        public Texture2D(UnityEngine.Texture2D unityTexture) {
            UnityTexture = unityTexture;
        }

        /// <summary>
        /// Creates an ARGB32 engine texture, clears every pixel to transparent black and uploads it
        /// with Apply.
        /// </summary>
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat format) {
            var unityFormat = UnityEngine.TextureFormat.ARGB32;
            UnityTexture = new UnityEngine.Texture2D(width, height, unityFormat, mipMap);
            var unityColors = new UnityEngine.Color[width * height];
            for (int i = 0; i < (width * height); i++) {
                unityColors[i] = new UnityEngine.Color(0, 0, 0, 0);
            }
            UnityTexture.SetPixels(unityColors);
            UnityTexture.Apply();
        }

        public UnityEngine.Texture2D UnityTexture { get; set; }
        public string Name { get; set; }
        public int Width { get { return UnityTexture.width; } }

        public int Height { get { return UnityTexture.height; } }

        /// <summary>
        /// Drops the engine texture and asks the engine to unload assets nothing references.
        /// ContentManager.Load then sees the null UnityTexture and reads the texture anew.
        /// </summary>
        public void Dispose() {
            if (UnityTexture != null) {
                UnityTexture = null;
                UnityEngine.Resources.UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// Gives raw 8-bit pixels in the engine's order, which SetData uploads again after changes.
        /// </summary>
        public UnityEngine.Color32[] GetData() {
            return UnityTexture.GetPixels32();
        }

        public void SetData(UnityEngine.Color32[] data) {
            UnityTexture.SetPixels32(data);
            UnityTexture.Apply();
        }

        /// <summary>
        /// Converts each engine float colour through the clamping Color constructor, so 0.5 becomes
        /// 128. data must hold at least as many entries as the texture has pixels.
        /// </summary>
        public void GetData<T>(T[] data) where T: struct, ISetColor {
            var unityColors = UnityTexture.GetPixels();
            for (int i = 0; i < unityColors.Length; i++) {
                var unityColor = unityColors[i];
                Color color = new Color(unityColor.r, unityColor.g, unityColor.b, unityColor.a);
                data[i].SetColor(color);
            }
        }

        public void GetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount) where T: struct, ISetColor {
            // No rectangle means the whole texture at the given mip level. Pixels are written to
            // data from startIndex onward, one per pixel of the rectangle.
            var rectangle = rect.HasValue ? rect.Value : new Rectangle(0, 0, UnityTexture.width, UnityTexture.height);
            var unityColors = UnityTexture.GetPixels(rectangle.X, rectangle.Y, rectangle.Width,
                rectangle.Height, level);
            for (int i = 0; i < unityColors.Length; i++) {
                var unityColor = unityColors[i];
                Color color = new Color(unityColor.r, unityColor.g, unityColor.b, unityColor.a);
                data[startIndex + i].SetColor(color);
            }
        }

        public void SetData<T>(T[] data) where T: struct, IGetColor {
            var unityColors = new UnityEngine.Color[data.Length];
            for (int i = 0; i < data.Length; i++) {
                var color = data[i].GetColor();
                // Bytes become 0..1 floats, so 128 becomes about 0.502.
                unityColors[i] = new UnityEngine.Color(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
            }
            UnityTexture.SetPixels(unityColors);
            UnityTexture.Apply();
        }

        /// <summary>
        /// Takes elementCount colours from startIndex, writes them at the front of a pixel array
        /// sized to data.Length and uploads that whole array.
        /// </summary>
        public void SetData<T>(T[] data, int startIndex, int elementCount) where T: struct, IGetColor {
            var unityColors = new UnityEngine.Color[data.Length]; 
            for (int i = 0; i < elementCount; i++) {
                var color = data[startIndex + i].GetColor();
                unityColors[i] = new UnityEngine.Color(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
            }
            UnityTexture.SetPixels(unityColors);
            UnityTexture.Apply();
        }
    }

    /// <summary>
    /// Describes a vertex layout. The constructor taking only elements leaves the stride at 0.
    /// </summary>
    public class VertexDeclaration {
        int vertexStride;
        VertexElement[] elements;

        public VertexDeclaration(params VertexElement[] elements) {
            this.elements = elements;
        }

        public VertexDeclaration(int vertexStride, params VertexElement[] elements) {
            this.elements = elements;
            this.vertexStride = vertexStride;
        }

        public int VertexStride { get { return vertexStride; } }

        /// <summary>
        /// Returns the stored array itself, so changes made through it change the declaration.
        /// </summary>
        public VertexElement[] GetVertexElements() {
            return elements;
        }
    }
}
