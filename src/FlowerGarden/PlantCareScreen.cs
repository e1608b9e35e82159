/*
 * Runs the plant care view for one pot at a time. Each DoFrame call advances touch timing, the
 * camera, pot navigation, watering, growth and the plant simulation for the current pot. It then
 * fills one render state and hands it to the renderer. Touch callbacks sort single touches into
 * GUI, pot spin, flick, world push, tag or ladybug using a bitmask of states that are still
 * possible, and UpdateTouch narrows that guess as time passes. Switching pots always goes through
 * ChangeCurrentPot, which first flushes and saves the old pot through FlushAndSyncCurrentPotState.
 * SetCurrentPot only records the target, and the next frame's navigation step makes the switch.
 */
using System;

namespace FlowerGarden
{
	class PlantCareScreen : ITouchHandler
	{
		public static bool s_renderFlowers = true;

		/// <summary>
		/// Seconds after touch start before a flick is judged. Once a touch waiting for movement
		/// passes this time, UpdateTouch drops its flick possibility.
		/// </summary>
		private const float FlickTimeThreshold = 0.2f;
		/// <summary>
		/// HandleFlickTouchEnded ignores a flick released more than this many seconds after the
		/// touch began.
		/// </summary>
		private const float FlickTimeout = 0.4f;
		/// <summary>
		/// Seconds a motionless touch must last before a touch that can only be a world touch
		/// becomes the World state in UpdateTouch.
		/// </summary>
		private const float TouchSelectionThreshold = 0.3f;
		/// <summary>
		/// Minimum horizontal speed for a flick. DidFlickHappen computes it as the absolute x
		/// distance divided by the time since the touch began.
		/// </summary>
		private const float FlickMinSpeed = 700.0f;
		/// <summary>
		/// At release, a flick must move more than this horizontal distance for navigation to
		/// change pots.
		/// </summary>
		private const float FlickDistThreshold = 50.0f;
		private const float TimeForMaxGloss = 2.0f;
		private const float TimeForMinGloss = 60.0f;
		/// <summary>
		/// Gloss added per second while watering: 1/(2.5*2) = 0.2.
		/// </summary>
		private const float AddGlossRate = 1.0f / (2.5f * TimeForMaxGloss);
		/// <summary>
		/// Gloss removed per second when not watering: 1/(2.5*60) = 1/150, so losing 0.4 of gloss
		/// takes 60 seconds.
		/// </summary>
		private const float SubtractGlossRate = 1.0f / (2.5f * TimeForMinGloss);
		private const float TimeForMaxGroundWater = 4.0f;
		private const float TimeForNormalGroundWater = 60.0f; 
		/// <summary>
		/// Ground water added per second while watering: 1/4 = 0.25. UpdateWaterState caps the
		/// total at MaxExtraGroundWater.
		/// </summary>
		private const float AddGroundWaterRate = 1.0f / TimeForMaxGroundWater;
		/// <summary>
		/// Ground water removed per second when not watering: 1/60. UpdateWaterState stops the
		/// decay at zero.
		/// </summary>
		private const float SubtractGroundWaterRate = 1.0f / TimeForNormalGroundWater;

		// Bits for the touch states that are still possible.
		private const uint PossibleNone = 0u;
		/// <summary>
		/// Each flag is its own bit, so a touch can be a flick candidate and a world candidate at
		/// once. The flags are set with |=, cleared with &amp;= ~, and tested with &amp;.
		/// HandleWorldTouchMoved compares world, tag and ladybug with ==, so those states win only
		/// when their bit is the last one left.
		/// </summary>
		private const uint PossibleFlick = 256u;
		private const uint PossiblePot = 512u;
		private const uint PossibleWorld = 2048u;
		private const uint PossibleTag = 4096u;
		private const uint PossibleLadybug = 8192u;

		/// <summary>
		/// DoFrame fills this every frame and passes it by ref to the renderer.
		/// </summary>
		private PlantCareScreenRenderState plantCareScreenRenderState = new PlantCareScreenRenderState(0);

		private AppData m_appData;
		private FlowerActionController m_flowerActionController;
		private GraphicsDevice m_graphicsDevice;
		private Resources m_resources;
		private PlantCareScreenRenderer m_renderer;
		private PlantCareViewController m_parentViewController;
		private RootViewController m_rootViewController;
		/// <summary>
		/// -1 means no pot is shown yet. SetCurrentPot resets it to -1, ChangeCurrentPot sets the
		/// real index, and FlushAndSyncCurrentPotState returns early while it is -1.
		/// </summary>
		private int m_currentPot;

		/// <summary>
		/// Local time passed to the latest DoFrame. Drying, watering termination, achievements and
		/// tag textures use it as "now".
		/// </summary>
		private double m_lastUpdateTime;
		private float m_remainingDt;

		/// <summary>
		/// The current touch classification. TouchEnded and TouchCancelled always return it to
		/// NoTouch.
		/// </summary>
		private PlantCareTouchState m_touchState;
		/// <summary>
		/// Bitmask of the Possible* states a world touch may still become. HandleWorldTouchBegan
		/// sets it, and the flick bit is cleared once time runs out.
		/// </summary>
		private uint m_possibleNextTouchState;
		/// <summary>
		/// TouchBegan zeroes this, and UpdateTouch adds dt while any touch state other than NoTouch
		/// is active.
		/// </summary>
		private float m_timeSinceTouchBegan;

		/// <summary>
		/// Owns the target pot index, the active-pot flags and the camera and plant offsets during
		/// a slide. m_currentPot follows its m_currentPot.
		/// </summary>
		PlantNavigationController m_navigationController = new PlantNavigationController();

		// Rotation
		float m_lastTouchMovementTimestamp;
		/// <summary>
		/// Sign of the pot's spin when the start sound last played. A reversal restarts the sound.
		/// </summary>
		float m_potRotationDir;
		/// <summary>
		/// State code for the spin sound rather than a handle from the audio system: -1 means no
		/// spin sound, 0 means the start sound is playing, 1 means the loop is playing.
		/// </summary>
		int m_potRotationSoundHandle = -1;

		// Camera
		PlantCareCameraParams m_cameraParams = new PlantCareCameraParams(0);
		PlantCareCameraState m_cameraState = new PlantCareCameraState(0);
		/// <summary>
		/// Pinch and pan input that TwoTouchMoved adds up. UpdateCamera consumes it and replaces it
		/// with a fresh value each frame.
		/// </summary>
		PlantCareCameraInput m_cameraInput = new PlantCareCameraInput(0);
		/// <summary>
		/// When active, this animates the camera back to its defaults and takes the place of
		/// input-driven movement. The Reposition button starts it.
		/// </summary>
		PlantCareInterpolationState m_cameraInterp = new PlantCareInterpolationState(0);

		// Plants/world
		Ray m_fingerRay;
		/// <summary>
		/// The finger ray rotated into the pot's frame by minus the pot's Y rotation. Plant picking
		/// and finger forces use it. It starts at x = -1000 until the first touch sets it.
		/// </summary>
		Ray m_fingerRayInPotSpace;

		// Environment
		CountedArrayStorage<Cloud> m_clouds = new CountedArrayStorage<Cloud>(3);
		/// <summary>
		/// Drives the animated group age during growth. WateringController receives it through ref
		/// parameters in UpdateWaterState and FlushAndSyncCurrentPotState, and UpdateAge reads it.
		/// </summary>
		CubicInterpolator m_ageInterpolator = new CubicInterpolator(0);

		WateringController m_wateringController;
		WaterEffectImpl m_waterEffect;
		Wind m_wind = new Wind(0);

		// Gui
		Vec2 m_cloudPos;
		/// <summary>
		/// Indexed by PlantCareButton values. AddButtons fills every slot up to
		/// PlantCareButton.Count.
		/// </summary>
		CountedArrayStorage<Button> m_buttons = new CountedArrayStorage<Button>((int)PlantCareButton.Count);

		/// <summary>
		/// Advances at 2 radians per second while credits are above zero. The glow is |cos(angle)|,
		/// which repeats every π/2 ≈ 1.57 s.
		/// </summary>
		float m_creditGlowAngle; 

		/// <summary>
		/// The main background for the current hour. m_currentBackground2 is the background being
		/// blended in, or Invalid when no blend is under way.
		/// </summary>
		Resources.BackgroundType m_currentBackground1;
		Resources.BackgroundType m_currentBackground2;
		/// <summary>
		/// Weight of the second background, from 0 to 1, as set by GetBackgroundSetupForHour.
		/// </summary>
		float m_backgroundBlendFactor;
		/// <summary>
		/// Fades the water and fertilizer buttons in and out. It starts fully opaque.
		/// </summary>
		CubicInterpolator m_waterButtonTransparency = new CubicInterpolator(0);

		/// <summary>
		/// The pending color dust change to the current pot's growth infos. m_colorDustEffect is
		/// its sparkle animation.
		/// </summary>
		ColorDustApplication m_colorDust = new ColorDustApplication(0);
		ColorDustEffect m_colorDustEffect = new ColorDustEffect(0);

		/// <summary>
		/// Switches for stages of the plant pipeline in UpdatePlant. The constructor turns all six
		/// stage switches on.
		/// </summary>
		bool m_updatePlant;
		bool m_forceUpdateGrowth;
		bool m_updateWaterState;
		bool m_updateDescription;
		bool m_updateSimulation;
		bool m_updateTransforms;
		bool m_updateGeometry;
		bool m_growPot;
		bool m_resetPot;
		bool m_printGraphicsStats;
		float m_growthDuration;

		/// <summary>
		/// When set, SetLightingInfo returns m_customLightingInfo unchanged in place of time-of-day
		/// lighting.
		/// </summary>
		bool m_customLighting;
		LightingInfo m_customLightingInfo;

		/// <summary>
		/// When set, DoFrame runs a fake clock in m_simulateTimeOffset and picks backgrounds from
		/// it.
		/// </summary>
		bool m_simulateTimePass;
		float m_simulateTimeOffset;

		/// <summary>
		/// ChangeCurrentPot rolls a new ladybug on each pot change. Once m_touched is set, it can
		/// no longer be hit.
		/// </summary>
		Ladybug m_ladybug;

		/// <summary>
		/// Buffers allocated once in the constructor and rewritten every frame by the sparkle and
		/// drop geometry calls.
		/// </summary>
		private SparkleVertex[] SparkleVertices;
		private short[] SparkleIndices;
		private DropVertex[] DropVertices;
		private short[] DropIndices;

		/// <summary>
		/// Stores the collaborators, sets defaults for the touch, sound, background and camera
		/// state, restores camera distance and tilt from saved settings, builds the water effect
		/// and watering controller, and creates the buttons and the first two clouds.
		/// </summary>
		public PlantCareScreen(AppData data, FlowerActionController flowerActionController, GraphicsDevice graphicsDevice, Resources resources, bool landscape, PlantCareViewController parentViewController, RootViewController viewController)
		{
			m_appData = data;
			m_flowerActionController = flowerActionController;
			// No pot is current until navigation performs the first switch.
			m_currentPot = -1;
			m_fingerRayInPotSpace = new Ray(new Vec4(-1000.0f, 0.0f, 0.0f), new Vec4(0.0f, 0.0f, 1.0f));
			m_cloudPos = new Vec2(0.0f, -0.33f);
			m_graphicsDevice = graphicsDevice;
			m_renderer = new PlantCareScreenRenderer(graphicsDevice, landscape);
			m_parentViewController = parentViewController;
			m_rootViewController = viewController;
			m_resources = resources;
			m_wateringController = null;
			m_waterEffect = null;
			m_currentBackground1 = Resources.BackgroundType.Invalid;
			m_currentBackground2 = Resources.BackgroundType.Invalid;
			m_backgroundBlendFactor = 0.0f;

			m_lastUpdateTime = 0.0;
			m_remainingDt = 0.0f;

			m_touchState = PlantCareTouchState.NoTouch;
			m_possibleNextTouchState = PossibleNone;
			m_timeSinceTouchBegan = 0.0f;

			m_lastTouchMovementTimestamp = 0.0f;
			m_potRotationDir = 0.0f;
			m_potRotationSoundHandle = -1;
			m_growPot = false;
			m_resetPot = false;
			m_printGraphicsStats = false;
			m_growthDuration = 20.0f;
			m_simulateTimePass = false;

			m_updatePlant = true;
			m_forceUpdateGrowth = false;
			m_updateWaterState = true;
			m_updateDescription = true;
			m_updateSimulation = true;
			m_updateTransforms = true;
			m_updateGeometry = true;

			m_cameraParams.m_rotationSpeed = 1.8f;
			m_cameraParams.m_translationSpeed = 3.0f;
			m_cameraParams.m_dollyAccelerationFactor = 1.5f;
			m_cameraParams.m_distanceRange = new Range(0.4f, 0.86f);
			m_cameraParams.m_xRotRange = new Range(0.3f, 0.9f);
			// Overwrites the 1.8 rotation speed set above, so the effective rotation speed is 0.4.
			m_cameraParams.m_rotationSpeed = 0.4f;
			m_cameraParams.m_defaultLookAt = PlantCameraParams.DefaultLookAt;

			m_cameraState.m_lookAt = PlantCameraParams.DefaultLookAt;
			// Distance and X rotation come from the saved settings, which UpdateCamera writes back
			// every frame. Y rotation always starts at zero.
			m_cameraState.m_dist = m_appData.m_settings.m_cameraDist;
			m_cameraState.m_yRot = 0.0f;
			m_cameraState.m_xRot = m_appData.m_settings.m_cameraXRot;

			m_ageInterpolator = new CubicInterpolator(0);
			// The water effect must exist before the watering controller, because the controller
			// takes it in its constructor.
			m_waterEffect = new WaterEffectImpl(m_appData.m_random, m_appData.m_audioSystem, m_resources);
			m_wateringController = new WateringController(m_waterEffect, m_ageInterpolator);

			m_customLighting = false;

			m_waterButtonTransparency.m_current = 1.0f;

			// Buttons must exist before any frame or touch reads m_buttons.
			AddButtons();
			CloudUtils.Add(ref m_clouds, m_appData.m_random);
			CloudUtils.Add(ref m_clouds, m_appData.m_random);
			// Marks the watering and splash sound slots as not reusable in the shared audio
			// system.
			m_appData.m_audioSystem.reusable[(int)ReusableSoundId.Watering] = false;
			m_appData.m_audioSystem.reusable[(int)ReusableSoundId.WaterSplash] = false;

			// Both pairs keep 6 indices for every 4 vertices: 1024/1536 and 1400/2100.
			SparkleVertices = new SparkleVertex[1024];
			SparkleIndices = new short[1536];
			DropVertices = new DropVertex[1400];
			DropIndices = new short[2100];
		}

		~PlantCareScreen()
		{
			m_wateringController = null;
			m_waterEffect = null;
		}

		/// <summary>
		/// Runs one frame. It updates touch, camera, effects and navigation first, then the flower
		/// action controller, tag, pot, GUI and plant of the current pot. It then fills the render
		/// state, renders, and swaps the instance models. dt is in seconds, localTime is the clock
		/// used for water and saving, and xForce is a sideways push applied to the stems.
		/// </summary>
		public void DoFrame(float dt, double localTime, float xForce)
		{
			// Set first, so the watering, drying and tag updates later in this frame use the
			// current time.
			m_lastUpdateTime = localTime;

			// Tutorial button gating is recomputed while the tutorial runs and at its end step, so
			// afterwards buttons keep their final, enabled states.
			if (m_appData.m_gameState.m_tutorial.state <= TutorialState.End)
			{
				UpdateButtons();
			}

			m_appData.m_gameState.m_stats.m_timeSpentInPlantCare += dt;

			m_renderer.UpdateProjectionMatrix();

			if (m_simulateTimePass)
			{
				// The fake clock runs at 0.5 hours per real second, so a full day passes in 48 s.
				// It wraps at 24, so 23.9 plus 0.2 gives 0.1.
				m_simulateTimeOffset += 0.5f * dt;
				if (m_simulateTimeOffset > 24.0f)
				{
					m_simulateTimeOffset -= 24.0f;
				}

				SetBackgroundForHour(m_simulateTimeOffset);
			}

			UpdateCheats();
			// Touch timing is updated before the camera and navigation, so a touch that turns into
			// World this frame already pushes the plants below.
			UpdateTouch(dt);
			UpdateCamera(dt);
			ColorDustEffectUtils.Update(dt, ref m_colorDustEffect);
			// Must come before the pot is read below, because it may switch m_currentPot, for
			// example after SetCurrentPot.
			UpdateNavigationController(dt);
			CloudUtils.Update(dt, ref m_clouds, m_appData.m_random);

			PlantGroup setup = m_appData.m_garden.m_plantGroups[m_currentPot];
			PlantGroupInstance instance = m_appData.m_garden.m_groupInstance;
			ColorDustApplicationUtils.Update(dt, setup.m_growthInfos, ref m_colorDust);

			UpdateFlowerActionController(dt);
			UpdateTag(dt, setup, instance);
			UpdatePot(dt, setup, instance);
			UpdateGui(dt, setup);
			UpdatePlant(dt, xForce, setup, instance);

			// Writes from index 0 into the preallocated arrays. The counts copied into rState
			// below limit how much of each array is drawn.
			ColorDustEffectUtils.GetGeometry(SparkleVertices, SparkleIndices, 0, m_colorDustEffect, m_resources);
			m_waterEffect.GetGeometry(DropVertices, DropIndices, 0, m_resources);

			PlantCareScreenRenderState rState = plantCareScreenRenderState;
			rState.m_worldToView = m_cameraState.m_worldToCameraTransform;
			rState.m_pot = setup;
			rState.m_instance = instance;
			rState.m_clouds = m_clouds;
			rState.m_buttons = m_buttons;
			rState.m_modalButtons = m_flowerActionController.m_buttons;
			rState.m_dimValue = m_flowerActionController.m_backgroundAlpha;

			rState.m_sparkleCount = this.m_colorDustEffect.m_sparkleCount;
			rState.m_sparkleVertices = SparkleVertices;
			rState.m_sparkleIndices = SparkleIndices;

			rState.m_dropCount = m_waterEffect.m_dropCount;
			rState.m_dropVertices = DropVertices;
			rState.m_dropIndices = DropIndices;

			rState.m_cameraOffset = this.m_navigationController.GetCameraOffset();

			// Clouds show when noon is either background. The moon shows when night is either
			// background.
			rState.m_drawClouds = m_currentBackground1 == Resources.BackgroundType.Noon || m_currentBackground2 == Resources.BackgroundType.Noon;
			rState.m_drawMoon = m_currentBackground1 == Resources.BackgroundType.Night || m_currentBackground2 == Resources.BackgroundType.Night;
			rState.m_backgroundBlendFactor = m_backgroundBlendFactor;
			// Clouds fade with noon's own weight. For example, at hour 17.5 noon is bg1 with blend
			// 0.25, so the alpha is 0.75. At hour 8, noon is bg2 with blend 0.5, so the alpha is
			// 0.5.
			rState.m_cloudsAlpha = m_currentBackground1 == Resources.BackgroundType.Noon ? 1.0f - m_backgroundBlendFactor : m_backgroundBlendFactor;
			rState.m_moonAlpha = m_currentBackground1 == Resources.BackgroundType.Night ? 1.0f - m_backgroundBlendFactor : m_backgroundBlendFactor;

			rState.m_greenThumbPercentage = CreditTableUtils.GetCurrentPercentage(this.m_appData.m_gameState.m_greenThumbPoints);
			// Pulses between 0 and 1 while credits remain, and is 0 otherwise.
			rState.m_greenThumbGlow = (this.m_appData.m_gameState.m_credits > 0) ? (float)System.Math.Abs(System.Math.Cos(this.m_creditGlowAngle)) : 0.0f;

			SetLightingInfo(ref rState.m_lightingInfo, m_currentBackground1, m_currentBackground2, m_backgroundBlendFactor);

			// Fills the per-tab pot states of the current garden page into the render state's
			// array.
			GetPotStates(rState.m_pots);
			rState.m_ladybug = m_ladybug;

			m_renderer.Render(ref rState, m_resources);

			// Runs after Render, so the models built this frame are swapped only once they have
			// been submitted.
			PlantGroupInstanceUtils.SwapModels(ref instance);
		}

		private void UpdateCheats()
		{
		}

		/// <summary>
		/// Copies the current pot's active flag into the navigation controller and advances any
		/// slide. It switches pots when navigation reports a different index. Flicks pass their
		/// direction in HandleFlickTouchEnded, so this per-frame update always passes
		/// Direction.None.
		/// </summary>
		private void UpdateNavigationController(float dt)
		{
			if (m_currentPot > -1)
			{ 
				m_navigationController.m_activePots[m_currentPot] = m_appData.m_garden.m_plantGroups[m_currentPot].m_active;
			}

			m_navigationController.Update(dt, Direction.None);

			if (m_navigationController.m_currentPot != m_currentPot)
			{
				ChangeCurrentPot(dt, m_navigationController.m_currentPot);
			}
		}

		/// <summary>
		/// Switches the view to pot index. The old pot is flushed and saved first, while
		/// m_currentPot still names it, and only then does the index change. Any flower action is
		/// cancelled, the touch mode returns to normal, the shared group instance is reset, flower
		/// positions and tag textures are refreshed, and a new ladybug is rolled.
		/// </summary>
		private void ChangeCurrentPot(float dt, int index)
		{
			FlushAndSyncCurrentPotState(dt);
			m_navigationController.m_currentPot = index;
			m_currentPot = index;
			m_flowerActionController.PerformAction(FlowerAction.Nothing);
			m_parentViewController.SetTouchMode(PlantCareTouchMode.Normal);
			m_appData.m_garden.m_groupInstance.Reset();

			PlantGroup newGroup = m_appData.m_garden.m_plantGroups[m_currentPot];
			PlantGroupUtils.FixUpFlowerPositions(newGroup);
			UpdateTagTextureInPot(m_currentPot, false);

			// Ladybugs

			float currentTime = TimeUtils.GetCurrentHour();
			bool isDay = TimeUtils.IsDay(currentTime);

			// The ladybug chance is 5% by day and 1% by night. It is halved for plants below 85%
			// growth. For example, at night and 50% growth the chance is 0.010 * 0.5 = 0.5%.
			float baseLadybugChance = isDay ? 0.05f : 0.010f;
			
			float growthPercentage = PlantGroupUtils.GetGrowthPercentage(newGroup);
			float ladybugChanceModifier = (growthPercentage < 0.85f) ? 0.5f : 1.0f;
			
			if (m_appData.m_random.GetFloat(0.0f, 1.0f) < baseLadybugChance * ladybugChanceModifier)
			{
				// Activating with SetRandom picks a fresh ladybug. The inactive branch leaves the
				// old ladybug's fields as they were but hides it.
				m_ladybug.active = true;
				LadybugUtils.SetRandom(ref m_ladybug, ref m_appData.m_random);
			}
			else
			{
				m_ladybug.active = false;
			}
		}

		/// <summary>
		/// Rebuilds the tag textures for the pot at potIndex from its growth, time until dry, seed,
		/// seed group and creation time. flipped selects which side is shown. The seed comes from
		/// the first plant in the pot, and if that seed is not available the method returns without
		/// touching the textures.
		/// </summary>
		private void UpdateTagTextureInPot(int potIndex, bool flipped)
		{
			PlantGroup setup = m_appData.m_garden.m_plantGroups[potIndex];
			float growthPercentage = PlantGroupUtils.GetGrowthPercentage(setup);

			int seedIndex = m_appData.m_garden.m_plantGroups[potIndex].m_plantInfos[0].m_seedIndex;
			Seed currentSeed = m_appData.m_seeds.m_seeds[seedIndex];

			if (!currentSeed.m_available)
			{
				return;
			}

			SeedGroup currentGroup = m_appData.m_seeds.m_groups[currentSeed.m_group];

			float potParamDryFactor = PlantGroupUtils.GetDryFactorForPotIndex(potIndex);

			// A little bit of a hack. If we aren't in a watering action, update plant from last update time.
			if (m_wateringController.GetState() == WateringState.Inactive)
			{
				PlantGroupUtils.UpdateWater(setup, m_lastUpdateTime, potParamDryFactor); 
			}

			// Computed after any catch-up water update above, so the tag shows the pot's state as
			// of m_lastUpdateTime.
			float secondsUntilDry = PlantGroupUtils.GetSecondsUntilDry(setup, m_lastUpdateTime, potParamDryFactor);

			PlantTagUtils.SetPlantTagTextures(m_resources, secondsUntilDry, currentGroup, currentSeed, flipped, growthPercentage, setup.m_creationTime, m_graphicsDevice);
		}

		/// <summary>
		/// Always updates the blend factor. Backgrounds are reloaded only when the pair for this
		/// hour differs from the current pair or none are loaded yet.
		/// </summary>
		public void SetBackgroundForHour(float hour)
		{
			Resources.BackgroundType bg1;
			Resources.BackgroundType bg2;

			GetBackgroundSetupForHour(hour, out bg1, out bg2, out m_backgroundBlendFactor);
			
			if (m_currentBackground1 != bg1 || m_currentBackground2 != bg2 || m_resources.m_background1 == null)
			{
				m_resources.LoadBackgrounds(bg1, bg2);
				m_currentBackground1 = bg1;
				m_currentBackground2 = bg2;
			}
		}

		/// <summary>
		/// Maps an hour to a background pair plus the weight of the second one. The pair holds
		/// steady through [0,4), [6,7), [9,17) and [21,24), and blends linearly over each 2-hour
		/// window. For example, hour 5 gives Night to Morning at 0.5, and hour 20 gives Evening to
		/// Night at 0.5. Evening to Night begins at 19 with no steady evening period. Hours below 0
		/// fall into the first branch and hours of 24 or more into the last, both Night.
		/// </summary>
		private void GetBackgroundSetupForHour(float hour, out Resources.BackgroundType bg1, out Resources.BackgroundType bg2, out float bg2w)
		{
			bg1 = Resources.BackgroundType.Invalid;
			bg2 = Resources.BackgroundType.Invalid;
			// Every branch below overwrites this -1.
			bg2w = -1.0f;
			
			if (hour < 4.0f)
			{
				bg1 = Resources.BackgroundType.Night;
				bg2w = 0;
			}
			else if (hour < 6.0f)
			{
				bg1 = Resources.BackgroundType.Night;
				bg2 = Resources.BackgroundType.Morning;
				bg2w = (hour - 4.0f) / 2.0f;
			}
			else if (hour < 7.0f)
			{
				bg1 = Resources.BackgroundType.Morning;
				bg2w = 0;
			}
			else if (hour < 9.0f)
			{
				bg1 = Resources.BackgroundType.Morning;
				bg2 = Resources.BackgroundType.Noon;
				bg2w = (hour - 7.0f) / 2.0f;
			}
			else if (hour < 17)
			{
				bg1 = Resources.BackgroundType.Noon;
				bg2w = 0;
			}
			else if (hour < 19.0f)
			{
				bg1 = Resources.BackgroundType.Noon;
				bg2 = Resources.BackgroundType.Evening;
				bg2w = (hour - 17.0f) / 2.0f;
			}
			else if (hour < 21.0f)
			{
				bg1 = Resources.BackgroundType.Evening;
				bg2 = Resources.BackgroundType.Night;
				bg2w = (hour - 19.0f) / 2.0f;
			}
			else
			{
				bg1 = Resources.BackgroundType.Night;
				bg2w = 0;
			}
		}

		/// <summary>
		/// Picks ambient and directional colors for bg1, then blends toward bg2's colors by
		/// blendFactor. An Invalid bg2 matches no case, so the bg1 colors stay. For an unknown bg1,
		/// only the ambient color is set, to white, and the directional color keeps whatever
		/// lighting already held.
		/// </summary>
		private void SetLightingInfo(ref LightingInfo lighting, Resources.BackgroundType bg1, Resources.BackgroundType bg2, float blendFactor)
		{
			if (m_customLighting)
			{
				lighting = m_customLightingInfo;
				return;
			}

			Color morningAmbient = ColorUtils.BytesToColor(254, 249, 235);
			Color morningDirectional = new Color(1.0f, 1.0f, 1.0f);
			Color noonAmbient = new Color(1.0f, 1.0f, 1.0f);
			Color noonDirectional = new Color(0.8f, 0.8f, 0.7f);
			Color eveningAmbient = new Color(0.9f, 0.8f, 0.8f);
			Color eveningDirectional = new Color(1.0f, 1.0f, 1.0f);
			Color nightAmbient = ColorUtils.BytesToColor(175, 217, 248);
			Color nightDirectional = ColorUtils.BytesToColor(96, 200, 232);

			switch (bg1)
			{
				case Resources.BackgroundType.Morning:
					lighting.m_ambient = morningAmbient;
					lighting.m_directional = morningDirectional;
					break;

				case Resources.BackgroundType.Noon:
					lighting.m_ambient = noonAmbient;
					lighting.m_directional = noonDirectional;
					break;

				case Resources.BackgroundType.Evening:
					lighting.m_ambient = eveningAmbient;
					lighting.m_directional = eveningDirectional;
					break;

				case Resources.BackgroundType.Night:
					lighting.m_ambient = nightAmbient;
					lighting.m_directional = nightDirectional;
					break;

				default:
					lighting.m_ambient = new Color(1.0f, 1.0f, 1.0f);
					break;
			}

			switch (bg2)
			{
				case Resources.BackgroundType.Morning:
					lighting.m_ambient = InterpolateColors(lighting.m_ambient, morningAmbient, blendFactor);
					lighting.m_directional = InterpolateColors(lighting.m_directional, morningDirectional, blendFactor);
					break;

				case Resources.BackgroundType.Noon:
					lighting.m_ambient = InterpolateColors(lighting.m_ambient, noonAmbient, blendFactor);
					lighting.m_directional = InterpolateColors(lighting.m_directional, noonDirectional, blendFactor);
					break;

				case Resources.BackgroundType.Evening:
					lighting.m_ambient = InterpolateColors(lighting.m_ambient, eveningAmbient, blendFactor);
					lighting.m_directional = InterpolateColors(lighting.m_directional, eveningDirectional, blendFactor);
					break;

				case Resources.BackgroundType.Night:
					lighting.m_ambient = InterpolateColors(lighting.m_ambient, nightAmbient, blendFactor);
					lighting.m_directional = InterpolateColors(lighting.m_directional, nightDirectional, blendFactor);
					break;
			}
		}

		/// <summary>
		/// Mixes each channel, alpha included, through Lerp.Do with c2w as the weight of c2. A
		/// weight of 0 gives c1 and 1 gives c2.
		/// </summary>
		private Color InterpolateColors(Color c1, Color c2, float c2w)
		{
			return new Color(Lerp.Do(c1.r, c2.r, c2w), Lerp.Do(c1.g, c2.g, c2w), Lerp.Do(c1.b, c2.b, c2w), Lerp.Do(c1.a, c2.a, c2w));
		}

		/// <summary>
		/// Moves the camera either along the reposition animation or from this frame's input. It
		/// rebuilds the world-to-camera transform, clears the input, saves distance and tilt to
		/// settings, and shows the Reposition button only when the camera is off its defaults.
		/// </summary>
		private void UpdateCamera(float dt)
		{
			if (m_cameraInterp.active == true)
			{
				PlantCareCameraUtils.Interpolate(dt, ref m_cameraState, ref m_cameraInterp);
			}
			else
			{
				PlantCareCameraUtils.Update(dt, ref m_cameraState, m_cameraInput, m_cameraParams);
			}
			m_cameraState.m_worldToCameraTransform = CameraUtils.CreateWorldToCameraTransform(m_cameraState.m_lookAt, m_cameraState.m_dist, m_cameraState.m_yRot, m_cameraState.m_xRot);
			// Input arrives between frames and is applied exactly once. Without this reset, a
			// single pinch would keep moving the camera every frame.
			m_cameraInput = new PlantCareCameraInput(); // This resets input which was handled this frame.

			m_appData.m_settings.m_cameraDist = m_cameraState.m_dist;
			m_appData.m_settings.m_cameraXRot = m_cameraState.m_xRot;

			// More than 0.05 away from the default in distance or in X rotation counts as moved.
			// For example, a distance 0.06 past the default turns the button on.
			bool isModified = System.Math.Abs(m_cameraState.m_dist - PlantCameraParams.DefaultDist) > 0.05f || System.Math.Abs(m_cameraState.m_xRot - PlantCameraParams.DefaultXRot) > 0.05f;
			// The button is copied out, changed and written back through the indexer, the same
			// read-modify-write used for every button in this class.
			Button cameraButton = m_buttons[(int)PlantCareButton.Reposition];
			cameraButton.m_active = isModified;
			m_buttons[(int)PlantCareButton.Reposition] = cameraButton;
		}

		/// <summary>
		/// Marks an empty pot inactive, drives the spin sound from the pot's rotational speed, and
		/// lets a released pot keep spinning with decay.
		/// </summary>
		private void UpdatePot(float dt, PlantGroup group, PlantGroupInstance instance)
		{
			// Handle rotation sound
			AudioSystem audioSystem = m_appData.m_audioSystem;
			if (PlantGroupUtils.GetPlantCount(group) == 0)
			{
				group.m_active = false;
			}

			float absRotationalSpeed = System.Math.Abs(instance.m_potRotationalSpeed);
			// The gap between the start/loop and stop speed thresholds gives hysteresis, so
			// the sound neither restarts nor stops while the speed sits between 0.3 and 0.4.
			if (absRotationalSpeed > 0.4f)
			{
				float sign = Sign.Do(instance.m_potRotationalSpeed);
				// A new start sound plays when spinning begins or reverses direction. A sound that
				// is already playing is stopped first.
				if (m_potRotationDir != sign || m_potRotationSoundHandle == -1)
				{
					if (m_potRotationSoundHandle != -1)
					{
						LanvaNor.SoundPlayer.Instance.StopSound(this.m_resources.m_potRotationLoop);
						LanvaNor.SoundPlayer.Instance.StopSound(this.m_resources.m_potRotationStart);
					}
					m_potRotationSoundHandle = 0;
					AudioSystemUtils.Play(m_resources.m_potRotationStart, SoundInfo.SoundInfos[(int)SoundId.PotRotationStart].volume, Vec2.Zero, audioSystem);
					m_potRotationDir = sign;
				}
				else if (m_potRotationSoundHandle == 0 && m_resources.m_potRotationStart.State == Microsoft.Xna.Framework.Audio.SoundState.Stopped)
				{
					m_potRotationSoundHandle = 1;
					AudioSystemUtils.Play(m_resources.m_potRotationLoop, SoundInfo.SoundInfos[(int)SoundId.PotRotationLoop].volume, Vec2.Zero, audioSystem);
				}
			}
			else if (absRotationalSpeed < 0.3f)
			{
				if (m_potRotationSoundHandle != -1)
				{
					LanvaNor.SoundPlayer.Instance.StopSound(this.m_resources.m_potRotationStart);
					LanvaNor.SoundPlayer.Instance.StopSound(this.m_resources.m_potRotationLoop);
					AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.PotRotationStop], SoundInfo.SoundInfos[(int)SoundId.PotRotationStop].volume, Vec2.Zero, m_appData.m_audioSystem);

					m_potRotationSoundHandle = -1;
				}
			}

			// Update pot position
			if (m_touchState != PlantCareTouchState.Pot && absRotationalSpeed > 0.0f) 
			{
				float sign = Sign.Do(instance.m_potRotationalSpeed);
				// Speed is multiplied by 1 - 5*dt and stops at zero. At dt = 1/60 that is about
				// 0.917 per frame, and any dt of 0.2 s or more stops the spin at once. While the
				// finger holds the pot, TouchMoved sets the speed and the rotation directly.
				instance.m_potRotationalSpeed = sign * System.Math.Max((absRotationalSpeed - absRotationalSpeed * 5.0f * dt), 0.0f);
				group.m_yRotation += instance.m_potRotationalSpeed * dt;
			}
		} // UpdatePot

		/// <summary>
		/// Stops the spin loop and resets its state, and stops the water effect if one exists. The
		/// Overview button calls this before leaving the screen.
		/// </summary>
		public void StopLoopingSounds()
		{
			if (m_potRotationSoundHandle != -1)
			{
				LanvaNor.SoundPlayer.Instance.StopSound(this.m_resources.m_potRotationLoop);
				m_potRotationSoundHandle = -1;
			}

			if (m_waterEffect != null)
			{
				m_waterEffect.Stop(true);
			}
		}

		/// <summary>
		/// Updates the water and meter buttons, ticks every button's own animation, and advances
		/// the credit glow.
		/// </summary>
		private void UpdateGui(float dt, PlantGroup group)
		{
			UpdateButtons(dt, group);

			for (int i = 0; i < m_buttons.GetCount(); i++)
			{
				Button b = m_buttons[i];
				ButtonUtils.Update(dt, ref b);
				m_buttons[i] = b;
			}

			if (m_appData.m_gameState.m_credits > 0)
			{
				m_creditGlowAngle += dt * 2.0f;
			}
		}

		/// <summary>
		/// Turns buttons on or off by tutorial progress. With the tutorial at End or beyond, all
		/// six buttons handled here are enabled. Before End, green thumb is off, the water meter
		/// waits for WateringAllowed and fertilizer waits for FertilizerButtonShowing. Overview is
		/// off below Normal unless the state lies from GrowthConstant up to, but not including,
		/// PlantTutorialRemoved.
		/// </summary>
		public void UpdateButtons()
		{
			bool greenThumbEnabled = true;
			bool waterMeterEnabled = true;
			bool fertilizerEnabled = true;
			bool overviewEnabled = true;
			TutorialState state = m_appData.m_gameState.m_tutorial.state;
			if (state < TutorialState.End)
			{
				greenThumbEnabled = false;
				if (state < TutorialState.WateringAllowed)
				{
					waterMeterEnabled = false;
				}

				if (state < TutorialState.FertilizerButtonShowing)
				{
					fertilizerEnabled = false;
				}

				if (state < TutorialState.GrowthConstant || state >= TutorialState.PlantTutorialRemoved)
				{
					if (state < TutorialState.Normal)
					{
						overviewEnabled = false;
					}
				}
			}

			UpdateButton(PlantCareButton.WaterMeterScale, waterMeterEnabled);
			UpdateButton(PlantCareButton.WaterMeterShell, waterMeterEnabled);
			UpdateButton(PlantCareButton.GreenThumb, greenThumbEnabled);
			UpdateButton(PlantCareButton.Fertilizer, fertilizerEnabled);
			UpdateButton(PlantCareButton.FertilizerShell, fertilizerEnabled);
			UpdateButton(PlantCareButton.Overview, overviewEnabled);
		}

		private void UpdateButton(PlantCareButton id, bool active)
		{
			Button b = this.m_buttons[(int)id];
			b.m_active = active;
			this.m_buttons[(int)id] = b;
		}

		/// <summary>
		/// Starts a 0.5 s fade of the water button when watering becomes allowed or disallowed, but
		/// only from a settled end of the fade. It applies that alpha to the water and fertilizer
		/// buttons, and slides the water meter indicator to the pot's water level.
		/// </summary>
		private void UpdateButtons(float dt, PlantGroup group)
		{
			// The interpolator must be idle and fully faded out before a fade-in starts, so a fade
			// under way is never restarted midway.
			if (m_wateringController.IsWateringAllowed() && !this.m_waterButtonTransparency.m_active && this.m_waterButtonTransparency.m_current <= 0.0001f)
			{
				this.m_waterButtonTransparency.Start(0.0f, 1.0f, 0.5f);
			}
			else if (!m_wateringController.IsWateringAllowed() && !this.m_waterButtonTransparency.m_active && this.m_waterButtonTransparency.m_current > 0.9999f)
			{
				this.m_waterButtonTransparency.Start(1.0f, 0.0f, 0.5f);
			}

			m_waterButtonTransparency.Update(dt);
			
			Button waterButton = this.m_buttons[(int)PlantCareButton.Water];
			waterButton.m_alpha = m_waterButtonTransparency.m_current;
			// The button takes touches only once it is fully opaque, so a half-faded button
			// ignores taps.
			waterButton.m_userInteractionEnabled = waterButton.m_alpha >= 0.9999f;
			this.m_buttons[(int)PlantCareButton.Water] = waterButton;

			Button fertilizerButton = this.m_buttons[(int)PlantCareButton.Fertilizer];
			fertilizerButton.m_alpha = m_waterButtonTransparency.m_current;
			// The fertilizer button uses the same alpha as the water button, so both become
			// tappable together.
			fertilizerButton.m_userInteractionEnabled = waterButton.m_alpha >= 0.9999f;
			this.m_buttons[(int)PlantCareButton.Fertilizer] = fertilizerButton;

			// Water as a fraction of PlantParams.MaxWaterAmount. For example, half of the maximum
			// puts the indicator halfway between the meter's min and max x.
			float waterMeterValue = group.m_water.m_current / PlantParams.MaxWaterAmount;
			float waterMeterX = Lerp.Do(GuiElementsDest.WaterMeterIndicatorX.min, GuiElementsDest.WaterMeterIndicatorX.max, waterMeterValue);
			Button waterIndicatorButton = this.m_buttons[(int)PlantCareButton.WaterIndicator];
			waterIndicatorButton.m_pos.x = waterMeterX;
			this.m_buttons[(int)PlantCareButton.WaterIndicator] = waterIndicatorButton;
		}

		/// <summary>
		/// Runs the plant pipeline for the current pot. It sets the instance transform and the
		/// camera position in pot space, then updates water and age, grows each plant, updates
		/// water state, descriptions, sizes, simulation and transforms, and finally builds
		/// geometry. Each stage reads what the stage before it wrote, so the order must be kept.
		/// m_updatePlant turns the whole pipeline off.
		/// </summary>
		private void UpdatePlant(float dt, float xForce, PlantGroup group, PlantGroupInstance instance)
		{
			if (!m_updatePlant)
			{
				return;
			}

			// Set transform.
			m_appData.m_garden.m_groupInstance.m_transform = new Mat4(Mat4.Axis.YAxis, group.m_yRotation);
			Vec4 cx = m_cameraState.m_worldToCameraTransform.GetCol(0);
			float potOffsetX = m_navigationController.GetPlantOffset();
			// Rotates by the pot angle and shifts along the camera's first column by the
			// navigation plant offset, so the plant moves sideways on screen while pots slide.
			instance.m_transform = new Mat4(Mat4.Axis.YAxis, group.m_yRotation, -cx * potOffsetX);
			instance.m_transform.v3.w = 1.0f;

			Vec4 cameraPosWS = CameraUtils.GetCameraPosWS(m_cameraState.m_lookAt, m_cameraState.m_dist, m_cameraState.m_yRot, m_cameraState.m_xRot);
			// Uses the opposite rotation and offset to bring the camera position into pot space,
			// which the per-plant geometry needs.
			Mat4 potTransform = new Mat4(Mat4.Axis.YAxis, -group.m_yRotation, new Vec4(cx * potOffsetX, 1.0f));
			Vec4 cameraPosPS = Mat4.Transform(cameraPosWS, potTransform);

			UpdateWaterState(dt, group);
			UpdateAge(dt, ref group);
			for (int i = 0; i < group.m_count; i++)
			{
				// Growth runs every frame, not behind a switch, so plant infos always match the
				// age set just above.
				PlantGrower.Grow(group.m_age, ref group.m_plantInfos[i], group.m_growthInfos[i]);
			}

			if (m_updateWaterState)
			{
				for (int i = 0; i < group.m_count; i++)
				{
					PlantWaterStateUtils.Update(ref group.m_plantInfos[i], group.m_water);
				}
			}

			if (m_updateDescription)
			{
				for (int i = 0; i < group.m_count; i++)
				{
					PlantDescriptionGenerator.GeneratePlant(ref instance.m_descriptions[i], group.m_plantInfos[i], instance.m_states[i]);
				}
			}

			for (int i = 0; i < group.m_count; i++)
			{
				// Sizes are updated from the grown infos before simulation, so the simulation
				// works on the current sizes.
				PlantSimulationStateUtils.UpdateStateSizes(ref instance.m_states[i], group.m_plantInfos[i]);
			}

			if (m_updateSimulation)
			{
				UpdateSimulationAtFixedTimestep(dt, xForce, group, ref instance);
			}

			if (m_updateTransforms)
			{
				for (int i = 0; i < group.m_count; i++)
				{
					PlantSimulationStateUtils.UpdateTransforms(ref instance.m_states[i], instance.m_descriptions[i]);
				}
			}

			if (m_updateGeometry)
			{
				for (int i = 0; i < group.m_count; i++)
				{
					PlantInfo info = group.m_plantInfos[i];

					Vec4 plantSpaceCameraPos;
					// Each plant's geometry is built for the camera position in that plant's own
					// space.
					PlantUtils.TransformPotToPlantSpace(out plantSpaceCameraPos, cameraPosPS, info);

					PlantGeometryCreator.CreateAndFixup(ref instance.m_models[i], instance.m_states[i], instance.m_descriptions[i], info, m_resources, plantSpaceCameraPos);
				}
			}
		}

		private void UpdateSimulationAtFixedTimestep(float dt, float xForce, PlantGroup group, ref PlantGroupInstance instance)
		{
			// Simulate using fixed timestep
			m_remainingDt += dt;
			// The step is 1/60 of a second, and the block
			// below runs exactly once per frame whatever dt is. m_remainingDt grows by dt and
			// shrinks by 1/60 each frame, so it is carried but never read here.
			const float fixedTimestep = 1.0f / 60.0f;
			{
				// Global wind and the sideways push are rotated by the pot's Y rotation into pot
				// space. xForce is scaled by -8 along x.
				Vec2 windDirPS = Vec2.Rotate(group.m_yRotation, m_wind.m_dir);
				Vec2 xForcePS = Vec2.Rotate(group.m_yRotation, new Vec2(-8.0f * xForce, 0.0f));

				// Wind advances once before the plants are simulated with it.
				WindUtils.Update(fixedTimestep, ref m_wind, m_appData.m_random);

				for (int i = 0; i < group.m_count; i++)
				{
					SimulatePlant(fixedTimestep, ref instance.m_states[i], instance.m_descriptions[i], group.m_plantInfos[i], windDirPS, xForcePS);
				}
				m_remainingDt -= fixedTimestep;
			}
		}

		/// <summary>
		/// Advances one plant for dt. It mixes global wind with a per-plant oscillating gust, adds
		/// a finger push when the touch is a World touch that hits the flower, and then simulates
		/// the stem, petals, sepals and leaves in that order. The petal calls read the stem updated
		/// just before.
		/// </summary>
		private void SimulatePlant(float dt, ref PlantSimulationState state, PlantDescription desc, PlantInfo info, Vec2 windDirPS, Vec2 xForcePS)
		{
			state.m_timeToChangeLocalWind -= dt;
			if (state.m_timeToChangeLocalWind <= 0.0f)
			{
				state.m_localWindFreq = m_appData.m_random.GetFloat(1.0f, 2.0f);
				state.m_localWindAmplitude = m_appData.m_random.GetFloat(-0.4f, 0.4f);
				// A new gust cycle lasts an integer from GetInt(1, 5) divided by the frequency.
				// For example, 3 at 1.5 Hz lasts 2 s.
				state.m_timeToChangeLocalWind = m_appData.m_random.GetInt(1, 5) / state.m_localWindFreq;
			}

			// Because the cosine uses the time left in the cycle, the gust value changes as the
			// timer runs down.
			float localWind = state.m_localWindAmplitude * (float)System.Math.Cos(state.m_localWindFreq * state.m_timeToChangeLocalWind);

			Vec2 windForcePS = windDirPS * (m_wind.m_intensity + localWind);
			Vec2 stemForcePS = windForcePS + xForcePS;

			// Without finger contact, the petal simulation gets (1000, 0) as the finger value, and
			// 0 where the contact is scaled below.
			Vec2 fingerForce = new Vec2(1000.0f, 0.0f);
			Vec2 force = new Vec2(0.0f, 0.0f);
			if (m_touchState == PlantCareTouchState.World)
			{ 
				FlowerVolume collisionVolume = new FlowerVolume(0);
				PlantSimulation.ComputeFlowerCollisionVolume(ref collisionVolume, info, state);

				Vec2 xzForcePS;
				Vec4 posPS;
				// Only World touches push plants, using the pot-space finger ray against the
				// flower's collision volume.
				if (PlantSimulation.ComputeForceFromFinger(out xzForcePS, out posPS, collisionVolume, m_fingerRayInPotSpace, 0.01f))
				{
					stemForcePS += xzForcePS;

					Mat4 m;
					PlantUtils.GetPlantToWorldTransform(out m, info);
					Mat4 actualJointSpaceTransform;
					Mat4.Mat4Mul(out actualJointSpaceTransform, m, state.m_stem.m_pose[desc.m_stemJointIndex]);
					Mat4 jointSpaceTransform;
					Mat4Utils.InverseRotationAndTranslation(out jointSpaceTransform, actualJointSpaceTransform);

					// The contact point is moved into the stem joint's frame. Its x and z become
					// the finger value given to the petals and sepals.
					Vec4 posJS = Mat4.Transform(posPS, jointSpaceTransform);
					fingerForce = new Vec2(posJS.x, posJS.z);
					force = xzForcePS * 0.005f;
				}
			}

			PlantSimulation.SimulateStem(dt, ref state.m_stem, info.m_stemInfo, stemForcePS);

			// Gusts reach petals and leaves only while wind is active and the second amplitude is
			// above 0.5. The value passed is a tenth of it, so 0.8 gives 0.08.
			float ampWindGust = (m_wind.m_active == true && m_wind.m_amplitudes[1] > 0.5f) ? m_wind.m_amplitudes[1] / 10.0f : 0.0f;
			PlantSimulation.SimulatePetals(dt, ref state.m_petals, state.m_stem, info.m_petalInfo, desc.m_petals, 50.0f, ampWindGust, fingerForce, 0.01f);
			PlantSimulation.SimulatePetals(dt, ref state.m_sepals, state.m_stem, info.m_sepalInfo, desc.m_sepals, 0.0f, 0.0f, fingerForce, 0.01f);
			// Leaves always get the no-contact finger value, so only petals and sepals react to
			// the finger.
			PlantSimulation.SimulatePetals(dt, ref state.m_leaves, state.m_stem, info.m_foliageInfo.m_leafInfo, desc.m_leaves, 50.0f, ampWindGust, new Vec2(1000.0f, 0.0f), 0.0f);
		}

		/// <summary>
		/// Advances the watering controller, plays any sound it queued, moves extra gloss and
		/// ground water up while watering and down otherwise, and records the first completed
		/// watering in the stats.
		/// </summary>
		private void UpdateWaterState(float dt, PlantGroup group)
		{
			// Watering animation start.
			m_wateringController.Update(ref group.m_water, dt, m_lastUpdateTime, ref m_ageInterpolator);
			// One queued sound is taken per frame, and Invalid means none.
			SoundId sound = m_wateringController.PopSoundToPlay();

			if (sound != SoundId.Invalid)
			{
				AudioSystemUtils.Play(m_resources.m_sounds[(int)sound], SoundInfo.SoundInfos[(int)sound].volume, Vec2.Zero, m_appData.m_audioSystem);
			}

			WaterInfo water = group.m_water;
			if (water.m_beingWatered == true)
			{
				// Gloss is capped at MaxExtraLeafGloss (0.4), not 1. At AddGlossRate = 1/(2.5*2) = 0.2
				// per second, the cap is reached after 2 s of watering.
				water.m_extraGloss = System.Math.Min(water.m_extraGloss + PlantCareScreen.AddGlossRate * dt, PlantParams.MaxExtraLeafGloss);
				// Ground water rises at 0.25 per second up to PlantParams.MaxExtraGroundWater.
				water.m_extraGroundWater = System.Math.Min(water.m_extraGroundWater + PlantCareScreen.AddGroundWaterRate * dt, PlantParams.MaxExtraGroundWater);
			}
			else
			{
				// Both values decay toward zero and never go below it.
				water.m_extraGloss = System.Math.Max(water.m_extraGloss - PlantCareScreen.SubtractGlossRate * dt, 0.0f);
				water.m_extraGroundWater = System.Math.Max(water.m_extraGroundWater - PlantCareScreen.SubtractGroundWaterRate * dt, 0.0f);
			}
			
			// The first-watering stat is set once the last watering rose more than 2 above the dry
			// level, a watering time was recorded, and the growth animation has finished.
			if (m_appData.m_gameState.m_stats.m_wateredPlant == false
				&& group.m_water.m_lastWateringLevel > group.m_water.m_dryLevel + 2.0f
				&& group.m_water.m_lastWateringTime > 0.0
				&& m_ageInterpolator.m_active == false)
			{
				m_appData.m_gameState.m_stats.m_wateredPlant = true;
			}
		}

		/// <summary>
		/// While the age interpolator runs, its current value is pushed into the group through
		/// PlantGroupUtils.SetAge, which also gets the game state, seeds and achievement processor.
		/// </summary>
		private void UpdateAge(float dt, ref PlantGroup group)
		{
			if (m_ageInterpolator.m_active == true)
			{
				m_ageInterpolator.Update(dt);
				float age = m_ageInterpolator.m_current;

				PlantGroupUtils.SetAge(age, ref group, ref m_appData.m_gameState, m_appData.m_seeds, m_appData.m_achievementProcessor);
			}
		}

		public bool IsWateringActive()
		{
			return m_wateringController.GetState() == WateringState.Watering;
		}

		/// <summary>
		/// True from the moment watering stops, through the wait, until growth finishes.
		/// </summary>
		public bool IsPlantGrowing()
		{
			WateringState state = m_wateringController.GetState();
			return state == WateringState.WateringStopping || state == WateringState.WaitingForGrowth || state == WateringState.Growing;
		}

		/// <summary>
		/// Builds every button at its fixed position and sprite. The shells, meter scale and
		/// indicator have touch disabled. The indicator starts at the meter's minimum x, and
		/// UpdateButtons moves it.
		/// </summary>
		private void AddButtons()
		{
			// By operator precedence this is (1/ScreenScale) * ScreenScaleMin. For example, scale
			// 2 with minimum 1 gives 0.5.
			float invScreenScaler = 1.0f / DeviceParams.ScreenScale * DeviceParams.ScreenScaleMin;

			m_buttons.Resize((int)PlantCareButton.Count);

			Button overviewButton = new Button(true, (int)PlantCareButton.Overview, GuiElementsDest.Overview, GuiElementsSrc.OverviewButton);
			overviewButton.m_blending = GraphicsState.BlendingType.PreMulAlpha;
			m_buttons[(int)PlantCareButton.Overview] = overviewButton;

			Button waterMeterShellButton = new Button(true, (int)PlantCareButton.WaterMeterShell, GuiElementsDest.WaterMeterShell, GuiElementsSrc.WaterMeterShell);
			waterMeterShellButton.m_userInteractionEnabled = false;
			waterMeterShellButton.m_blending = GraphicsState.BlendingType.PreMulAlpha;
			m_buttons[(int)PlantCareButton.WaterMeterShell] = waterMeterShellButton;

			Button waterScaleButton = new Button(true, (int)PlantCareButton.WaterMeterScale, GuiElementsDest.WaterMeterScale, GuiElementsSrc.WaterMeterScale);
			waterScaleButton.m_userInteractionEnabled = false;
			m_buttons[(int)PlantCareButton.WaterMeterScale] = waterScaleButton;

			Button waterMeterIndicatorButton = new Button(true, (int)PlantCareButton.WaterIndicator, new Vec2(GuiElementsDest.WaterMeterIndicatorX.min, GuiElementsDest.WaterMeterIndicatorY), GuiElementsSrc.WaterMeterIndicator);
			waterMeterIndicatorButton.m_userInteractionEnabled = false;
			m_buttons[(int)PlantCareButton.WaterIndicator] = waterMeterIndicatorButton;

			// Places the water button against the right and bottom screen edges, with a margin of
			// 1 and its size scaled by invScreenScaler.
			Vec2 waterButtonPos = new Vec2(GuiElementsSrc.ScreenWidth - invScreenScaler * GuiElementsSrc.WaterButton.Width - 1.0f, GuiElementsSrc.ScreenHeight - invScreenScaler * GuiElementsSrc.WaterButton.Width - 1.0f);
			Button waterButton = new Button(true, (int)PlantCareButton.Water, waterButtonPos, GuiElementsSrc.WaterButton);
			waterButton.m_blending = GraphicsState.BlendingType.PreMulAlpha;
			m_buttons[(int)PlantCareButton.Water] = waterButton;

			Button greenThumbButton = new Button(true, (int)PlantCareButton.GreenThumb, GuiElementsDest.GreenThumbPos, GuiElementsSrc.GreenThumb);
			greenThumbButton.m_blending = GraphicsState.BlendingType.PreMulAlpha;
			m_buttons[(int)PlantCareButton.GreenThumb] = greenThumbButton;

			Button fertilizerShellButton = new Button(true, (int)PlantCareButton.FertilizerShell, GuiElementsDest.FertilizerPos - new Vec2(0, 7.0f), GuiElementsSrc.FertilizerShell);
			fertilizerShellButton.m_blending = GraphicsState.BlendingType.PreMulAlpha;
			fertilizerShellButton.m_userInteractionEnabled = false;
			m_buttons[(int)PlantCareButton.FertilizerShell] = fertilizerShellButton;

			Button fertilizerButton = new Button(true, (int)PlantCareButton.Fertilizer, GuiElementsDest.FertilizerPos + new Vec2(4.0f, 3.0f), GuiElementsSrc.Fertilizer);
			fertilizerButton.m_blending = GraphicsState.BlendingType.PreMulAlpha;
			// The fertilizer button takes the shell's width and height, so both share one size.
			fertilizerButton.m_width = m_buttons[(int)PlantCareButton.FertilizerShell].m_width;
			fertilizerButton.m_height = m_buttons[(int)PlantCareButton.FertilizerShell].m_height;
			m_buttons[(int)PlantCareButton.Fertilizer] = fertilizerButton;

			Button repositionButton = new Button(true, (int)PlantCareButton.Reposition, GuiElementsDest.CameraPos, GuiElementsSrc.Camera);
			repositionButton.m_blending = GraphicsState.BlendingType.PreMulAlpha;
			repositionButton.m_userInteractionEnabled = true;
			// The Reposition button is drawn at 0.7 alpha. UpdateCamera switches it on only when
			// the camera has moved from its defaults.
			repositionButton.m_alpha = 0.7f;
			m_buttons[(int)PlantCareButton.Reposition] = repositionButton;
		}

		/// <summary>
		/// Fills one entry per tab on the current pot's garden page. The tab of the current pot is
		/// Current, and the others are Active or Inactive from their groups. For example, with 4
		/// pots per garden, pot 6 is tab 2 on page 1, and the other tabs read groups 4, 5 and 7.
		/// </summary>
		private void GetPotStates(PotState.Enum[] potStates)
		{
			int tabIndex = m_currentPot % FlowerGardenUtils.NrPlantGroupsPerGarden;
			int gardenPageIndex = m_currentPot / FlowerGardenUtils.NrPlantGroupsPerGarden;
			int firstPlantIndex = gardenPageIndex * FlowerGardenUtils.NrPlantGroupsPerGarden;

			PlantGroup[] plants = m_appData.m_garden.m_plantGroups;

			for (int i = 0; i < FlowerGardenUtils.NrPlantGroupsPerGarden; i++)
			{
				if (i == tabIndex)
				{
					potStates[i] = PotState.Enum.Current;
				}
				else
				{
					potStates[i] = plants[i + firstPlantIndex].m_active ? PotState.Enum.Active : PotState.Enum.Inactive;
				}
			}
		}
		
		/// <summary>
		/// Buttons get the first chance at a touch, and the world hit tests run only when no button
		/// takes it.
		/// </summary>
		public void TouchBegan(SingleTouchEvent touchEvent)
		{
			m_timeSinceTouchBegan = 0.0f;
			if (HandleGuiTouchBegan(touchEvent.m_startPos))
			{
				return;
			}

			HandleWorldTouchBegan(touchEvent.m_startPos);
			return;
		}

		/// <summary>
		/// Converts the position to the buttons' space and offers it to each button in turn. The
		/// first button that reports a press claims the touch for the GUI. Pressing Water starts
		/// watering at once. Releasing it, sliding off it or cancelling the touch stops watering.
		/// </summary>
		private bool HandleGuiTouchBegan(Vec2 pos)
		{
			// Translate pos from UI space to OGL space.
			Vec2 newPos = TouchEventUtils.TransformUIToOGLSpace(pos, DeviceParams.ScreenHeight);
			for (int i = 0; i < m_buttons.GetCount(); i++)
			{
				Button button = m_buttons[i];
				bool pressed = ButtonUtils.HandleTouchBegan(ref button, newPos);
				m_buttons[i] = button;

				if (pressed)
				{
					m_touchState = PlantCareTouchState.GUI;

					if (button.m_id == (int)PlantCareButton.Water)
					{
						PlantGroup group = m_appData.m_garden.m_plantGroups[m_currentPot];
						float maxAge = PlantGroupUtils.GetAgeForFullyGrown(group);
						m_wateringController.Start(ref group.m_water, m_currentPot, group.m_age, maxAge);
					}

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Sorts a new world touch. It is ignored while navigation is not idle. Otherwise it
		/// computes the world and pot-space rays, sets WaitingForMovement, and sets the possible
		/// states. Priority is ladybug, then tag, then pot, then flick. World is added unless the
		/// pot or tag was hit. For example, empty space gives Flick|World, a ladybug on the pot
		/// gives Ladybug alone, and a ladybug elsewhere gives Ladybug|World.
		/// </summary>
		private void HandleWorldTouchBegan(Vec2 pos)
		{
			if (m_navigationController.GetState() != NavigationState.Idle)
			{
				return;
			}

			// Falls back to pot 0 so the group lookup below has a valid index.
			if (m_currentPot < 0)
			{
				m_currentPot = 0;
			}

			// Calculate finger ray.
			RayUtils.CalculateWorldRayFromScreenPos(out m_fingerRay, pos, m_cameraState.m_worldToCameraTransform, m_renderer.GetProjectionMatrix(), m_graphicsDevice.GetViewport(), m_graphicsDevice.GetScale());
			PlantGroup group = m_appData.m_garden.m_plantGroups[m_currentPot];
			RayUtils.Transform(out m_fingerRayInPotSpace, m_fingerRay, new Mat4(Mat4.Axis.YAxis, -group.m_yRotation));

			m_touchState = PlantCareTouchState.WaitingForMovement;
			bool isTouchingPot = IsFingerTouchingPot();
			bool isTouchingTag = IsFingerTouchingTag();
			bool isTouchingLadybug = IsFingerTouchingLadybug();

			// what do we think it could be
			m_possibleNextTouchState = PossibleNone;
			if (isTouchingLadybug)
			{
				m_possibleNextTouchState |= PossibleLadybug;
			}
			else if (isTouchingTag)
			{
				m_possibleNextTouchState |= PossibleTag;
			}
			else if (isTouchingPot)
			{
				m_possibleNextTouchState |= PossiblePot;
			}
			else
			{
				m_possibleNextTouchState |= PossibleFlick;
			}

			if ((!isTouchingPot) && (!isTouchingTag))
			{
				m_possibleNextTouchState |= PossibleWorld;
			}
		}

		/// <summary>
		/// Intersects the world finger ray with the plane facing -z through the tag center. It
		/// rejects nearly parallel rays, where the divisor is below 0.0001, and then accepts hits
		/// within the tag's half width in x and half height in y around the center.
		/// </summary>
		private bool IsFingerTouchingTag()
		{
			Vec4 tagNormal = new Vec4(0.0f, 0.0f, -1.0f);
			Vec4 tagCenter;
			PlantTagUtils.GetTagCenterWS(out tagCenter, m_appData.m_garden.m_groupInstance.m_tag, m_appData.m_garden.m_groupInstance.m_transform);

			float denom = Vec4.Dot3(tagNormal, m_fingerRay.m_dir);
			if (System.Math.Abs(denom) < 0.0001f)
			{
				return false;
			}

			float numer = Vec4.Dot3(tagNormal, tagCenter - m_fingerRay.m_start);
			float t = numer / denom;
			Vec4 intersect = m_fingerRay.m_start + m_fingerRay.m_dir * t;
			Vec4 localIntersect = intersect - tagCenter;
			float halfTagWidth = 0.026250001f;
			float halfTagHeight = 0.042000003f;
			if (localIntersect.x < -halfTagWidth || 
				localIntersect.x > halfTagWidth ||
				localIntersect.y < -halfTagHeight ||
				localIntersect.y > halfTagHeight)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The same plane test against a fixed plane at z = -0.12. It accepts x in ±0.18 and y from
		/// -0.25 to about 0.05. The ray here is in world space, so the region does not turn with
		/// the pot.
		/// </summary>
		private bool IsFingerTouchingPot()
		{
			Vec4 surfaceNormal = new Vec4(0.0f, 0.0f, -1.0f);
			Vec4 surfacePoint = new Vec4(0.0f, 0.0f, -0.12f);

			float denom = Vec4.Dot3(surfaceNormal, m_fingerRay.m_dir);
			if (System.Math.Abs(denom) < 0.0001f)
			{
				return false;
			}

			float numer = Vec4.Dot3(surfaceNormal, surfacePoint - m_fingerRay.m_start);
			float t = numer / denom;
			Vec4 intersect = m_fingerRay.m_start + m_fingerRay.m_dir * t;
			float rectEdge = 0.17999999f;
			if (intersect.x < -rectEdge || intersect.x > rectEdge || intersect.y < -0.25f || intersect.y > 0.050000012f)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Hits only an active ladybug that has not been touched, as a sphere of radius 0.02 around
		/// its world center. A ladybug outside the pot with z &gt; 0.05, or one on the inner rim
		/// with z &lt; -0.05, is rejected first.
		/// </summary>
		private bool IsFingerTouchingLadybug()
		{
			const float ladybugHitRadius = 0.02f;

			if (m_ladybug.touched == true || m_ladybug.active == false)
			{
				return false;
			}

			Vec4 ladybugPosWS = LadybugUtils.GetLadybugCenterWS(m_ladybug, m_appData.m_garden.m_groupInstance.m_transform);

			// Early out; the ladybug is on the outside of the pot and a touch came from the inside (or vice-versa).
			if (m_ladybug.location == Ladybug.LadybugLocation.Outside && ladybugPosWS.z > 0.05f)
			{
				return false;
			}
			else if (m_ladybug.location == Ladybug.LadybugLocation.RimInside && ladybugPosWS.z < -0.05f)
			{
				return false;
			}

			Sphere volume;
			volume.m_center = ladybugPosWS;
			volume.m_radius = ladybugHitRadius;
			float time;
			bool isTouching = VolumeUtils.AreIntersecting(m_fingerRay, volume, out time);
			if (!isTouching)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Recomputes both rays on every move, then acts by state. GUI moves go to the buttons. A
		/// first move turns WaitingForMovement into EvaluatingMovement and both go through
		/// HandleWorldTouchMoved. A Pot touch turns the pot directly.
		/// </summary>
		public void TouchMoved(SingleTouchEvent touchEvent)
		{
			RayUtils.CalculateWorldRayFromScreenPos(out m_fingerRay, touchEvent.m_pos, m_cameraState.m_worldToCameraTransform, m_renderer.GetProjectionMatrix(), m_graphicsDevice.GetViewport(), m_graphicsDevice.GetScale());
			PlantGroup group = m_appData.m_garden.m_plantGroups[m_currentPot];
			RayUtils.Transform(out m_fingerRayInPotSpace, m_fingerRay, new Mat4(Mat4.Axis.YAxis, -group.m_yRotation));

			switch (m_touchState)
			{
				case PlantCareTouchState.GUI:
					HandleGuiTouchMoved(touchEvent);
					break;
				case PlantCareTouchState.WaitingForMovement:
					m_touchState = PlantCareTouchState.EvaluatingMovement;
					HandleWorldTouchMoved(touchEvent);
					break;
				case PlantCareTouchState.EvaluatingMovement:
					HandleWorldTouchMoved(touchEvent);
					break;
				case PlantCareTouchState.Pot:
					float maxRadiansPerSec = 9.0f;

					// Each move turns the pot by delta.x/100 radians, limited to ±9/30 = ±0.3. The
					// speed stored for the spin after release is that amount times 30/0.9. For
					// example, a delta of 20 gives 0.2 rad and about 6.67 rad/s.
					float rotationalMovement = Clamp.Do(-maxRadiansPerSec / 30.0f, maxRadiansPerSec / 30.0f, touchEvent.m_delta.x / 100.0f);
					group.m_yRotation += rotationalMovement;
					m_appData.m_garden.m_groupInstance.m_potRotationalSpeed = rotationalMovement * 30.0f / 0.9f;
					break;
				case PlantCareTouchState.Flicking:
					break;
				case PlantCareTouchState.World:
					break;
				default:
					break;
			}
			m_lastTouchMovementTimestamp = touchEvent.m_timestamp;
		}

		/// <summary>
		/// Offers the move to every button. If the Water button is no longer pushed after the move,
		/// watering stops for the current pot.
		/// </summary>
		private void HandleGuiTouchMoved(SingleTouchEvent touchEvent)
		{
			// Translate pos from UI space to OGL space.
			Vec2 pos = TouchEventUtils.TransformUIToOGLSpace(touchEvent.m_pos, DeviceParams.ScreenHeight);
			Vec2 startPos = TouchEventUtils.TransformUIToOGLSpace(touchEvent.m_startPos, DeviceParams.ScreenHeight);
			for (int i = 0; i < m_buttons.GetCount(); i++)
			{
				Button button = m_buttons[i];
				ButtonUtils.HandleTouchMoved(ref button, pos, startPos);
				m_buttons[i] = button;

				if (m_buttons[i].m_id == (int)PlantCareButton.Water)
				{
					if (!m_buttons[i].m_pushed)
					{
						PlantGroup group = m_appData.m_garden.m_plantGroups[m_currentPot];
						m_wateringController.Stop(ref group.m_water);
					}
				}
			}
		}

		private bool DidFlickHappen(SingleTouchEvent touchEvent)
		{
			float dx = touchEvent.m_pos.x - touchEvent.m_startPos.x;
			// Average horizontal speed since the touch began. For example, 200 units in 0.25 s is
			// 800, at least 700, so it is a flick. HandleWorldTouchMoved calls this only after
			// FlickTimeThreshold, so the divisor is never zero.
			float flickSpeed = System.Math.Abs(dx) / m_timeSinceTouchBegan;
			return flickSpeed >= PlantCareScreen.FlickMinSpeed;
		}

		/// <summary>
		/// Settles an undecided touch. While flick is still possible and the threshold time has not
		/// passed, the bits still hold Flick|World, so none of the == tests match and the state
		/// stays EvaluatingMovement. Once the flick bit is dropped, a lone World bit becomes World.
		/// A Pot bit becomes Pot at once.
		/// </summary>
		private void HandleWorldTouchMoved(SingleTouchEvent touchEvent)
		{
			if ((m_possibleNextTouchState & PossibleFlick) != 0)
			{
				if (m_timeSinceTouchBegan > FlickTimeThreshold) // Small additional time to give a flick a chance to happen.
				{
					if (DidFlickHappen(touchEvent))
					{
						m_touchState = PlantCareTouchState.Flicking;
						return;
					}
					else
					{
						// Any subsequent consideration of flux is impossible.
						m_possibleNextTouchState &= ~PossibleFlick;
					}
				}
			}

			if ((m_possibleNextTouchState & PossiblePot) != 0)
			{
				m_touchState = PlantCareTouchState.Pot;
			}
			else if (m_possibleNextTouchState == PossibleWorld)
			{
				m_touchState = PlantCareTouchState.World;
			}
			else if (m_possibleNextTouchState == PossibleTag)
			{
				m_touchState = PlantCareTouchState.Tag;
			}
			else if (m_possibleNextTouchState == PossibleLadybug)
			{
				// m_ladybug must be touched.
				m_touchState = PlantCareTouchState.Ladybug;
			}
		}

		/// <summary>
		/// Finishes a touch by state, then always clears it. A touch still in WaitingForMovement
		/// never moved, so it counts as a tap on the ladybug, the tag or a plant, in that order. An
		/// EvaluatingMovement touch that may still be a flick is judged by HandleFlickTouchEnded's
		/// own time and distance limits.
		/// </summary>
		public void TouchEnded(SingleTouchEvent touchEvent)
		{
			switch (m_touchState)
			{
				case PlantCareTouchState.GUI:
					HandleGuiTouchEnded(touchEvent);
					break;
				case PlantCareTouchState.Pot:
					// If the finger rested more than 0.05 s since its last move, the pot stops.
					// Otherwise it keeps the speed from the last move and UpdatePot lets it spin
					// down.
					if (touchEvent.m_timestamp - m_lastTouchMovementTimestamp > 0.05f)
					{
						m_appData.m_garden.m_groupInstance.m_potRotationalSpeed = 0.0f;
					}
					break;
				case PlantCareTouchState.Tag:
					HandleTagTouchEnded();
					break;
				case PlantCareTouchState.Ladybug:
					HandleLadybugTouchEnded(touchEvent.m_pos);
					break;
				case PlantCareTouchState.WaitingForMovement:
					if ((m_possibleNextTouchState & PossibleLadybug) != 0)
					{
						HandleLadybugTouchEnded(touchEvent.m_pos);
					}
					else if ((m_possibleNextTouchState & PossibleTag) != 0)
					{ 
						HandleTagTouchEnded();
					}
					else
					{
						HandleSingleTapTouchEnded(touchEvent);
					}
					break;
				case PlantCareTouchState.EvaluatingMovement:
					if ((m_possibleNextTouchState & PossibleFlick) != 0)
					{ 
						HandleFlickTouchEnded(touchEvent);
					}
					break;
				case PlantCareTouchState.Flicking:
					HandleFlickTouchEnded(touchEvent);
					break;
				default:
					break;
			}

			m_touchState = PlantCareTouchState.NoTouch;
		}

		/// <summary>
		/// Checks the ladybug hit again with the current ray, then marks the ladybug touched so it
		/// cannot reward twice. It plays a sound, records an analytics event and gives the reward
		/// for the type: fertilizer or color dust for uncommon, one credit for rare, and green
		/// thumb points for common or any other type.
		/// </summary>
		private void HandleLadybugTouchEnded(Vec2 pos)
		{
			bool isTouching = IsFingerTouchingLadybug();
			if (isTouching == false)
			{
				return;
			}

			m_ladybug.touched = true;

			AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.BugTouched], SoundInfo.SoundInfos[(int)SoundId.BugTouched].volume, Vec2.Zero, m_appData.m_audioSystem);
			AnalyticsUtils.RecordEvent("touch ladybug", "type", m_ladybug.type.ToString());

			switch (m_ladybug.type)
			{
				case Ladybug.LadybugType.Uncommon:
				{
					const float halfFertilizerChance = 0.5f;

					int numRewards = CalculateUncommonRewardCount(m_appData.m_random);
					// Fertilizer when the roll is 0.5 or less, color dust otherwise.
					float fertilizerRand = m_appData.m_random.GetFloat(0.0f, 1.0f);

					string rewardName;
					if (fertilizerRand <= halfFertilizerChance)
					{
						GameStateUtils.ChangeFertilizerTotal(ref m_appData.m_gameState, numRewards);
						rewardName = Loc.NSLocalizedString("Fertilizer", "Name of Fertilizer consumable");
					}
					else
					{
						GameStateUtils.ChangeColorDustTotal(ref m_appData.m_gameState, numRewards);
						rewardName = Loc.NSLocalizedString("Color Dust", "Name of Color Dust consumable");
					}

					string format;
					// The singular or plural sentence is chosen by count. The count fills {0} and
					// the consumable name fills {1}.
					if (numRewards > 1)
					{
						format = Loc.NSLocalizedString("You earned {0} doses of {1} for finding an uncommon ladybug.", "Message displayed with reward for touching uncommon ladybug");
					}
					else
					{
						format = Loc.NSLocalizedString("You earned {0} dose of {1} for finding an uncommon ladybug.", "Message displayed with reward for touching uncommon ladybug in singular");
					}

					string message = string.Format(format, numRewards, rewardName);
					string title = Loc.NSLocalizedString("Congratulations", "Congratulations");
					MessageInfo messageInfo = new MessageInfo(title, message);
					messageInfo.m_playSound = false;
					m_rootViewController.DisplayMessage(messageInfo);
					break;
				}
				case Ladybug.LadybugType.Rare:
				{
					GameStateUtils.ChangeCreditTotal(ref m_appData.m_gameState, 1);

					string message = Loc.NSLocalizedString("You earned 1 credit for finding a rare ladybug!", "Message displayed with reward for touching a rare ladybug");
					string title = Loc.NSLocalizedString("Congratulations", "Congratulations");
					MessageInfo messageInfo = new MessageInfo(title, message);
					messageInfo.m_playSound = false;
					m_rootViewController.DisplayMessage(messageInfo);
					break;
				}
				case Ladybug.LadybugType.Common:
				default:
				{
					// Award green thumb points.
					float randLevel = RandomUtils.GetFloatGaussian(m_appData.m_random, 0.0f, 1.0f, 10);
					// Truncates the roll times 15 and gives 10 points per level, with at least 10.
					// For example, 0.5 gives level 7 and 70 points, and any roll under 1/15 gives
					// 10.
					int levelMultiplier = (int)(randLevel * 15.0f);
					int points = System.Math.Max(10, levelMultiplier * 10);

					GameStateUtils.AwardGreenThumbPoints(ref m_appData.m_gameState, points);

					m_parentViewController.DisplayGreenThumbAward(points, pos);
					break;
				}
			}
		}

		/// <summary>
		/// Turns one uniform roll into a reward count of 3, 2 or 1.
		/// </summary>
		private int CalculateUncommonRewardCount(Random random)
		{
			const float threeRewardsCutoff = 0.05f;
			const float twoRewardsCutoff = 0.3f;

			// Rolls of 0.3 or more, 70% of the range, keep this single reward.
			int numRewards = 1;

			float exactQuantityArb = random.GetFloat(0.0f, 1.0f);

			// 5% chance of 3 rewards.
			if (exactQuantityArb < threeRewardsCutoff)
			{
				numRewards = 3;
			}
			// 25% chance of 2 rewards.
			else if (exactQuantityArb < twoRewardsCutoff)
			{
				numRewards = 2;
			}

			return numRewards;
		}

		/// <summary>
		/// Checks the tag hit again. It finds the tag's screen center, refreshes the unflipped
		/// textures, selects the tag at that point, switches to the tag modal mode, plays the flip
		/// sound and records analytics. UpdateTag swaps the textures when the flip passes halfway.
		/// </summary>
		private void HandleTagTouchEnded()
		{
			bool isTouching = IsFingerTouchingTag();
			if (!isTouching)
			{
				return;
			}

			Vec2 tagCenter;
			PlantTagUtils.GetTagCenterSS(out tagCenter, m_appData.m_garden.m_groupInstance.m_tag, m_appData.m_garden.m_groupInstance.m_transform, m_cameraState.m_worldToCameraTransform, m_renderer.GetProjectionMatrix(), m_graphicsDevice.GetViewport());
			UpdateTagTextureInPot(m_currentPot, false);
			m_appData.m_garden.m_groupInstance.m_tag.Select(tagCenter);
			m_parentViewController.SetTouchMode(PlantCareTouchMode.TagModal);

			AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.PlantTagFlipping], SoundInfo.SoundInfos[(int)SoundId.PlantTagFlipping].volume, Vec2.Zero, m_appData.m_audioSystem);
			
			AnalyticsUtils.RecordEvent("view plant tag");
		}

		/// <summary>
		/// Turns a quick, long horizontal release into a pot change. It rejects releases later than
		/// 0.4 s and moves of 50 or less, so dx is never zero past those checks. The sign of dx
		/// becomes the navigation direction, which gets a short update, and one of the slide sounds
		/// plays.
		/// </summary>
		private void HandleFlickTouchEnded(SingleTouchEvent touchEvent)
		{
			float dx = touchEvent.m_pos.x - touchEvent.m_startPos.x;
			if (m_timeSinceTouchBegan > PlantCareScreen.FlickTimeout)
			{
				return;
			}

			if (System.Math.Abs(dx) <= PlantCareScreen.FlickDistThreshold)
			{
				return;
			}

			Direction direction = (Direction)(int)Sign.Do(dx);
			bool hasNeighbor = m_navigationController.GetNextActiveNeighborInDir(-(int)direction) != -1;

			m_navigationController.Update(0.01f, direction);

			// Picks a sound at an offset from SoundId.SlideLeft chosen by GetInt(0, 2), so the
			// slide sounds are read as consecutive ids.
			int soundIndex = (int)SoundId.SlideLeft + m_appData.m_random.GetInt(0, 2);
			int slideSoundHandle = AudioSystemUtils.Play(m_resources.m_sounds[soundIndex], SoundInfo.SoundInfos[soundIndex].volume, Vec2.Zero, m_appData.m_audioSystem);
		}

		/// <summary>
		/// A tap selects the nearest plant the pot-space ray hits, within a 0.01 tolerance, and
		/// opens flower action mode on it. GetPlantInfo and SetPlantInfo are passed so the action
		/// controller can read and write the selected plant. A miss does nothing.
		/// </summary>
		private void HandleSingleTapTouchEnded(SingleTouchEvent touchEvent)
		{
			PlantGroup group = m_appData.m_garden.m_plantGroups[m_currentPot]; // Shorthand.
			int plantIndex = PlantGroupInstanceUtils.GetIndexOfClosestIntersectingPlant(m_fingerRayInPotSpace, 0.01f, m_appData.m_garden.m_groupInstance, group);
			if (plantIndex != -1)
			{
				m_appData.m_garden.m_groupInstance.m_selectedPlant = plantIndex;
				m_parentViewController.SetTouchMode(PlantCareTouchMode.FlowerModal);
				m_flowerActionController.EnterFlowerActionMode(group.m_plantInfos[plantIndex], group.m_yRotation, group, plantIndex, GetPlantInfo, SetPlantInfo, 0.0f);
			}
		}

		/// <summary>
		/// Returns the selected plant of the current pot, or null when none is selected.
		/// </summary>
		public PlantInfo? GetPlantInfo()
		{
			int selectedPlantIndex = m_appData.m_garden.m_groupInstance.m_selectedPlant;
			if (selectedPlantIndex == -1)
			{
				return null;
			}
			return m_appData.m_garden.m_plantGroups[m_currentPot].m_plantInfos[selectedPlantIndex];
		}

		/// <summary>
		/// Writes back into the selected slot, and ignores the call when no plant is selected.
		/// </summary>
		public void SetPlantInfo(PlantInfo plantInfo)
		{
			int selectedPlantIndex = m_appData.m_garden.m_groupInstance.m_selectedPlant;
			if (selectedPlantIndex != -1)
			{
				m_appData.m_garden.m_plantGroups[m_currentPot].m_plantInfos[selectedPlantIndex] = plantInfo;
			}
		}

		/// <summary>
		/// Offers the release to every button and runs the action of each one that reports a tap.
		/// </summary>
		private void HandleGuiTouchEnded(SingleTouchEvent touchEvent)
		{
			// Translate pos from UI space to OGL space.
			Vec2 pos = TouchEventUtils.TransformUIToOGLSpace(touchEvent.m_pos, DeviceParams.ScreenHeight);
			Vec2 startPos = TouchEventUtils.TransformUIToOGLSpace(touchEvent.m_startPos, DeviceParams.ScreenHeight);

			for (int i = 0; i < m_buttons.GetCount(); i++)
			{
				Button button = m_buttons[i];
				bool tapped = ButtonUtils.HandleTouchEnded(ref button, pos, startPos);
				m_buttons[i] = button;

				if (tapped)
				{
					PlantGroup group = m_appData.m_garden.m_plantGroups[m_currentPot];
					HandleButtonPush(button.m_id, group);
				}
			}
		}

		/// <summary>
		/// Runs a button's action. Overview stops looping sounds and opens the garden tab at the
		/// current pot's page. Water ends watering, which began on press. Fertilizer and GreenThumb
		/// open their screens. Reposition starts a 0.5 s camera move back to the default look-at,
		/// distance and tilt.
		/// </summary>
		private void HandleButtonPush(int id, PlantGroup group)
		{
			switch (id)
			{
				case (int)PlantCareButton.Overview:
				{
					StopLoopingSounds();
					AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.DashboardOpening], SoundInfo.SoundInfos[(int)SoundId.DashboardOpening].volume, Vec2.Zero, m_appData.m_audioSystem);
					// Integer division gives the garden page that holds the current pot.
					int currentRoom = m_currentPot / FlowerGardenUtils.NrPlantGroupsPerGarden;  
					if (m_rootViewController != null)
					{
						m_rootViewController.SetActiveTab(TabName.Garden, currentRoom);
						m_rootViewController.DisplayTabViewAnimated(true, TabName.Garden);
					}
					break;
				}
				case (int)PlantCareButton.Water:
					m_wateringController.Stop(ref group.m_water);
					break;
				case (int)PlantCareButton.Fertilizer:
					m_parentViewController.BringUpFertilizer();
					break;
				case (int)PlantCareButton.GreenThumb:
					m_parentViewController.BringUpGreenThumb();
					break;
				case (int)PlantCareButton.Reposition:
				{
					m_cameraInterp.active = true;
					m_cameraInterp.currentTime = 0.0f;
					m_cameraInterp.duration = 0.5f;
					m_cameraInterp.initialLookAt = m_cameraState.m_lookAt;
					m_cameraInterp.initialDist = m_cameraState.m_dist;
					m_cameraInterp.initialxRot = m_cameraState.m_xRot;
					m_cameraInterp.finalLookAt = PlantCameraParams.DefaultLookAt;
					m_cameraInterp.finalDist = PlantCameraParams.DefaultDist;
					m_cameraInterp.finalxRot = PlantCameraParams.DefaultXRot;
					break;
				}

				default:
					break;
			}
		}

		/// <summary>
		/// On cancel, only a Water tap is acted on, so a held watering stops. Taps on other buttons
		/// are dropped. The state is cleared in every case.
		/// </summary>
		public void TouchCancelled(SingleTouchEvent touchEvent)
		{
			if (m_touchState == PlantCareTouchState.GUI)
			{
				Vec2 pos = TouchEventUtils.TransformUIToOGLSpace(touchEvent.m_pos, DeviceParams.ScreenHeight);
				Vec2 startPos = TouchEventUtils.TransformUIToOGLSpace(touchEvent.m_startPos, DeviceParams.ScreenHeight);

				for (int i = 0; i < m_buttons.GetCount(); i++)
				{
					Button button = m_buttons[i];
					bool tapped = ButtonUtils.HandleTouchEnded(ref button, pos, startPos);
					m_buttons[i] = button;

					if (tapped && i == (int)PlantCareButton.Water)
					{
						PlantGroup group = m_appData.m_garden.m_plantGroups[m_currentPot];
						HandleButtonPush(button.m_id, group);
					}
				}
			}

			m_touchState = PlantCareTouchState.NoTouch;
		}

		public void TwoTouchBegan(TwoTouchEvent touchEvent)
		{
			// The Camera state matches no single-touch case, so TouchMoved and TouchEnded do
			// nothing for it.
			m_touchState = PlantCareTouchState.Camera;
		}

		public void TwoTouchMoved(TwoTouchEvent touchEvent)
		{
			if (m_touchState != PlantCareTouchState.Camera)
			{
				return;
			}

			// A change in finger distance above 2 screen-scale units counts as a pinch, with its
			// offset from the screen center. Anything smaller counts as a vertical pan at 1/8 of
			// the center's y movement. Both add up until UpdateCamera consumes them.
			if (System.Math.Abs(touchEvent.m_deltaDist) > 2.0f * DeviceParams.ScreenScaleX)
			{
				m_cameraInput.m_pinchDelta += touchEvent.m_deltaDist;
				m_cameraInput.m_pinchOffset = touchEvent.m_centerStart - 0.5f * new Vec2(DeviceParams.ScreenWidth, DeviceParams.ScreenHeight);
			}
			else
			{
				m_cameraInput.m_upDownAxis += touchEvent.m_deltaCenter.y / 8.0f;
			}
		}

		public void TwoTouchEnded(TwoTouchEvent touchEvent)
		{
		}

		public void Shake(float timestamp)
		{
		}

		/// <summary>
		/// Acts like tapping Overview.
		/// </summary>
		public void BackButton()
		{
			PlantGroup group = m_appData.m_garden.m_plantGroups[m_currentPot];
			HandleButtonPush((int)PlantCareButton.Overview, group);
		}

		/// <summary>
		/// Records the target pot in navigation and resets m_currentPot to -1. The next frame's
		/// UpdateNavigationController then sees the mismatch and switches through ChangeCurrentPot,
		/// whose flush returns early because nothing is current. The active flags of all pots are
		/// copied for navigation.
		/// </summary>
		public void SetCurrentPot(int index)
		{
			m_navigationController.m_currentPot = index;
			m_currentPot = -1;
			for (int i = 0; i < PlantGroupUtils.MaxPlantGroupCount; i++)
			{
				m_navigationController.m_activePots[i] = m_appData.m_garden.m_plantGroups[i].m_active;
			}
		}

		public int GetCurrentPot()
		{
			return m_currentPot;
		}

		/// <summary>
		/// Brings the current pot to a settled, saved state before leaving it. It fades the water
		/// button back in over 0.2 s, ends any watering and runs one plant update, completes color
		/// dust and stops its effect, checks achievements, clears the extra ground water, saves the
		/// group, and notifies the root view controller.
		/// </summary>
		public void FlushAndSyncCurrentPotState(float dt)
		{
			if (m_currentPot == -1)
			{
				return;
			}

			if (m_waterButtonTransparency.m_current < 0.9999f)
			{
				m_waterButtonTransparency.Start(m_waterButtonTransparency.m_current, 1.0f, 0.2f);
			}

			PlantGroup group = m_appData.m_garden.m_plantGroups[m_currentPot];

			if (m_wateringController.GetState() != WateringState.Inactive)
			{
				m_wateringController.TerminateAction(ref group.m_water, m_lastUpdateTime, ref m_ageInterpolator);

				// A zero x force is passed so the update only brings the plant up to date after
				// the watering ends.
				UpdatePlant(dt, 0.0f, group, m_appData.m_garden.m_groupInstance); // Ensures the simulation state is correct.
			}

			if (m_colorDust.m_active)
			{
				ColorDustApplicationUtils.Complete(group.m_growthInfos, ref m_colorDust);
			}

			if (m_colorDustEffect.m_active)
			{
				ColorDustEffectUtils.Stop(ref m_colorDustEffect);
			}

			AchievementInfoUtils.CheckForNewCompletedAchievementsGeneric(m_appData.m_achievementProcessor, m_appData.m_gameState.m_stats, m_appData.m_gameState, m_appData.m_garden, m_appData.m_seeds, m_lastUpdateTime);

			// Done with the water+sun boost.
			group.m_water.m_extraGroundWater = 0.0f;

			// Save state.
			SerializationUtils.SavePlantGroup(group, m_currentPot);
			m_rootViewController.PotChanged(m_currentPot);
		}

		/// <summary>
		/// Advances the touch timer. For a touch that has not moved, it drops the flick possibility
		/// after 0.2 s and turns a world-only touch into World after 0.3 s. For example, a still
		/// finger on empty space goes from Flick|World to World at 0.2 s and to the World state at
		/// 0.3 s, and from then on it pushes plants.
		/// </summary>
		private void UpdateTouch(float dt)
		{
			if (m_touchState != PlantCareTouchState.NoTouch)
			{
				m_timeSinceTouchBegan += dt;
			}

			if (m_touchState == PlantCareTouchState.WaitingForMovement)
			{
				// Disable flicking after a certain amount of time.
				if ((m_possibleNextTouchState & PossibleFlick) != 0)
				{
					if (m_timeSinceTouchBegan > FlickTimeThreshold) // Small additional time to give a flick a chance to happen.
					{
						// Any subsequent consideration of flux is impossible.
						m_possibleNextTouchState &= ~PossibleFlick;
					}
				}

				if (m_timeSinceTouchBegan > PlantCareScreen.TouchSelectionThreshold)
				{
					if (m_possibleNextTouchState == PossibleWorld)
					{
						m_touchState = PlantCareTouchState.World;
					}
				}
			}
		}

		/// <summary>
		/// Advances the flower action controller and clears the selection once the controller is
		/// inactive.
		/// </summary>
		private void UpdateFlowerActionController(float dt)
		{
			m_flowerActionController.Update(dt);
			
			// This is here (and not in FlushAndSync) because inputs should stop happening when the action Controller returns to idle.
			if (m_appData.m_garden.m_groupInstance.m_selectedPlant != -1 && m_flowerActionController.GetState() == FlowerActionControllerState.Inactive)
			{
				m_appData.m_garden.m_groupInstance.m_selectedPlant = -1;
				m_parentViewController.SetTouchMode(PlantCareTouchMode.Normal);
			}
		}

		/// <summary>
		/// Applies one unit of Fertilizer to the current pot, if possible.
		/// </summary>
		public void ApplyFertilizer()
		{
			PlantGroup group = m_appData.m_garden.m_plantGroups[m_currentPot];
			float maxAge = PlantGroupUtils.GetAgeForFullyGrown(group);
			float potDryFactor = PlantGroupUtils.GetDryFactorForPotIndex(m_currentPot);

			// Fertilizer is used up only if the watering controller accepts it. The use count
			// below goes up whether or not it does.
			if (m_wateringController.Fertilize(ref group.m_water, group.m_age, maxAge, 24.0f * potDryFactor))
			{
				GameStateUtils.ChangeFertilizerTotal(ref m_appData.m_gameState, -1);
			}

			group.m_fertilizerUseCount++;
		}

		/// <summary>
		/// Removes one Color Dust from the Garden and queues it for the current pot.
		/// </summary>
		public void ApplyColorDust()
		{
			// Takes one color dust unconditionally, builds the color change for the current pot,
			// counts it, and starts sparkles 0.01 above the highest flower with a sound.
			GameStateUtils.ChangeColorDustTotal(ref m_appData.m_gameState, -1);
			PlantGroup group = m_appData.m_garden.m_plantGroups[m_currentPot];
			ColorDustApplicationUtils.Generate(out m_colorDust, group, m_appData.m_seeds, m_appData.m_random);

			++group.m_colorDustCount;

			// Start the cool sparkle effect.
			PlantGroupInstance instance = m_appData.m_garden.m_groupInstance;
			float effectHeight = PlantGroupInstanceUtils.GetHighestFlowerHeight(instance, group) + 0.01f;
			ColorDustEffectUtils.Start(out m_colorDustEffect, effectHeight, m_appData.m_random);

			AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.DustingPlant], SoundInfo.SoundInfos[(int)SoundId.DustingPlant].volume, Vec2.Zero, m_appData.m_audioSystem);
		}

		/// <summary>
		/// Advances the tag's flip and rebuilds its textures when the flip crosses 0.5 in either
		/// direction, so the face changes halfway through the turn.
		/// </summary>
		private void UpdateTag(float dt, PlantGroup group, PlantGroupInstance instance)
		{
			bool wasFlipped = instance.m_tag.m_flip.m_current > 0.5f;
			instance.m_tag.Update(dt);
			bool isFlipped = instance.m_tag.m_flip.m_current > 0.5f;

			if (wasFlipped != isFlipped)
			{
				UpdateTagTextureInPot(m_currentPot, isFlipped);
			}
		}
	}
}
