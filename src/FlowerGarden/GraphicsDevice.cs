/*
 * Thin wrapper that forwards viewport, clear, render-state and draw calls to the LanvaNor.Renderer
 * singleton. SetState copies a GraphicsState's matrices, diffuse color, depth and blending into
 * the renderer, and keeps its own copies for the Projection and ModelView properties. Each Render
 * overload fetches a named effect from the renderer, fills it from that state, computes the
 * triangle count from the index buffer and issues an indexed draw. The last dual-texture overload
 * does not call SetState, so it draws with whatever matrices and alpha the renderer holds from an
 * earlier call.
 */
using System;
using UnityEngine;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using PrimitiveType = Microsoft.Xna.Framework.Graphics.PrimitiveType;


namespace FlowerGarden
{
	public class GraphicsDevice
	{
		// Interal members
		Rect m_viewport;
		
		// Matrices
		Mat4 projection;
		/// <summary>
		/// Copies of the matrices from the last SetState; the renderer holds the XNA forms that are
		/// used for drawing.
		/// </summary>
		Mat4 modelView;
		
		public GraphicsDevice()
		{
			
		}
		
		public Mat4 Projection
		{
			get{ return projection; }
		}
		
		public Mat4 ModelView
		{
			get{ return modelView; }
		}
		
		public Rect GetViewport()
		{
			return m_viewport;
		}
		
		public void SetViewport(Rect viewport)
		{
      m_viewport = viewport;
      // The float edges and size of the rectangle are truncated to int for the XNA rectangle.
      Microsoft.Xna.Framework.Rectangle xnaView = 
        new Microsoft.Xna.Framework.Rectangle((int)m_viewport.left, (int)m_viewport.top,
                                              (int)m_viewport.Width, (int)m_viewport.Height);
      LanvaNor.Renderer.Instance.SetViewport(xnaView);
		}
		
		public void Clear(Microsoft.Xna.Framework.Color color)
		{
		  LanvaNor.Renderer.Instance.Clear(color);
		}
		
		public void ClearDepth()
		{
		  LanvaNor.Renderer.Instance.ClearDepth();
		}
		
		public void SetState(GraphicsState state)
		{
			projection = state.m_proj;
			modelView = state.m_objToView;
			
			LanvaNor.Renderer.Instance.Projection = state.m_proj.ToXnaMatrix();
			LanvaNor.Renderer.Instance.ModelView = state.m_objToView.ToXnaMatrix();
			// The Render overloads later read their alpha back from this diffuse color.
			LanvaNor.Renderer.Instance.DiffuseColor = state.m_color.ToXnaColor();
		
			// Depth and blending are applied after the matrices and color, so an unknown blending
			// value throws only after the earlier fields are already set.
			SetDepthMask(state.m_depthTestOn);
			SetBlendingMode(state.m_blending);
		}

		public void SetDepthMask(bool enable)
		{
			LanvaNor.Renderer.Instance.EnableDepthBuffer(enable);
		}
		
		private void SetBlendingMode(GraphicsState.BlendingType blending)
		{
		  // The listed members are passed on as their integer values; any other enum value throws.
		  switch(blending) {
		  case GraphicsState.BlendingType.None:
		  case GraphicsState.BlendingType.Alpha:
		  case GraphicsState.BlendingType.Additive:
		  case GraphicsState.BlendingType.Screen:
		  case GraphicsState.BlendingType.PreMulAlpha:
		  case GraphicsState.BlendingType.Modulate:
		    LanvaNor.Renderer.Instance.SetBlendingMode((int)blending);
        break;
      default:
        throw new Exception("Unknown blending type: " + blending.ToString());
		  }
		}
		
		public float GetScale()
		{
			// Returns a fixed scale of 1, whatever the viewport is.
			return 1.0f;
		}
		
		// Draw
		public void Render(PrimitiveType type, VertexBuffer vb, IndexBuffer ib, GraphicsState state)
		{
			// Untextured draw from hardware buffers: the texture is cleared, so TextureEnabled is
			// false and only the diffuse color tints the triangles.
			SetState(state);
			// Set up effect/material
			BasicEffect effect = LanvaNor.Renderer.Instance.GetEffect("TextureNoLight") as BasicEffect;
			effect.Texture = null;
			effect.TextureEnabled = (effect.Texture != null);
			effect.DiffuseColor = state.m_color.ToVector3();
			effect.Alpha = LanvaNor.Renderer.Instance.DiffuseColor.A/255.0f;
			
			effect.Projection = LanvaNor.Renderer.Instance.Projection;
			// View stays identity because the model-view matrix already maps object space to view
			// space and goes into World.
			effect.View = Microsoft.Xna.Framework.Matrix.Identity; 
      effect.World = LanvaNor.Renderer.Instance.ModelView;
			
			effect.EnvColor = state.m_envColor.ToVector4();
			
     int primitiveCount = 0; 
			switch(type) {
        case PrimitiveType.TriangleList:
          // Only triangle lists are supported; for example, 36 indices give 12 triangles, and
          // fewer than 3 indices skip the draw.
          primitiveCount = ib.m_count/3;
          break;
			  default:
			    throw new Exception("unsupported PrimitiveType");
			}
			
      if(primitiveCount < 1)
        return;
			LanvaNor.Renderer.Instance.DrawIndexedPrimitives(
        type,
        vb.m_xnaVB, 
        vb.m_count, 
        ib.m_xnaIB, 
        primitiveCount,
		    effect);
		}

		/// <summary>
		/// Blends two textures by factor t through the dual-texture effect, always drawing a
		/// triangle list with no primitive-type check.
		/// </summary>
		public void Render(VertexBuffer vb, IndexBuffer ib, Texture texture0, Texture texture1, float t, GraphicsState state)
		{
			SetState(state);
			DualTextureEffect effect = LanvaNor.Renderer.Instance.GetEffect("DualTexture") as DualTextureEffect;
			effect.Texture = texture0.XnaTexture;
			effect.Texture2 = texture1.XnaTexture;
			effect.TextureFactor = t;
			effect.DiffuseColor = state.m_color.ToVector3();
			effect.Alpha = LanvaNor.Renderer.Instance.DiffuseColor.A/255.0f;
			
			effect.Projection = LanvaNor.Renderer.Instance.Projection;
			effect.View = Microsoft.Xna.Framework.Matrix.Identity; 
			effect.World = LanvaNor.Renderer.Instance.ModelView;
			
			int primitiveCount = ib.m_count/3;
      if(primitiveCount < 1)
        return;
			LanvaNor.Renderer.Instance.DrawIndexedPrimitives(
        PrimitiveType.TriangleList,
        vb.m_xnaVB, 
        vb.m_count, 
        ib.m_xnaIB, 
        primitiveCount,
		    effect);
		}
		
		/// <summary>
		/// Same as the untextured overload, but draws from the CPU-side arrays, so vb.m_data must
		/// be a VertexType[] or the cast throws.
		/// </summary>
		public void Render<VertexType>(PrimitiveType type, VertexBuffer vb, IndexBuffer ib, GraphicsState state) where VertexType : struct, IVertexComponents
		{
			SetState(state);
			// Set up effect/material
			BasicEffect effect = LanvaNor.Renderer.Instance.GetEffect("TextureNoLight") as BasicEffect;
			effect.Texture = null;
			effect.TextureEnabled = (effect.Texture != null);
			effect.DiffuseColor = state.m_color.ToVector3();
			effect.Alpha = LanvaNor.Renderer.Instance.DiffuseColor.A/255.0f;
			
			effect.Projection = LanvaNor.Renderer.Instance.Projection;
			effect.View = Microsoft.Xna.Framework.Matrix.Identity; 
      effect.World = LanvaNor.Renderer.Instance.ModelView;
			
			effect.EnvColor = state.m_envColor.ToVector4();
			
			int primitiveCount = 0; 
			switch(type) {
        case PrimitiveType.TriangleList:
          primitiveCount = ib.m_count/3;
          break;
			  default:
			    throw new Exception("unsupported PrimitiveType");
			}
			
      if(primitiveCount < 1)
        return;
			LanvaNor.Renderer.Instance.DrawUserIndexedPrimitives<VertexType>(
        type,
        (VertexType[])vb.m_data, 
        vb.m_count, 
        ib.m_data, 
        primitiveCount,
		    effect);
		}

		// Texture
		public void Render(PrimitiveType type, VertexBuffer vb, IndexBuffer ib, Texture texture, GraphicsState state)
		{
			SetState(state);
			BasicEffect effect = LanvaNor.Renderer.Instance.GetEffect("TextureNoLight") as BasicEffect;
			// A texture whose XnaTexture is null turns texturing off for this draw.
			effect.Texture = texture.XnaTexture;
			effect.TextureEnabled = (effect.Texture != null);
			effect.DiffuseColor = state.m_color.ToVector3();
			effect.Alpha = LanvaNor.Renderer.Instance.DiffuseColor.A/255.0f;
			
			effect.Projection = LanvaNor.Renderer.Instance.Projection;
			effect.View = Microsoft.Xna.Framework.Matrix.Identity; 
      effect.World = LanvaNor.Renderer.Instance.ModelView;
			
			effect.EnvColor = state.m_envColor.ToVector4();
			
		  int primitiveCount = 0; 
			switch(type) {
        case PrimitiveType.TriangleList:
          primitiveCount = ib.m_count/3;
          break;
			  default:
			    throw new Exception("unsupported PrimitiveType");
			}
			
      if(primitiveCount < 1)
        return;
      LanvaNor.Renderer.Instance.DrawIndexedPrimitives(
        type,
        vb.m_xnaVB, 
        vb.m_count, 
        ib.m_xnaIB, 
        primitiveCount,
		    effect);
		}
		
		/// <summary>
		/// Does not call SetState: projection, world and alpha come from whatever the renderer last
		/// received, and color only sets the diffuse tint.
		/// </summary>
		public void Render(PrimitiveType type, VertexBuffer vb, IndexBuffer ib, Texture texture, Texture texture1, Color color)
		{
			DualTextureEffect effect = LanvaNor.Renderer.Instance.GetEffect("DualTexture") as DualTextureEffect;
			effect.Texture = texture.XnaTexture;
			effect.Texture2 = texture1.XnaTexture;
			effect.DiffuseColor = color.ToVector3() ;
			effect.Alpha = LanvaNor.Renderer.Instance.DiffuseColor.A/255.0f;
			
			effect.Projection = LanvaNor.Renderer.Instance.Projection;
			effect.View = Microsoft.Xna.Framework.Matrix.Identity; 
			effect.World = LanvaNor.Renderer.Instance.ModelView;
			
      int primitiveCount = 0; 
			switch(type) {
        case PrimitiveType.TriangleList:
          primitiveCount = ib.m_count/3;
          break;
			  default:
			    throw new Exception("unsupported PrimitiveType");
			}
			
      if(primitiveCount < 1)
        return;
			LanvaNor.Renderer.Instance.DrawIndexedPrimitives(
        type,
        vb.m_xnaVB, 
        vb.m_count, 
        ib.m_xnaIB, 
        primitiveCount,
		    effect);
		}
	}
}
