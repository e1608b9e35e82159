/*
 * Draws a potted plant and a fill-gauge button by building a GraphicsState per call, setting its
 * projection and object-to-view matrix, and issuing draws through GraphicsDevice while switching
 * lighting, material ambient and depth testing on the Renderer singleton. Render reuses one
 * GraphicsState across its part passes, so each pass overwrites transform, culling and color
 * before it draws. Gloss passes redraw a mesh additively with an equal depth test. SetUpLighting
 * sets the ambient light and a single directional light on the BasicEffect named "TextureNoLight".
 */
using Microsoft.Xna.Framework.Graphics;
using System;
using LanvaNor;
using Vector3 = Microsoft.Xna.Framework.Vector3;


namespace FlowerGarden
{
	public class PlantRenderer
	{
		/// <summary>
		/// Per-part draw switches that Render checks one by one; a default-constructed struct has
		/// every flag false, so nothing would draw.
		/// </summary>
		public struct Options
		{
			public bool m_renderStem;
			public bool m_renderPetals;
			public bool m_renderSepals;
			public bool m_renderBody;
			public bool m_renderHead;
			public bool m_renderLeaves;
			public bool m_renderGloss;
			/// <summary>
			/// The int argument is ignored; it gives the struct a constructor that turns every flag
			/// on.
			/// </summary>
			public Options(int parameterless)
			{
				m_renderStem = true;
				m_renderPetals = true;
				m_renderSepals = true;
				m_renderBody = true;
				m_renderHead = true;
				m_renderLeaves = true;
				m_renderGloss = true;
			}

			/// <summary>
			/// Has a single value, and the Type constructor ignores it.
			/// </summary>
			public enum Type
			{
				Default
			}

			/// <summary>
			/// Everything rendered, as the int constructor gives.
			/// </summary>
			public Options(Type type)
				: this(0)
			{
			}
		}

		public PlantRenderer()
		{
		}

		/// <summary>
		/// Mesh 0 is drawn lit with its own texture and is skipped when dirtOnly is set; mesh 1 is
		/// the dirt, textured from groundWaterState.
		/// </summary>
		public static void RenderPot(GraphicsDevice graphicsDevice, Mat4 modelToWorld, Mat4 worldToView, Mat4 projMatrix,
			float groundWaterState, Resources resources, bool dirtOnly)
		{
			CountedArray<Mesh> pot = resources.m_plantPot;

			// Both meshes share this transform: model to world, then world to view.
			GraphicsState state = new GraphicsState(0);
			state.m_proj = projMatrix;
			Mat4.Mat4Mul(out state.m_objToView, modelToWorld, worldToView);
			
			if (!dirtOnly)
			{
				Color ambientColor = new Color(0.7f, 0.7f, 0.7f, 1.0f);
				Renderer.Instance.SetMaterialAmbient(ambientColor.ToVector3());
				Color diffuseColor = new Color(1.2f, 1.2f, 1.2f, 1.0f);
				state.m_color = diffuseColor;
				// Lighting is on only for mesh 0 and is switched off straight after, so the dirt
				// and later draws are unlit.
				Renderer.Instance.EnableLighting(true);
				graphicsDevice.Render(PrimitiveType.TriangleList, pot[0].vb, pot[0].ib, pot[0].texture, state);
				Renderer.Instance.EnableLighting(false);
			}

			// Near zero, the dirt uses the normal texture alone and skips the blend.
			if (Math.Abs(groundWaterState) < 0.0001f)
			{
				graphicsDevice.Render(PrimitiveType.TriangleList, pot[1].vb, pot[1].ib, resources.m_potDirtNormal, state);
			}
			else
			{
				float t = 0.0f;
				Texture tex0 = null;
				Texture tex1 = null;
				// Negative values blend dry with normal dirt and positive values blend normal with
				// wet dirt. For example, -0.25 gives t = 0.75 and 0.6 gives t = 0.6. Just below
				// zero t is near 1 with normal as tex1, and just above zero t is near 0 with
				// normal as tex0. t stays in [0, 1] only for inputs in [-1, 1].
				if (groundWaterState < 0.0f)
				{
					t = 1.0f + groundWaterState;
					tex0 = resources.m_potDirtDry;
					tex1 = resources.m_potDirtNormal;
				}
				else
				{
					t = groundWaterState;
					tex0 = resources.m_potDirtNormal;
					tex1 = resources.m_potDirtWet;
				}
				graphicsDevice.Render(pot[1].vb, pot[1].ib, tex1, tex0, t, state);
			}
		}

		public static void RenderGreenThumb(Button button, float percentage, float glow, GraphicsDevice graphicsDevice,
			Resources resources)
		{
			float s = 1.0f / DeviceParams.ScreenScale *
			          DeviceParams.ScreenScaleMin; // so we can place relative to bottom of the image

			// render the glow bloom behind
			if (glow > 0.0001f)
			{
				// Centres the glow on the button by offsetting half the size difference. For
				// example, a 64-wide button with a 96-wide glow shifts it by -16·s.
				Rect glowRect = GuiElementsSrc.IconGlow;
				Vec2 gl = 0.5f * s * new Vec2(button.m_srcRect.Width - glowRect.Width, button.m_srcRect.Height - glowRect.Height);
				Vec2 glowPos = button.m_pos + gl;
				Rect glowDest = new Rect(glowPos.y, glowPos.y + s * (glowRect.bottom - glowRect.top),
					glowPos.x, glowPos.x + s * (glowRect.right - glowRect.left));
				// The glow argument replaces the alpha, so it alone sets the bloom strength.
				Color color = ColorUtils.PackedToColor(0xFF3AD03D);
				color.a = glow;
				ScreenSpaceRenderer.RenderQuad(glowDest, glowRect, resources.m_guiElements.texture, graphicsDevice,
					GraphicsState.BlendingType.PreMulAlpha, color);
			}

			// just render the bottom part
			Rect shadowDest = new Rect(button.m_pos.y - 1, button.m_pos.y - 1 + s * (button.m_srcRect.bottom - button.m_srcRect.top),
				button.m_pos.x + 1, button.m_pos.x + 1 + s * (button.m_srcRect.right - button.m_srcRect.left));
			// A black half-alpha copy of the button, shifted one unit up and right, is drawn
			// before the button so the button covers most of it.
			ScreenSpaceRenderer.RenderQuad(shadowDest, button.m_srcRect, resources.m_guiElements.texture, graphicsDevice,
				GraphicsState.BlendingType.PreMulAlpha, new Color(0.0f, 0.0f, 0.0f, 0.5f));

			ButtonUtils.RenderButton(button, graphicsDevice, resources);

			// The fill height in source pixels, truncated by the int cast. For example, percentage
			// 0.5 on a 60-high source gives yd = 30, so the bottom 30 source rows are drawn over a
			// height of 30·s from m_pos.y, tinted the same green as the glow.
			int yd = (int) (percentage * button.m_srcRect.Height);
			Rect srcRect2 = new Rect(button.m_srcRect.bottom - yd, button.m_srcRect.bottom, button.m_srcRect.left, button.m_srcRect.right);
			Rect destRect = new Rect(button.m_pos.y, button.m_pos.y + s * yd, button.m_pos.x, button.m_pos.x + s * (srcRect2.right - srcRect2.left));
			ScreenSpaceRenderer.RenderQuad(destRect, srcRect2, resources.m_guiElements.texture, graphicsDevice,
				GraphicsState.BlendingType.PreMulAlpha, ColorUtils.PackedToColor(0xFF3AD03D));
		}

		/// <summary>
		/// Returns at once for an inactive plant. Stem, leaves and petals use plant space; body and
		/// head use the flower transform.
		/// </summary>
		public static void Render(GraphicsDevice graphicsDevice, Mat4 plantToWorld, Mat4 worldToView, Mat4 projMatrix,
			PlantModel model, PlantSimulationState state, PlantInfo info, Texture sphericalMap, LightingInfo lighting,
			Options options)
		{
			if (!info.m_active)
			{
				return;
			}

			// This is the plant's coordinate system in view space
			Mat4 plantToView;
			Mat4.Mat4Mul(out plantToView, plantToWorld, worldToView);

			Mat4 flowerToView;
			// The flower transform is applied before plant-to-view, so flower meshes are authored
			// in flower space.
			Mat4.Mat4Mul(out flowerToView, model.m_flower.m_transform, plantToView);

			GraphicsState graphicsState = new GraphicsState(0);
			graphicsState.m_proj = projMatrix;

			if (options.m_renderStem)
			{
				graphicsState.m_objToView = plantToView;
				graphicsState.m_backFaceCullingOn = true;
				graphicsState.m_color = info.m_stemInfo.m_color;
				Renderer.Instance.SetMaterialAmbient(info.m_stemInfo.m_color.ToVector3());
				Color ambientColor = info.m_stemInfo.m_color;
				ambientColor.r *= 0.80f;
				ambientColor.g *= 0.80f;
				ambientColor.b *= 0.80f;
				Renderer.Instance.EnableLighting(true);
				graphicsDevice.Render(PrimitiveType.TriangleList, model.m_stem.m_mesh.vb, model.m_stem.m_mesh.ib, graphicsState);
				Renderer.Instance.EnableLighting(false);
			}

			// Culling is off so both leaf faces show. Inner and outer colors are scaled by the
			// scene ambient color.
			if (options.m_renderLeaves)
			{
				graphicsState.m_objToView = plantToView;
				graphicsState.m_backFaceCullingOn = false;
				graphicsState.m_color = info.m_foliageInfo.m_leafInfo.m_colorInner * lighting.m_ambient;
				graphicsState.m_envColor = info.m_foliageInfo.m_leafInfo.m_colorOuter * lighting.m_ambient;
				graphicsDevice.Render(PrimitiveType.TriangleList, model.m_leaves.m_mesh.vb, model.m_leaves.m_mesh.ib,
					model.m_leaves.m_mesh.texture, graphicsState);
				// Resets envColor so passes that don't set it don't inherit the leaf outer color.
				graphicsState.m_envColor = Color.White;

				// Redraws the leaf mesh additively with a gloss map and the spherical map, tinted
				// by the gloss amount as gray. The equal depth test limits it to pixels the first
				// pass wrote at the same depth.
				if (options.m_renderGloss)
				{
					graphicsState.m_blending = GraphicsState.BlendingType.Additive;
					// This Render overload takes no GraphicsState, so the blending is applied to
					// the device first.
					graphicsDevice.SetState(graphicsState);
					float e = info.m_foliageInfo.m_leafInfo.m_gloss;
					Color color = new Color(e, e, e, e);
					Renderer.Instance.DepthBufferEqual();
					graphicsDevice.Render(PrimitiveType.TriangleList, model.m_leaves.m_mesh.vb, model.m_leaves.m_mesh.ib,
						model.m_leaves.m_glossMap, sphericalMap, color);
					// Blending is cleared because graphicsState is reused by the passes that
					// follow.
					graphicsState.m_blending = GraphicsState.BlendingType.None;
					Renderer.Instance.EnableDepthBuffer(true);
				}
			}

			FlowerModel flower = model.m_flower;

			if (options.m_renderBody)
			{
				graphicsState.m_objToView = flowerToView;
				graphicsState.m_backFaceCullingOn = true;
				graphicsState.m_color = info.m_bodyInfo.m_color;
				FlowerBodyModel body = flower.m_body;
				Renderer.Instance.EnableLighting(true);
				graphicsDevice.Render(PrimitiveType.TriangleList, body.m_mesh.vb, body.m_mesh.ib, graphicsState);
				Renderer.Instance.EnableLighting(false);
			}

			if (options.m_renderHead)
			{
				graphicsState.m_objToView = flowerToView;
				graphicsState.m_backFaceCullingOn = true;
				graphicsState.m_color = info.m_headInfo.m_color;
				FlowerBodyModel head = flower.m_head;
				// The material ambient is 1.4 times the head color, so it can exceed 1 per
				// channel.
				Color ambientColor = info.m_headInfo.m_color;
				ambientColor.r *= 1.4f;
				ambientColor.g *= 1.4f;
				ambientColor.b *= 1.4f;
				Renderer.Instance.SetMaterialAmbient(ambientColor.ToVector3());
				Color diffuseColor = info.m_headInfo.m_color;
				diffuseColor.r *= 0.30f;
				diffuseColor.g *= 0.30f;
				diffuseColor.b *= 0.30f;
				Renderer.Instance.EnableLighting(true);
				graphicsDevice.Render(PrimitiveType.TriangleList, head.m_mesh.vb, head.m_mesh.ib, graphicsState);
				Renderer.Instance.EnableLighting(false);
			}

			// Petals draw in plant space, not flower space, with the same two-color and gloss
			// scheme as the leaves.
			if (options.m_renderPetals)
			{
				graphicsState.m_objToView = plantToView;
				graphicsState.m_backFaceCullingOn = false;
				graphicsState.m_color = info.m_petalInfo.m_colorInner * lighting.m_ambient;
				graphicsState.m_envColor = info.m_petalInfo.m_colorOuter * lighting.m_ambient;
				PetalsModel petals = flower.m_petals;
				graphicsDevice.Render(PrimitiveType.TriangleList, petals.m_mesh.vb, petals.m_mesh.ib, petals.m_mesh.texture,
					graphicsState);

				if (options.m_renderGloss)
				{
					graphicsState.m_blending = GraphicsState.BlendingType.Additive;					
					graphicsDevice.SetState(graphicsState);
					float e = info.m_petalInfo.m_gloss;
					Color color = new Color(e, e, e, e);
					Renderer.Instance.DepthBufferEqual();
					graphicsDevice.Render(PrimitiveType.TriangleList, petals.m_mesh.vb, petals.m_mesh.ib, petals.m_glossMap, 
						sphericalMap, color);					
					graphicsState.m_blending = GraphicsState.BlendingType.None;
					Renderer.Instance.EnableDepthBuffer(true);					
				}
			}

			// Sepals draw without a texture, using only the inner color times ambient.
			if (options.m_renderSepals)
			{
				graphicsState.m_objToView = plantToView;
				graphicsState.m_backFaceCullingOn = false;
				graphicsState.m_color = info.m_sepalInfo.m_colorInner * lighting.m_ambient;
				PetalsModel sepals = flower.m_sepals;
				graphicsDevice.Render(PrimitiveType.TriangleList, sepals.m_mesh.vb, sepals.m_mesh.ib, graphicsState);
			}
		}

		/// <summary>
		/// Sets the ambient light to 60% of lighting.m_ambient on both the Renderer and the effect,
		/// enables only directional light 0 with no specular or emissive term, and takes the
		/// diffuse color from lighting.m_directional.
		/// </summary>
		public static void SetUpLighting(LightingInfo lighting)
		{
			Color ambient = new Color(0.6f*lighting.m_ambient.r, 0.6f*lighting.m_ambient.g, 0.6f*lighting.m_ambient.b, 1.0f);

			Renderer.Instance.SetAmbientLight(ambient.ToVector3());

			BasicEffect effect = Renderer.Instance.GetEffect("TextureNoLight") as BasicEffect;
			effect.LightingEnabled = true;
			effect.AmbientLightColor = ambient.ToVector3();
			effect.EmissiveColor = Vector3.Zero;

			effect.DirectionalLight1.Enabled = false;
			effect.DirectionalLight2.Enabled = false;

			// (1, 0.5, -1) has length 1.5, so it normalizes to about (0.667, 0.333, -0.667).
			Vector3 lightDir = new Vector3(1.0f, 0.5f, -1.0f);
			lightDir.Normalize();

			effect.DirectionalLight0.Enabled = true;
			effect.DirectionalLight0.Direction = lightDir;
			effect.DirectionalLight0.DiffuseColor = new Vector3(lighting.m_directional.r,
				lighting.m_directional.g, lighting.m_directional.b);
			effect.DirectionalLight0.SpecularColor = Vector3.Zero;
		}
	}
}
