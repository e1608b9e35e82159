/*
 * Loads and holds the game's textures, meshes and sounds. The constructor loads the GUI sprite
 * page and petal masks, then the plant care set through LoadPlantCareResources, then the planter
 * mesh, the dirt and other textures and the sounds, and finally creates sound instances from those
 * sounds. Plant care resources can be unloaded and reloaded, with m_plantCareResourcesLoaded
 * making repeated calls do nothing. LoadBackgrounds swaps the one or two sky backgrounds,
 * unloading the previous ones first.
 */
using UnityEngine;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace FlowerGarden {
	public class Resources {
        /// <summary>
        /// Asset names for the petal masks; they are loaded in this order, so index i in
        /// m_textureMasks matches entry i here.
        /// </summary>
        private string[] TextureMasks = new string[] {
            "PetalMask0", "PetalMask1", "PetalMask2", "PetalMask3", "PetalMask4",
            "PetalMask5", "PetalMask6", "PetalMask7", "PetalMask8", "PetalMask9",
            "PetalMaskA", "PetalMaskB", "PetalMaskC", "PetalMaskD"
        };
		public CountedArrayStorage<Texture> m_textureMasks = new CountedArrayStorage<Texture>(32);
		
		// UI Resources (always loaded)
		public SpritePage m_guiElements;
		
		
		// Plant Care Resources (loaded as needed)
		public CountedArrayStorage<Mesh> m_plantPot = new CountedArrayStorage<Mesh>(2);
		public Texture m_potDirtDry;
		public Texture m_potDirtWet;
		public Texture m_potDirtNormal;
		public Texture m_potShadow;
		public Texture m_plantShadow;
		public Texture m_background1;
		public Texture m_background2;
		public Texture m_greenhouseBackground;
		public Texture m_clouds;
		public Texture m_moon;
		
		public Texture m_dropTexture;
		public Texture m_sparkleTexture;
		public Texture m_giftTag;
		public Texture m_leafGlossMap;
		public Texture m_sphericalMap;
		
		/// <summary>
		/// Guards LoadPlantCareResources and UnloadPlantCareResources, so each returns at once when
		/// the resources are already in that state.
		/// </summary>
		public bool m_plantCareResourcesLoaded = false;
		public Texture m_tagInfoTexture;
		
		public CountedArrayStorage<Mesh> m_ground = new CountedArrayStorage<Mesh>(1);
		public CountedArrayStorage<Mesh> m_ladybug = new CountedArrayStorage<Mesh>(1);
		
		public Texture[] m_ladybugTextures = new Texture[3];
		
		public UIImage m_progressOff;
		public UIImage m_progressOn;

		public UIImage m_seedSymbol;

		public SoundEffect[] m_sounds;
		public AmbientSound m_ambientSound;
		
		public SoundEffectInstance m_potRotationStart;
		public SoundEffectInstance m_potRotationLoop;
		
		public SoundEffectInstance m_waterStart;
		public SoundEffectInstance m_waterLoop;
		
		public Texture m_paper;
		public Texture m_flowerShopButton;
		
		
		// local memory
		private ContentManager contentMgr;
		
		
		public Resources(bool iPad, ContentManager contentMgr)
		{
			this.contentMgr = contentMgr;
			

			m_guiElements = new SpritePage();
			// The sprite page must be loaded before GuiElementsSrc reads the GUI resources from
			// it.
			m_guiElements.Load("GuiElements@2x", contentMgr.RootDirectory + "/GuiElementsDef@2x.txt", true);
			GuiElementsSrc.LoadGuiResourcesFromSpritePage(m_guiElements);
			
			for (int i = 0; i < TextureMasks.Length; ++i)
			{
				Texture texture = TextureUtils.LoadCompressedTexture(TextureMasks[i]);
				m_textureMasks.Add(texture);
			}
			
			LoadPlantCareResources();
			
			string path = contentMgr.RootDirectory + "/PlanterGeom.model";
			MeshUtils.LoadGeometry(path, m_plantPot);
			
			// Reads the first planter mesh, attaches its texture and stores the mesh back into the
			// storage.
			Mesh plantPotResource = m_plantPot[0];
			plantPotResource.texture = TextureUtils.LoadCompressedTexture("Planter");
			m_plantPot[0] = plantPotResource;
			
			m_potDirtDry = TextureUtils.LoadCompressedTexture("DirtDry");
			m_potDirtWet = TextureUtils.LoadCompressedTexture("DirtWet");
			m_potDirtNormal = TextureUtils.LoadCompressedTexture("Dirt");
			
			m_giftTag = TextureUtils.LoadCompressedTexture("GiftTag");
			m_leafGlossMap = TextureUtils.LoadCompressedTexture("LeafGlossMap");
			m_sphericalMap = TextureUtils.LoadCompressedTexture("SphericalMap2");
			
			m_sounds = new SoundEffect[(int)SoundId.Count];
			
			// The loop starts at 1, so slot 0 of m_sounds stays null; every other SoundId gets its
			// file from SoundInfo.SoundInfos.
			for (int i = 1; i < (int)SoundId.Count; i++)
            {
                m_sounds[i] = AudioSystemUtils.Load(SoundInfo.SoundInfos[i].filename);
            }
			
			m_ambientSound = new AmbientSound();
			m_paper = TextureUtils.LoadCompressedTexture("Paper");
			m_flowerShopButton = TextureUtils.LoadCompressedTexture("FlowerShopButton");
			TextureUtils.LoadCompressedTexture("AlertView");
			TextureUtils.LoadCompressedTexture("AlertButton");
		
			// The instances are created from the sounds loaded above, so this must follow the
			// loading loop; only the two loop instances repeat.
			m_potRotationStart = m_sounds[(int)SoundId.PotRotateStart].CreateInstance();
			m_potRotationLoop  = m_sounds[(int)SoundId.PotRotateLoop].CreateInstance();
			m_potRotationLoop.IsLooped = true;
		
			m_waterStart = m_sounds[(int)SoundId.WaterStart].CreateInstance();
			m_waterLoop = m_sounds[(int)SoundId.WaterLoop].CreateInstance();	
			m_waterLoop.IsLooped = true;
		}

		
		/// <summary>
		/// Loads the environment meshes, ladybug assets, shadows, sky textures, particle textures,
		/// progress images and a render target for the tag info texture.
		/// </summary>
		public void LoadPlantCareResources()
		{
			if (m_plantCareResourcesLoaded)
				return;
			
			// Load environment
			string path = contentMgr.RootDirectory + "/GroundGeom.model";
			MeshUtils.LoadGeometry(path, m_ground);
			Mesh groundResource = m_ground[0];
			groundResource.texture = TextureUtils.LoadCompressedTexture("Ground");
			m_ground[0] = groundResource;			
						
			string path2 = contentMgr.RootDirectory + "/Ladybug.model";
			MeshUtils.LoadGeometry(path2, m_ladybug);

			m_ladybugTextures[0] = TextureUtils.LoadCompressedTexture("Ladybug1");
			m_ladybugTextures[1] = TextureUtils.LoadCompressedTexture("Ladybug2");
			m_ladybugTextures[2] = TextureUtils.LoadCompressedTexture("Ladybug3");
			
			m_potShadow = TextureUtils.LoadCompressedTexture("PotShadow");
			m_plantShadow = TextureUtils.LoadCompressedTexture("PlantShadow");
			m_greenhouseBackground = TextureUtils.LoadCompressedTexture("GreenhouseBackground");
			m_clouds = TextureUtils.LoadCompressedTexture("Clouds01");
			m_moon = TextureUtils.LoadCompressedTexture("Moon");
			
			m_dropTexture = TextureUtils.LoadCompressedTexture("WaterDrops");
			m_sparkleTexture = TextureUtils.LoadCompressedTexture("Sparkle");
			
						
			// The render target is 128 by 256 points scaled to pixels; ScreenScale 2, for example,
			// gives 256 by 512.
			RenderTarget2D rt = LanvaNor.Renderer.Instance.CreateRenderTarget((int) (128 * DeviceParams.ScreenScale), (int) (256 * DeviceParams.ScreenScale));
			m_tagInfoTexture = new Texture(rt);
			
			m_progressOff = UIImageUtils.CreateUIImageFromFile("ProgressOff");
			m_progressOn = UIImageUtils.CreateUIImageFromFile("ProgressOn");
			m_seedSymbol = UIImageUtils.CreateUIImageFromFile("FlowerGardenSeed");
			
			m_plantCareResourcesLoaded = true;
		}
		
		public enum BackgroundType
		{
			Invalid = -1,
			Noon = 0,
			Evening,
			Night,
			Morning,
		}
		
		/// <summary>
		/// Unloads any current backgrounds, then loads bg1 and, unless bg2 is Invalid, bg2. Names
		/// are built from the enum value, so Noon gives Background00 and Morning gives
		/// Background03.
		/// </summary>
		public void LoadBackgrounds(BackgroundType bg1, BackgroundType bg2)
		{		
			if (m_background1 != null)
			{
				LanvaNor.Renderer.Instance.UnloadTexture(m_background1.XnaTexture);
				m_background1 = null;
			}
			
			if (m_background2 != null)
			{
				LanvaNor.Renderer.Instance.UnloadTexture(m_background2.XnaTexture);
				m_background2 = null;
			}
			
			string bg01name = "Background0" + (int)bg1;
			m_background1 = TextureUtils.LoadCompressedTexture(bg01name);
			
			if (bg2 != BackgroundType.Invalid)
			{
				string bg02name = "Background0" + (int)bg2;
				m_background2 = TextureUtils.LoadCompressedTexture(bg02name);
			}
		}
		
		/// <summary>
		/// Releases what LoadPlantCareResources loaded plus the current backgrounds, nulls the
		/// fields and clears the flag so that the next load runs again.
		/// </summary>
		public void UnloadPlantCareResources()
		{
			if (!m_plantCareResourcesLoaded)
				return;
			
			m_progressOn = null;
			m_progressOff = null;
			m_seedSymbol = null;
			
			m_tagInfoTexture.Dispose();		// Normally, we just set this to null but in this case the texture is from a rendertarget
			m_tagInfoTexture = null;
			
			LanvaNor.Renderer.Instance.UnloadTexture(m_sparkleTexture);
			m_sparkleTexture = null;
			
			LanvaNor.Renderer.Instance.UnloadTexture(m_dropTexture);
			m_dropTexture = null;

			LanvaNor.Renderer.Instance.UnloadTexture(m_clouds);
			m_clouds = null;
			
			LanvaNor.Renderer.Instance.UnloadTexture(m_moon);
			m_moon = null;
			
			LanvaNor.Renderer.Instance.UnloadTexture(m_greenhouseBackground);
			m_greenhouseBackground = null;
			
			LanvaNor.Renderer.Instance.UnloadTexture(m_plantShadow);
			m_plantShadow = null;
			
			LanvaNor.Renderer.Instance.UnloadTexture(m_potShadow);
			m_potShadow = null;
			
			LanvaNor.Renderer.Instance.UnloadTexture(m_background1);
			m_background1 = null;
			
			if (m_background2 != null)
			{
				LanvaNor.Renderer.Instance.UnloadTexture(m_background2);
				m_background2 = null;
			}
			
			// Each ground mesh holds its own texture, which is unloaded along with the mesh
			// resources; the ladybug textures are freed separately in the last loop.
			for (int i = 0; i < m_ground.GetCount(); ++i)
			{
				Mesh gm = m_ground[i];
				MeshUtils.DeleteResources(ref gm);
				LanvaNor.Renderer.Instance.UnloadTexture(gm.texture);
				gm.texture = null;
				m_ground[i] = gm;
			}
			
			for (int i = 0; i < m_ladybug.GetCount(); ++i)
			{
				Mesh lm = m_ladybug[i];
				MeshUtils.DeleteResources(ref lm);
				m_ladybug[i] = lm;
			}
			
			for (int i = 0; i < 3; ++i)
			{
				LanvaNor.Renderer.Instance.UnloadTexture(m_ladybugTextures[i]);
				m_ladybugTextures[i] = null;
			}
			
			m_plantCareResourcesLoaded = false;
		}	
	}
}
