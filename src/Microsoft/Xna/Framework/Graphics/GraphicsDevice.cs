/*
 * Adapts an XNA-style graphics device to Unity: draw methods do not render immediately but turn
 * each draw into a DrawMeshCall placed on a DrawQueue. Most draw methods take a pooled mesh from
 * the queue and fill its vertices, UVs and triangles. They read matrices, colors and textures from
 * the current Fx effect, pick a MaterialID from the effect type, the BlendState, the
 * DepthStencilState and the flag properties, and enqueue the result. Whether meshes come from and
 * go to the screen queue or the render-target queue depends on the current renderTarget, which
 * SetRenderTarget and SetRenderTexture change. Callers set Fx and the states, and for
 * DrawIndexedPrimitives also the vertex buffer and Indices, before drawing.
 */
using System;
using LanvaNor;

using Sys = System;

using Ei = FlowerGarden;
using Ui = UnityEngine;

namespace Microsoft.Xna.Framework.Graphics
{
	/// <summary>
	/// Holds the render state that later draw calls read: the effect, the blend and depth states,
	/// the index buffer, the vertex buffer and the current render target.
	/// </summary>
	public class GraphicsDevice
	{
		/// <summary>
		/// Created together with the device and handed out unchanged through FGDevice.
		/// </summary>
		private Ei.GraphicsDevice fgDevice = new Ei.GraphicsDevice();
		/// <param name="drawQueue">Draw queue.</param>
		public GraphicsDevice(DrawQueue drawQueue)
		{
			// DrawQueue supplies the pooled meshes and receives the finished draw calls.
			DrawQueue = drawQueue;
			// Taken once from Ui.Screen at construction; it changes only when a caller assigns
			// Viewport.
			Viewport = new Viewport(0, 0, Ui.Screen.width, Ui.Screen.height);

			// The scene must contain a GameObject named "RT Camera", since GameObject.Find returns
			// null otherwise and the constructor then throws. The camera is disabled so that it
			// draws only when SetRenderTarget or SetRenderTexture call Render on it.
			rtCamera = Ui.GameObject.Find("RT Camera").camera;
			rtCamera.enabled = false;

			// Fills quadsIndices once, so DrawQuads can copy index ranges without rebuilding them
			// on each call.
			BuildQuadsIndices();
		}
		public DrawQueue DrawQueue { get; set; }
		public Viewport Viewport { get; set; }

		public Ei.GraphicsDevice FGDevice
		{
			get { return fgDevice; }
		}

		private void BuildQuadsIndices()
		{
			// Repeats the six-index quad pattern for 512 quads, shifting each quad by four
			// vertices: quad 1 becomes 4,6,7,4,7,5, and the last slot written is 511*6+5 = 3071.
			for (int i = 0; i < 512; ++i)
			{
				for (int j = 0; j < 6; ++j)
				{
					quadsIndices[i * 6 + j] = quadIndices[j] + i * 4;
				}
			}
		}

		/// <param name="color">Color.</param>
		internal void Clear(Color color)
		{
		}

		/// <param name="options">Options.</param>
		/// <param name="color">Color.</param>
		/// <param name="depth">Depth.</param>
		/// <param name="stencil">Stencil.</param>
		internal void Clear(ClearOptions options, Color color, float depth, int stencil)
		{
		}

		/// <param name="sourceRectangle">Source rectangle.</param>
		/// <param name="destinationRectangle">Destination rectangle.</param>
		/// <param name="overrideWindowHandle">Override window handle.</param>
		internal void Present(Sys.Nullable<Rectangle> sourceRectangle, Sys.Nullable<Rectangle> destinationRectangle, Sys.IntPtr overrideWindowHandle)
		{
		}

		internal void Present()
		{
		}

		/// <param name="vertexBuffer">Vertex buffer.</param>
		public void SetVertexBuffer(VertexBuffer vertexBuffer)
		{
			// Stored for DrawIndexedPrimitives, which reads its attribute arrays and MaterialID;
			// the DrawUser methods build their own buffer and ignore this one.
			this.vertexBuffer = vertexBuffer;
		}

		private VertexBuffer vertexBuffer;

		#region RT関係

		private RenderTarget2D renderTarget;
		private Ui.Camera rtCamera;

		public void SetRenderTarget(RenderTarget2D renderTarget)
		{
			// Setting the same target again does nothing, so no extra camera render happens.
			if(this.renderTarget == renderTarget)
			{
				return;
			}
			else if(this.renderTarget != null)
			{
				// Leaving a non-null target, whether for another target or for null, first renders
				// the RT camera; switching away from null renders nothing.
				rtCamera.Render();
			}

			this.renderTarget = renderTarget;
		}


		/// <summary>
		/// Like SetRenderTarget, but when leaving a non-null target it copies the RT camera's image
		/// into that target's Texture2D, so later draws that sample the target's texture see the
		/// rendered result.
		/// </summary>
		public void SetRenderTexture(RenderTarget2D newRT)
		{
			if(renderTarget == newRT)
			{
				return;
			}

			if(renderTarget != null)
			{
				// A temporary RenderTexture sized to the target, with a 24-bit depth buffer; it is
				// released at the end of this block.
				var tmp = Ui.RenderTexture.GetTemporary(renderTarget.Width, renderTarget.Height, 24);
				tmp.Create();

				rtCamera.targetTexture = tmp;

				var tX2d = renderTarget.UnityTexture;
				Ui.Rect rect = new Ui.Rect(0, 0, tX2d.width, tX2d.height);
				// Limiting the camera to the texture's size keeps the render inside the area that
				// ReadPixels copies.
				rtCamera.pixelRect = rect;

				rtCamera.Render();

				// ReadPixels reads from the active RenderTexture, so the camera's target must be
				// made active first; Apply then uploads the copied pixels to the GPU texture.
				Ui.RenderTexture.active = rtCamera.targetTexture;
				tX2d.ReadPixels(rect, 0, 0, false);
				tX2d.Apply();

				// The camera target and the active texture are cleared before release, so neither
				// still points at the returned temporary texture.
				rtCamera.targetTexture = null;
				Ui.RenderTexture.active = null;
				Ui.RenderTexture.ReleaseTemporary(tmp);
			}

			renderTarget = newRT;
		}
		#endregion

		/// <summary>
		/// 関数名で分かるように、インデックス付きPrimitiveを描画します
		/// </summary>
		/// <param name="primitiveType">Primitive type.</param>
		/// <param name="baseVertex">Base vertex.</param>
		/// <param name="minVertexIndex">Minimum vertex index.</param>
		/// <param name="numVertices">Number vertices.</param>
		/// <param name="startIndex">Start index.</param>
		/// <param name="primitiveCount">Primitive count.</param>
		public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount)
		{
			// GetMesh picks the screen pool or the render-target pool by renderTarget; a null mesh
			// skips the draw silently.
			Ui.Mesh mesh = GetMesh();
			if(mesh == null) return;
			// Cleanup the mesh

			mesh.triangles = null;
			// Populate with new vertex-attributes: the numVertices vertices from baseVertex +
			// minVertexIndex. The queue hands out emptied meshes, so attributes missing from the
			// buffer stay empty.
			int firstVertex = baseVertex + minVertexIndex;
			if(vertexBuffer.VertexPosition != null) mesh.vertices = Part(vertexBuffer.VertexPosition, firstVertex, numVertices);
			if(vertexBuffer.VertexNormal != null) mesh.normals = Part(vertexBuffer.VertexNormal, firstVertex, numVertices);
			if(vertexBuffer.VertexTexCoord0 != null) mesh.uv = Part(vertexBuffer.VertexTexCoord0, firstVertex, numVertices);
			if(vertexBuffer.VertexTexCoord1 != null) mesh.uv1 = Part(vertexBuffer.VertexTexCoord1, firstVertex, numVertices);
			if(vertexBuffer.VertexColor != null) mesh.colors32 = Part(vertexBuffer.VertexColor, firstVertex, numVertices);

			// Triangles are cleared first and assigned last because the engine checks indices
			// against the current vertex count; old indices could exceed a smaller new vertex
			// array. primitiveCount triangles are read from startIndex, made relative to the
			// first vertex taken.
			int[] triangles = new int[primitiveCount * 3];
			// Example: minVertexIndex 4, numVertices 4 and indices 4,6,7 become 0,2,3, matching
			// the four vertices that Part copied from position baseVertex+4.
			for(int i = 0; i < triangles.Length; ++i)
				triangles[i] = Indices.Indices[startIndex + i] - minVertexIndex;
			mesh.triangles = triangles;

			// Effectの切り分けに入る
			if (Fx is DualTextureEffect)
			{
				// For the dual-texture effect the second UV set decides the material:
				// DualForeground when the buffer has VertexTexCoord1, else DualBackground. The env
				// color is all zero and the lighting is the default value.
				DualTextureEffect Fx = this.Fx as DualTextureEffect;
				Ui.Matrix4x4 world      = Fx.World.ToUnity();
				Ui.Matrix4x4 Projection = Fx.Projection.ToUnity();
				Ui.Color diffuseColor   = new Ui.Color(Fx.DiffuseColor.X, Fx.DiffuseColor.Y, Fx.DiffuseColor.Z, Fx.Alpha);
				Ui.Color envColor       = new Ui.Color();


				MaterialID matId        = (vertexBuffer.VertexTexCoord1 != null) ? MaterialID.DualForeground : MaterialID.DualBackground;
				var mainTex             = Fx.Texture != null ? Fx.Texture.UnityTexture : null;
				var subTex              = Fx.Texture2 != null ? Fx.Texture2.UnityTexture : null;
				float textureFactor     = Fx.TextureFactor;
				DrawMeshData drawMeshData = new DrawMeshData(
					mesh,
					world,
					Projection,
					mainTex,
					subTex,
					textureFactor,
					matId,
					diffuseColor,
					envColor,
					default(LightingData));
				var call = new DrawMeshCall(drawMeshData);
				EnqueueMesh(call);
			}
			else
			{
				// Any other effect is read as a BasicEffect, and the material comes from the
				// vertex buffer rather than from the device states.
				BasicEffect basicEffect = Fx as BasicEffect;
				Ui.Matrix4x4 world = basicEffect.World.ToUnity();
				Ui.Matrix4x4 Projection = basicEffect.Projection.ToUnity();
				Ui.Color diffuseColor = new Ui.Color(basicEffect.DiffuseColor.X, basicEffect.DiffuseColor.Y, basicEffect.DiffuseColor.Z, basicEffect.Alpha);
				Ui.Color envColor = new Ui.Color(basicEffect.EnvColor.X, basicEffect.EnvColor.Y, basicEffect.EnvColor.Z, basicEffect.EnvColor.W);
				MaterialID matId = vertexBuffer.MaterialID;

				var tx2d = basicEffect.Texture != null ? basicEffect.Texture.UnityTexture : null;


				LightingData lightingData = new LightingData(basicEffect);
				DrawMeshData drawMeshData = new DrawMeshData(
					mesh,
					world,
					Projection,
					tx2d,
					null,
					0f,
					matId,
					diffuseColor,
					envColor,
					lightingData);
				var call = new DrawMeshCall(drawMeshData);
				EnqueueMesh(call);
			}
		}

		/// <summary>
		/// Wraps the caller's vertex array in a new vertex buffer from Renderer.Instance on each
		/// call, then draws with indices read from indexData starting at indexOffset. The whole
		/// vertex array goes into the mesh, the indices are used as given, and the material comes
		/// from the created buffer's MaterialID.
		/// </summary>
		public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices, short[] indexData, int indexOffset, int primitiveCount) where T : struct, IVertexComponents
		{
			// 加工してないローの3点指定のやつは、VertexBuffer経由になる
			VertexBuffer vertexBuffer = Renderer.Instance.CreateVertexBuffer<T>(vertexData.Length);
			vertexBuffer.SetData<T>(vertexData);

			// Cleanup the mesh
			Ui.Mesh mesh = GetMesh();
			if(mesh == null) return;

			mesh.triangles = null;

			// Populate with new vertex-attributes
			if(vertexBuffer.VertexPosition != null) mesh.vertices = vertexBuffer.VertexPosition;
			if(vertexBuffer.VertexNormal != null) mesh.normals = vertexBuffer.VertexNormal;
			if(vertexBuffer.VertexTexCoord0 != null) mesh.uv = vertexBuffer.VertexTexCoord0;
			if(vertexBuffer.VertexColor != null) mesh.colors32 = vertexBuffer.VertexColor;

			int indexCount = primitiveCount * 3;

			// Populate with triangles
			int[] triangles = new int[indexCount];
			// Short indices widen to int; primitiveCount 2 with indexOffset 6 reads indexData[6]
			// through indexData[11].
			for(int i = 0; i < indexCount; ++i)
			{
				triangles[i] = indexData[indexOffset + i];
			}
			mesh.triangles = triangles;

			// エフェクトを再現して送信

			BasicEffect Fx = this.Fx as BasicEffect;
			Ui.Matrix4x4 world = Fx.World.ToUnity();
			Ui.Matrix4x4 Projection = Fx.Projection.ToUnity();
			Ui.Color diffuseColor = new Ui.Color(Fx.DiffuseColor.X, Fx.DiffuseColor.Y, Fx.DiffuseColor.Z, Fx.Alpha);
			Ui.Color envColor = new Ui.Color(Fx.EnvColor.X, Fx.EnvColor.Y, Fx.EnvColor.Z, Fx.EnvColor.W);
			MaterialID matId = vertexBuffer.MaterialID;
			var tx2d = Fx.Texture != null ? Fx.Texture.UnityTexture : null;
			LightingData lightingData = new LightingData(Fx);
			DrawMeshData drawMeshData = new DrawMeshData(
				mesh,
				world,
				Projection,
				tx2d,
				null,
				0f,
				matId,
				diffuseColor,
				envColor,
				lightingData);
			var call = new DrawMeshCall(drawMeshData);
			EnqueueMesh(call);
		}

		/// <summary>
		/// Unlike the other draw methods, it builds a fresh dynamic Unity mesh instead of taking
		/// one from the queue. The triangle list is written as the fixed quad pattern 0,2,3 and
		/// 0,3,1 over the first four vertices.
		/// </summary>
		public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct, IVertexComponents
		{
			VertexBuffer vertexBuffer = LanvaNor.Renderer.Instance.CreateVertexBuffer<T>(vertexData.Length);
			vertexBuffer.SetData<T>(vertexData);

			Ui.Mesh mesh = new Ui.Mesh();
			mesh.MarkDynamic();

			// Populate with new vertex-attributes
			if(vertexBuffer.VertexPosition != null) mesh.vertices = vertexBuffer.VertexPosition;
			if(vertexBuffer.VertexNormal != null) mesh.normals = vertexBuffer.VertexNormal;
			if(vertexBuffer.VertexTexCoord0 != null) mesh.uv = vertexBuffer.VertexTexCoord0;

			// Populate with triangles
			int[] triangles = new int[primitiveCount * 3];
			// These six entries form the two triangles of a quad laid out as vertices 0..3; with
			// primitiveCount 2 they fill the array exactly.
			triangles[0] = 0;
			triangles[1] = 2;
			triangles[2] = 3;
			triangles[3] = 0;
			triangles[4] = 3;
			triangles[5] = 1;

			mesh.triangles = triangles;

			BasicEffect Fx = this.Fx as BasicEffect;
			Ui.Matrix4x4 world = Fx.World.ToUnity();
			Ui.Matrix4x4 Projection = Fx.Projection.ToUnity();
			Ui.Color diffuseColor = new Ui.Color(Fx.DiffuseColor.X, Fx.DiffuseColor.Y, Fx.DiffuseColor.Z, Fx.Alpha);
			Ui.Color envColor = new Ui.Color(Fx.EnvColor.X, Fx.EnvColor.Y, Fx.EnvColor.Z, Fx.EnvColor.W);
			var tx2d = Fx.Texture != null ? Fx.Texture.UnityTexture : null;

			// GraphicsDeviceで保持してるBlendStateと、命令に沿ってMaterialを作る
			MaterialID matId = MaterialID.Default;
			// Each later check overrides an earlier one, so a blend-state match wins over disabled
			// depth writes: AlphaBlend with depth writes off ends as AlphaBlend, not DefaultZOff.
			if(!DepthStencilState.DepthBufferWriteEnable)
				matId = MaterialID.DefaultZOff;
			if(BlendState == BlendState.Modulate)
				matId = MaterialID.Shadows;
			if(BlendState == BlendState.AlphaBlend)
				matId = MaterialID.AlphaBlend;
			if(BlendState == BlendState.NonPremultiplied)
				matId = MaterialID.NonPremultiplied;

			LightingData lightingData = new LightingData(Fx);

			DrawMeshData drawMeshData = new DrawMeshData(
				mesh,
				world,
				Projection,
				tx2d,
				null,
				0f,
				matId,
				diffuseColor,
				envColor,
				lightingData);
			var call = new DrawMeshCall(drawMeshData);
			EnqueueMesh(call);
		}
		/// <summary>
		/// Draws one quad of four vertices with the shared six-index pattern; the material comes
		/// from the effect type, the states, whether a texture is present, and the AlphaTesting and
		/// IsTagInfo flags.
		/// </summary>
		public void DrawQuad(Ui.Vector3[] vertexPosition, Ui.Vector2[] vertexUv)
		{
			Ui.Mesh mesh = GetMesh();
			if(mesh == null) return;

			mesh.triangles = null;
			mesh.vertices = vertexPosition;
			mesh.uv = vertexUv;

			// Assigned after the vertices, so indices 0..3 are checked against the new four-vertex
			// array.
			mesh.triangles = quadIndices;

			// エフェクト切り分け

			if (Fx is DualTextureEffect)
			{
				DualTextureEffect Fx = this.Fx as DualTextureEffect;
				Ui.Matrix4x4 world = Fx.World.ToUnity();
				Ui.Matrix4x4 Projection = Fx.Projection.ToUnity();
				Ui.Color diffuseColor = new Ui.Color(Fx.DiffuseColor.X, Fx.DiffuseColor.Y, Fx.DiffuseColor.Z, Fx.Alpha);
				Ui.Color envColor = new Ui.Color();
				var mainTex = Fx.Texture != null ? Fx.Texture.UnityTexture : null;
				var subTex = Fx.Texture2 != null ? Fx.Texture2.UnityTexture : null;
				float textureFactor = Fx.TextureFactor;
				// Quads drawn with a dual-texture effect always use DualBackground, unlike
				// DrawIndexedPrimitives, which checks for a second UV set.
				MaterialID matId = MaterialID.DualBackground;
				DrawMeshData drawMeshData = new DrawMeshData(
					mesh,
					world,
					Projection,
					mainTex,
					subTex,
					textureFactor,
					matId,
					diffuseColor,
					envColor,
					default(LightingData));
				var call = new DrawMeshCall(drawMeshData);
				EnqueueMesh(call);
			}
			else
			{
				BasicEffect Fx = this.Fx as BasicEffect;
				Ui.Matrix4x4 world = Fx.World.ToUnity();
				Ui.Matrix4x4 Projection = Fx.Projection.ToUnity();
				Ui.Color diffuseColor = new Ui.Color(Fx.DiffuseColor.X, Fx.DiffuseColor.Y, Fx.DiffuseColor.Z, Fx.Alpha);
				Ui.Color envColor = new Ui.Color(Fx.EnvColor.X, Fx.EnvColor.Y, Fx.EnvColor.Z, Fx.EnvColor.W);
				var tx2d = Fx.Texture != null ? Fx.Texture.UnityTexture : null;

				// Checks run in order and later matches override earlier ones: for example, no
				// texture with AlphaBlend and depth writes on gives AlphaBlendZOn, not SolidColor.
				// AlphaTesting then replaces any of these with WaterShell, and IsTagInfo replaces
				// even that with TagInfo.
				MaterialID matId = MaterialID.Default;
				if (!DepthStencilState.DepthBufferWriteEnable) matId = MaterialID.DefaultZOff;
				if (BlendState == BlendState.Modulate) matId = MaterialID.Shadows;
				if (tx2d == null) matId = MaterialID.SolidColor;
				if (BlendState == BlendState.AlphaBlend) matId = DepthStencilState.DepthBufferWriteEnable ? MaterialID.AlphaBlendZOn : MaterialID.AlphaBlend;
				if (BlendState == BlendState.NonPremultiplied) matId = DepthStencilState.DepthBufferWriteEnable ? MaterialID.NonPremultipliedZOn : MaterialID.NonPremultiplied;
				if (BlendState == BlendState.Additive) matId = MaterialID.Additive;
				if (BlendState == BlendState.Screen) matId = MaterialID.Screen;

				if (AlphaTesting)
				{
					matId = MaterialID.WaterShell;
				}
				if (IsTagInfo)
				{
					matId = MaterialID.TagInfo;
				}
				LightingData lightingData = new LightingData(Fx);

				DrawMeshData drawMeshData = new DrawMeshData(
					mesh,
					world,
					Projection,
					tx2d,
					null,
					0f,
					matId,
					diffuseColor,
					envColor,
					lightingData);
				var call = new DrawMeshCall(drawMeshData);
				EnqueueMesh(call);
			}
		}

		/// <summary>
		/// Draws quadCount quads from consecutive four-vertex groups in one mesh, taking their
		/// indices from the prebuilt quadsIndices table.
		/// </summary>
		public void DrawQuads(Ui.Vector3[] vertexPosition, Ui.Vector2[] vertexUv, int quadCount)
		{
			Ui.Mesh mesh = GetMesh();
			if(mesh == null) return;

			mesh.triangles = null;
			mesh.vertices = vertexPosition;
			mesh.uv = vertexUv;

			// QUADのインデックスをコピー
			int[] meshIndices = new int[quadCount * 6];
			// Array.Copy throws when quadCount exceeds the 512 quads the table holds; quadCount 3
			// copies 18 indices covering vertices 0..11.
			Array.Copy(quadsIndices, meshIndices, quadCount * 6);
			
			mesh.triangles = meshIndices;

			BasicEffect Fx = this.Fx as BasicEffect;
			Ui.Matrix4x4 world = Fx.World.ToUnity();
			Ui.Matrix4x4 Projection = Fx.Projection.ToUnity();
			Ui.Color diffuseColor = new Ui.Color(Fx.DiffuseColor.X, Fx.DiffuseColor.Y, Fx.DiffuseColor.Z, Fx.Alpha);
			Ui.Color envColor = new Ui.Color(Fx.EnvColor.X, Fx.EnvColor.Y, Fx.EnvColor.Z, Fx.EnvColor.W);
			var tx2d = Fx.Texture != null ? Fx.Texture.UnityTexture : null;

			MaterialID matId = MaterialID.Default;
			if (!DepthStencilState.DepthBufferWriteEnable) matId = MaterialID.DefaultZOff;
			if (BlendState == BlendState.Modulate) matId = MaterialID.Shadows;
			if (tx2d == null) matId = MaterialID.SolidColor;
			if (BlendState == BlendState.AlphaBlend) matId = MaterialID.AlphaBlend;
			if (BlendState == BlendState.NonPremultiplied) matId = MaterialID.NonPremultiplied;
			// Textures named droid or droidbold get the Text material, overriding every
			// blend-based choice above.
			if(tx2d != null)	//フォントのテクスチャかどうか
			{
				if(tx2d.name == "droid" || tx2d.name == "droidbold")
					matId = MaterialID.Text;
			}
	
			LightingData lightingData = new LightingData(Fx);

			DrawMeshData drawMeshData = new DrawMeshData(
				mesh,
				world,
				Projection,
				tx2d,
				null,
				0f,
				matId,
				diffuseColor,
				envColor,
				lightingData);
			var call = new DrawMeshCall(drawMeshData);
			EnqueueMesh(call);
		}

		/// <summary>
		/// Like DrawQuads, but with caller-supplied indices; every entry of indices is used, so
		/// quadCount does not limit the triangles.
		/// </summary>
		public void DrawIndexedQuads(Ui.Vector3[] vertexPosition, Ui.Vector2[] vertexUv, short[] indices, int quadCount)
		{
			Ui.Mesh mesh = GetMesh();
			if(mesh == null) return;

			mesh.triangles = null;
			mesh.vertices = vertexPosition;
			mesh.uv = vertexUv;

			// QUADのインデックスをコピー
			int[] meshIndices = new int[indices.Length];
			for(int i = 0; i < indices.Length; i++)
				meshIndices[i] = indices[i];

			mesh.triangles = meshIndices;

			BasicEffect Fx = this.Fx as BasicEffect;
			Ui.Matrix4x4 world = Fx.World.ToUnity();
			Ui.Matrix4x4 Projection = Fx.Projection.ToUnity();
			Ui.Color diffuseColor = new Ui.Color(Fx.DiffuseColor.X, Fx.DiffuseColor.Y, Fx.DiffuseColor.Z, Fx.Alpha);
			Ui.Color envColor = new Ui.Color(Fx.EnvColor.X, Fx.EnvColor.Y, Fx.EnvColor.Z, Fx.EnvColor.W);
			var tx2d = Fx.Texture != null ? Fx.Texture.UnityTexture : null;

			MaterialID matId = MaterialID.Default;
			if (!DepthStencilState.DepthBufferWriteEnable) matId = MaterialID.DefaultZOff;
			if (BlendState == BlendState.Modulate) matId = MaterialID.Shadows;
			if (tx2d == null) matId = MaterialID.SolidColor;
			if (BlendState == BlendState.AlphaBlend) matId = MaterialID.AlphaBlend;
			if (BlendState == BlendState.NonPremultiplied) matId = MaterialID.NonPremultiplied;
			// IsTagInfo is checked last, so it overrides the blend and texture choices;
			// AlphaTesting is not consulted here.
			if(IsTagInfo) matId = MaterialID.TagInfo;

			LightingData lightingData = new LightingData(Fx);

			DrawMeshData drawMeshData = new DrawMeshData(
				mesh,
				world,
				Projection,
				tx2d,
				null,
				0f,
				matId,
				diffuseColor,
				envColor,
				lightingData);
			var call = new DrawMeshCall(drawMeshData);
			EnqueueMesh(call);
		}

		/// <summary>
		/// The count elements from first, or the array itself when that is all of it.
		/// </summary>
		private static T[] Part<T>(T[] data, int first, int count)
		{
			// When the range is the whole array, the array itself is returned without a copy.
			// Example: first 4 and count 4 on a 12-element array copy elements 4..7 into a new
			// array.
			if(first == 0 && data.Length == count) return data;
			T[] part = new T[count];
			Array.Copy(data, first, part, 0, count);
			return part;
		}

		/// <param name="call">Call.</param>
		private void EnqueueMesh(DrawMeshCall call)
		{
			// Pairs with GetMesh: a mesh taken from the RT pool while a target is set goes back
			// into the RT queue under the same condition.
			if(renderTarget == null)
			{
				DrawQueue.EnqueueMesh(call);
			}
			else
			{
				DrawQueue.EnqueueRTMesh(call);
			}
		}

		private Ui.Mesh GetMesh()
		{
			if(renderTarget == null)
			{
				return DrawQueue.GetMesh();
			}
			else
			{
				return DrawQueue.GetMeshRT();
			}
		}

		/// <summary>
		/// 各State
		/// </summary>
		/// <value>The state of the blend.</value>
		public BlendState BlendState { get; set; }
		/// <value>The state of the rasterizer.</value>
		public RasterizerState RasterizerState { get; set; }
		/// <value>The state of the depth stencil.</value>
		public DepthStencilState DepthStencilState { get; set; }
		/// <value><c>true</c> if alpha testing; otherwise, <c>false</c>.</value>
		/// <summary>
		/// このゲームはコード上ではAlphaTestingを使うものの、状態管理を行っている
		/// なんとUnity5でも、Alpha Testingはなくなったので変わり
		/// </summary>
		public bool AlphaTesting { get; set; }

		/// <summary>
		/// When set, DrawQuad and DrawIndexedQuads use the TagInfo material regardless of blend
		/// state or texture.
		/// </summary>
		public bool IsTagInfo { get; set; }

		/// <summary>
		/// インデックスバッファ的なもの
		/// </summary>
		/// <value>The index buffer.</value>
		public IndexBuffer Indices { get; set; }

		/// <summary>
		/// The effect every draw method reads for matrices, colors and textures; only
		/// DrawIndexedPrimitives and DrawQuad look for DualTextureEffect, and the rest read it as a
		/// BasicEffect.
		/// </summary>
		public Effect Fx { get; set; }

		/// <summary>
		/// Read-only view of the current target; it changes only through SetRenderTarget or
		/// SetRenderTexture.
		/// </summary>
		public RenderTarget2D RenderTarget
		{
			get { return renderTarget; }
		}

		/// <summary>
		/// ホントのインデックス情報が入ってるところ
		/// </summary>
		int[] quadIndices = new int[] { 0, 2, 3, 0, 3, 1 };
		/// <summary>
		/// quadIndices is the single-quad pattern that DrawQuad uses directly; quadsIndices holds
		/// 512 copies of it, shifted by four vertices each (512 * 6 = 3072), filled by
		/// BuildQuadsIndices.
		/// </summary>
		int[] quadsIndices = new int[3072];

		/// <summary>
		/// Eight sampler slots, all null until assigned; no draw method in this class reads them.
		/// </summary>
		public SamplerState[] SamplerStates = new SamplerState[8];
	}
}
