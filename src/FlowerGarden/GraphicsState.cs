using UnityEngine;

namespace FlowerGarden
{
	public struct GraphicsState
	{
		// State
		public Mat4 m_objToView;
		public Mat4 m_proj;
		public Color m_color; // Diffuse
		public Color m_envColor;
		 
		// Some render states
		public bool m_backFaceCullingOn;
		public bool m_depthTestOn;
		
		// How do we go about blending?
		public BlendingType m_blending;
		
		public enum BlendingType
		{
		  None,
		  Alpha,
		  Additive,
    Screen,
    PreMulAlpha,
    Modulate
    }
    
		/// <summary>
		/// The int argument is ignored and only allows a constructor on a struct. Defaults are
		/// identity matrices, white colors, culling and depth test on, and no blending.
		/// </summary>
		public GraphicsState(int parameterless)
		{
			m_objToView = Mat4.Identity;
			m_proj = Mat4.Identity;
			m_color = Color.White;
			m_envColor = Color.White;
			m_backFaceCullingOn = true;
			m_depthTestOn = true;
			m_blending = BlendingType.None;
		}

		public enum Type
		{
			Default
		}

		/// <summary>
		/// The default state, as the int constructor gives.
		/// </summary>
		public GraphicsState(Type type)
			: this(0)
		{
		}
	}
}
