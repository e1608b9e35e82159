/*
 * Keeps a graphics device for line drawing through ILineDrawer, but DrawLine and Render have empty
 * bodies, so calls through this type draw nothing.
 */
namespace FlowerGarden
{
    using MGGraphicsDevice = Microsoft.Xna.Framework.Graphics.GraphicsDevice;
    using MGEffect = Microsoft.Xna.Framework.Graphics.Effect;
    using MGBasicEffect = Microsoft.Xna.Framework.Graphics.BasicEffect;
    using MGVertexDeclaration = Microsoft.Xna.Framework.Graphics.VertexDeclaration;
    using MGVertexBuffer = Microsoft.Xna.Framework.Graphics.VertexBuffer;
    using MGVertexPositionColor = Microsoft.Xna.Framework.Graphics.VertexPositionColor;
    using MGVertexElement = Microsoft.Xna.Framework.Graphics.VertexElement;


    internal class PrimitiveRenderer : NonCopyable, ILineDrawer
    {
        GraphicsDevice m_device;
        VertexBuffer m_vertexBuffer;
        byte[] m_vertexBufferData;
        
        public PrimitiveRenderer(GraphicsDevice device)
        {
            m_device = device;
        }

        /// <summary>
        /// The finalizer only clears the byte-array reference; the device and vertex buffer fields
        /// are left as they are.
        /// </summary>
        ~PrimitiveRenderer()
        {
            m_vertexBufferData = null;
        }

        public virtual void DrawLine(Vec4 startPos, Vec4 endPos, Color color)
        {
        }

        public void Render(Mat4 worldToView, Mat4 projMatrix)
        {
        }
    }
}
