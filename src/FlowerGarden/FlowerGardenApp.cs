using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using LanvaNor;


namespace FlowerGarden
{
	/// <summary>
	/// The game host. It maps the platform lifecycle events onto the app start and stop steps, and
	/// it runs water and growth updates.
	/// </summary>
	public class FlowerGardenApp : Microsoft.Xna.Framework.Game
	{
		// device screen dimensions
		const int deviceWidth = 480;
		const int deviceHeight = 800;
		
    	GraphicsDeviceManager graphics;
    	SpriteBatch spriteBatch;
    	Texture2D splash;
    	
    	RootViewController m_rootViewController;

		GraphicsDevice m_graphicsDevice;
		TweakRegistry m_registry;
		Resources m_resources;
		
		AppData m_appData;

		bool m_playAmbientSounds;

		double m_timeOfNextWaterStateUpdate;

        public FlowerGardenApp()
        {
        	Content.RootDirectory = "Content";
        	
        	// 166666 ticks is about 16.7 ms, so the target update rate is about 60 per second.
        	TargetElapsedTime = TimeSpan.FromTicks(166666);

        	// Extend battery life under lock.
        	InactiveSleepTime = TimeSpan.FromSeconds(1.0);
        	
        	graphics   = new GraphicsDeviceManager(this);
        	
        	graphics.PreferredBackBufferWidth  = deviceWidth;
        	graphics.PreferredBackBufferHeight = deviceHeight;
        	
        	// Vertical sync is off, so frame pacing relies on TargetElapsedTime alone.
        	graphics.SynchronizeWithVerticalRetrace = false;
        	
        	graphics.IsFullScreen = true;
        	

        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
			Renderer.Instance.Initialize(graphics.GraphicsDevice, Content);
			Renderer.Instance.LoadDefaultEffects(Content);


            // The renderer is set up before base.Initialize, which calls LoadContent, so the
            // splash screen can already draw. App setup runs after that.
            base.Initialize();

			SoundPlayer.Instance.Initialize(Content);

			DidFinishLaunchingWithOptions();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            splash = Renderer.Instance.LoadTexture(Content, "Default");
            spriteBatch = Renderer.Instance.CreateSpriteBatch();
            
            // Draw splash.
            Renderer.Instance.Clear(Color.Black);

			Renderer.Instance.Wireframe = false;
			Renderer.Instance.EnableDepthBuffer(false);
			
			Rectangle dest = new Rectangle( 0, 0, Renderer.Instance.DeviceWidth, Renderer.Instance.FullHeight );

			spriteBatch.Begin();
   			spriteBatch.Draw( splash, dest, Color.White );
			spriteBatch.End();

			// The splash is presented right away so it shows while the rest of launch runs.
			GraphicsDevice.Present();
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
			if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
			{
				Exit();
			}

            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
			
			// Get Input.
			KeyboardState kbState = Keyboard.GetState();
			
			GamePadState padState = GamePad.GetState(PlayerIndex.One);
			
			TouchCollection touchState = TouchPanel.GetState();

			// Update input Helpers
			InputHelpers.UpdateKeyboard();

			m_rootViewController.UpdateAccelerometer();

			// Play animations
			UIAnimationPlayer.Instance.Play();
			
			// Update root.
			m_rootViewController.Update(deltaTime, kbState, padState, touchState);
			
			// Close application if fireflies say so.
			if(GameScreenManager.Instance.ExitRequested)
			{
				Exit();
			}

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
			Renderer.Instance.Wireframe = false;
			Renderer.Instance.Wrap(true);

			// Set default buffers.
			Renderer.Instance.UnsetBuffers();

			// Update time.
			float dt = UpdateTime();
			
			// Update water state.
			if(m_appData.m_gameTime > m_timeOfNextWaterStateUpdate)
			{
				UpdateWaterState();
				// Between full updates, water and growth are recomputed at most once every 600
				// seconds of game time.
				m_timeOfNextWaterStateUpdate = m_appData.m_gameTime + 600.0;
			}
			
			m_rootViewController.DoFrame(dt);
			UIAlertView.DoFrame(m_graphicsDevice, dt);

            base.Draw(gameTime);
        }

        bool DidFinishLaunchingWithOptions()
		{	
			m_rootViewController = new RootViewController();
			
			AnalyticsUtils.Start();
			
			DeviceParamsUtils.Calculate();
			
			// Instanciate activity indicator and start animating.
			UIActivityIndicatorView activityIndicatorView = new UIActivityIndicatorView(UIActivityIndicatorViewStyle.UIActivityIndicatorViewStyleGray);
            activityIndicatorView.StartAnimating();
            activityIndicatorView.frame = Rect.CGRectMake( 
			Renderer.Instance.DeviceWidth / 2, (int)( Renderer.Instance.DeviceHeight * 0.875f ), 30, 30 );

			// The activity indicator is created and started but not kept anywhere.
			App_Initialize();	
			
			return true;
		}

        void App_Initialize()
		{
			m_graphicsDevice = Renderer.Instance.Device.FGDevice;
			
			Rect viewport = new Rect(0f, Renderer.Instance.FullHeight, 0, Renderer.Instance.DeviceWidth);
			
			m_graphicsDevice.SetViewport( viewport );
			
			// Set Screen Dimensions.
			GuiElementsSrc.SetScreenDimensions(Renderer.Instance.DeviceWidth, Renderer.Instance.FullHeight, 1f);

			// Initialize app data.
			m_appData = new AppData();

			// Initialize audio 
			m_playAmbientSounds = !AudioSystemUtils.IsIPodPlaying();
		
			// Ambient sounds are off while other music is already playing.
			AudioSystemUtils.Init(ref m_appData.m_audioSystem, true, !m_playAmbientSounds);
			
			// Initialize resources.
			bool isIPad = DeviceParams.IsiPad;
			m_resources = new Resources(isIPad, Content);
			
			// Initialize locsystem
			Loc.Initialize(UnityEngine.Application.systemLanguage.ToString());


			// Load Settings.
			SettingsUtils.Restore(ref m_appData.m_settings);

			// Load game.
			RestoreGameState();

			Sound.s_masterVolume = m_appData.m_settings.m_volume;
			m_appData.m_audioSystem.volumeFactor = m_appData.m_settings.m_volume;
	
			// Set time.
			UpdateTime();

			// Update water level and grow pots once.
			UpdateWaterState();
			
			// Seed random number generator with time.
			m_appData.m_random.SetSeed((int)(m_appData.m_gameTime));
			
			StatisticsUtils.LogAppLaunch(m_appData.m_gameState.m_stats, (float)m_appData.m_gameTime);
			
			m_rootViewController.Initialize(m_appData, m_graphicsDevice, m_registry, m_resources);

			m_appData.m_settings.m_cracked = IsAppCracked();

			// Invoke review request.
			if(m_appData.m_reviewRequest.ShouldAskForReviewAtLaunch())
			{
				var selector = new UIAnimation.AnimationDidStopSelector(AskForReview);
				
				UIAnimation.PerformSelector(selector, 5f);
			}
			
			// A fresh launch runs the same start step as a resume, which clears old notifications
			// and starts ambient sound.
			ApplicationDidBecomeActive();
		}
		
		bool IsAppCracked()
		{
			return false;
		}
		
		void AskForReview(object context)
		{
			m_appData.m_reviewRequest.AskForReview();
		}
		
		void RestoreGameState()
		{
			// garden refers to the same object as m_appData.m_garden, so changes made through
			// either one are shared.
			FlowerGarden garden = m_appData.m_garden;

			int firstLoadedVersion = -1;
        	for(int potIndex = 0; potIndex < PlantGroupUtils.MaxPlantGroupCount; ++potIndex)
			{
				int loadResult = SerializationUtils.LoadPlantGroup(ref garden.m_plantGroups[potIndex], potIndex);
				// Only the first pot that loads (a result above 0) is kept, scanning pots in index order.
				if(loadResult > 0 && firstLoadedVersion == -1)
				{
					firstLoadedVersion = loadResult;
				}
			}

			// Load bouquet.
			SerializationUtils.LoadBouquet(ref m_appData.m_bouquet);

			bool isGameStateValid = SerializationUtils.LoadGameState(ref m_appData.m_gameState);
							
    		// When the saved game state fails to load but a purchase key exists, the data is taken
    		// as restored and the tutorial is skipped.
    		if(!isGameStateValid)
			{
				// WARNING: This assumes that garden.m_gameState is correctly initialized.
        		string keychainToken = KeychainUtils.GetKey("fgpurchases");
        		if(keychainToken != null)
				{
					// This means the game was restored and all the data is safe.
					// Hence the tutorial is over.
					m_appData.m_gameState.m_tutorial.state = TutorialState.Done;
				}
			}

			BouquetRequestUtils.Load(ref m_appData.m_bouquetRequest);
			if(!BouquetRequestUtils.IsValid(m_appData.m_bouquetRequest, m_appData.m_seeds))
			{
				m_appData.m_bouquetRequest = new BouquetRequest(0);
			}

			// Check if the game was just installed. If it was, initialize all the slots with
			// a single plant type.
			if(firstLoadedVersion <= 0)
			{
				FlowerGardenUtils.SetUpDefaultGarden(m_appData.m_garden, m_appData.m_seeds, m_appData.m_random);
				SerializationUtils.SavePlantGroup(m_appData.m_garden.m_plantGroups[4], 4);
			}

			// Groups 3 to 5 are enabled on every launch, whatever was saved.
			garden.m_plantGroups[3].m_enabled = true;
			garden.m_plantGroups[4].m_enabled = true;
			garden.m_plantGroups[5].m_enabled = true;
	
			ShopCatalogUtils.UpdateSeenProductState(ref m_appData.m_shopCatalog, m_appData.m_settings.m_seenShopProducts);
						
			// This enables purchases from services other than the AppStore.
			PurchaseUtils.EnablePurchases(m_appData);

			// From AppStore to Keychain (because if garden states and transactions are out of synch, problems will arise).
			PurchaseUtils.UpdateKeychain(m_appData.m_gameState.m_purchases);

			// Restore some stuff which is not necessarily persisted.
			GameStateUtils.CheckForUnlockedSeedsByDefault(ref m_appData.m_gameState, m_appData.m_seeds);
									
			AchievementsStateUtils.Load(ref m_appData.m_achievementProcessor.m_state);
				
			// Update number of purchased consumables according to Keychain 
			GameStateUtils.UpdateConsumablesFromKeychain(ref m_appData.m_gameState);

			// Update amount of purchased points with green thumb from Keychain 
			GameStateUtils.UpdateGreenThumbPointsFromKeychain(ref m_appData.m_gameState);

			// Update purchases from keychain over the app data.
			GameStateUtils.RestorePurchasesFromKeychain(ref m_appData);

			// Update unlocked seeds from purchases.
			GameStateUtils.UpdateUnlockedSeedsFromKeychain(ref m_appData.m_gameState);
		}

		void ApplicationStarting()
		{
			// Remove system-badging related local notifications.
			RemoveWateringBadgeNotifications();
			
			if(m_playAmbientSounds)
			{
				m_resources.m_ambientSound.PlayTrack(m_appData.m_settings.m_backgroundMusicMode);
			
				float time = TimeUtils.GetCurrentHour();
				AmbientMode mode = TimeUtils.IsDay(time) ? AmbientMode.Day : AmbientMode.Night;
				m_resources.m_ambientSound.SetAmbientMode(mode);
			}

			m_rootViewController.IsStarting();
		}

		void ApplicationStopping(bool exiting)
		{		
			SaveGameState(exiting);

			m_resources.m_ambientSound.Stop();
			
			m_rootViewController.WillEnterBackground();
			
			// Schedule local notification.
			float waterThreshold = !m_appData.m_settings.m_vacationMode ?
				FGParams.SecondsBeforeDryNotification : 0f;
			int numPotsStarting = FlowerGardenUtils.GetPotCountDryingInLessThan(m_appData.m_garden, waterThreshold, m_appData.m_gameTime);
			if(!m_appData.m_settings.m_vacationMode)
			{
				AddWateringBadgeNotificationsStartingAt(numPotsStarting);
			}
		}

		void SaveGameState(bool exiting)
		{
			SerializationUtils.SaveGameState(m_appData.m_gameState);
			
			// Don't save states if the app is being closed, otherwise save is ready for next time.
			if(!exiting)
			{
				SerializationUtils.SaveBouquet(m_appData.m_bouquet);
			}
			
			// Save settings.
			m_rootViewController.GetSettings(ref m_appData.m_settings);
			m_appData.m_settings.m_seenShopProducts = (uint)ShopCatalogUtils.GetSeenProductFlags(m_appData.m_shopCatalog);
			SettingsUtils.Save(m_appData.m_settings);
		}

		float UpdateTime()
		{
			double gameTime = TimeUtils.GetAbsoluteTime();
			
			// Don't spend more time than MaxTimeStep at a time, to prevent stalls
			// like the app being suspended in the debugger.
			float dt = Clamp.Do(0.0f, 0.15f /* MaxTimeStep */, (float)(gameTime - m_appData.m_gameTime));

			m_appData.m_gameTime = gameTime;
			
			return dt;
		}
		
		void UpdateWaterState()
		{
			double gameTime = m_appData.m_gameTime;
			
			// When vacation mode is on, watering is settled to the current time,
			// so that on unlock water state is reset to a cure state.
			if(m_appData.m_settings.m_vacationMode)
			{
				// m_overwaterLevel stays the same in any case.
				for(int potIndex = 0; potIndex < PlantGroupUtils.MaxPlantGroupCount; ++potIndex)
				{
					if(!m_appData.m_garden.m_plantGroups[potIndex].m_active)
					{
						continue;
					}

					// WaterInfo is copied out, changed, and written back; changing the copy alone
					// would have no effect on the pot.
					WaterInfo waterInfo = m_appData.m_garden.m_plantGroups[potIndex].m_water;
					waterInfo.m_lastWateringTime = gameTime;
					waterInfo.m_lastWateringLevel = waterInfo.m_current;
					waterInfo.m_timeLastDry = gameTime;
					waterInfo.m_timeLastOverwater = gameTime;
					m_appData.m_garden.m_plantGroups[potIndex].m_water = waterInfo;
				}
			}
			else
			{
				// All pots update their water before any of them grows, so growth sees this
				// frame's water.
				for(int potIndex = 0; potIndex < PlantGroupUtils.MaxPlantGroupCount; ++potIndex)
				{
					float dryFactor = PlantGroupUtils.GetDryFactorForPotIndex(potIndex);
					PlantGroupUtils.UpdateWater(m_appData.m_garden.m_plantGroups[potIndex], gameTime, dryFactor);
				}
				
				for(int groupIndex = 0; groupIndex < PlantGroupUtils.MaxPlantGroupCount; ++groupIndex)
				{	
					PlantGroupUtils.Grow(ref m_appData.m_garden.m_plantGroups[groupIndex]);
				}
			}
		}
		
		void AddWateringBadgeNotificationsStartingAt(int count)
		{
			int numScheduledPots = 0;
			float[] scheduledTimes = new float[PlantGroupUtils.MaxPlantGroupCount];
			for(int potIndex = 0; potIndex < PlantGroupUtils.MaxPlantGroupCount; ++potIndex)
			{
				PlantGroup group = m_appData.m_garden.m_plantGroups[potIndex];
				
				if(!group.m_active)
				{
					continue;
				}
				
				// Pots with a dry level near zero or below are never scheduled.
				if(group.m_water.m_dryLevel < 0.0001f)
				{
					continue;
				}
				
				float dryFactor = PlantGroupUtils.GetDryFactorForPotIndex(potIndex);
				float timeUntilDry = PlantGroupUtils.GetSecondsUntilDry(group, m_appData.m_gameTime, dryFactor);
			
				// Skip pots which will dry out before the warning threshold.
				if(timeUntilDry <= FGParams.SecondsBeforeDryNotification)
				{
					continue;
				}
				
				scheduledTimes[numScheduledPots++] = timeUntilDry - FGParams.SecondsBeforeDryNotification;
			}
			
			// Sort scheduled times.
			Array.Sort(scheduledTimes, 0, numScheduledPots);
			
			const int maxBadges = 40;
			// At most 40 notifications are considered, and they are taken from the soonest times.
			int trueNumBadges = System.Math.Min(numScheduledPots, maxBadges);

			List<int> ids = new List<int>(trueNumBadges);
			
			// Schedule
			float previousScheduledTime = -10000f;
			for(int badgeIndex = 0; badgeIndex < trueNumBadges; ++badgeIndex)
			{
				float current = scheduledTimes[badgeIndex];
				float dt = current - previousScheduledTime;
				
				// Skip scheduling too close to eachother.
				if(m_appData.m_settings.m_localNotifications && dt >= 3600f /* OneHourInSeconds */)
				{
					string body = Loc.NSLocalizedString(
						               "Some flowers are about to dry out.",
						               "String indicating that flowers are almost dry.");
					
					string action = Loc.NSLocalizedString(
						               "Water them",
						               "String telling the user to water the flowers.");
					
					int id = EtceteraAndroid.scheduleNotification((long)scheduledTimes[badgeIndex], 
						body, 
						action,
						body, 
						null);
					
					ids.Add(id);
					previousScheduledTime = current;
				}
			}
			
			if(ids.Count > 0)
			{
				// The ids are stored so RemoveWateringBadgeNotifications can cancel them on the
				// next start.
				SerializationUtils.SaveNotifications(ids);
			}
		}

		void RemoveWateringBadgeNotifications()
		{
			List<int> ids = SerializationUtils.LoadNotifications(true);
			
			for(int notificationIndex = 0; notificationIndex < ids.Count; ++notificationIndex)
			{
				EtceteraAndroid.cancelNotification(ids[notificationIndex]);
			}
		}

		void ApplicationDidBecomeActive()
		{
			ApplicationStarting();
		}

		void ApplicationWillEnterForeground()
		{
			AnalyticsUtils.Resume();

			m_playAmbientSounds = !AudioSystemUtils.IsIPodPlaying();
			
			AudioSystemUtils.Restore(ref m_appData.m_audioSystem, !m_playAmbientSounds);
			
			UpdateTime();
			UpdateWaterState();
			m_appData.m_random.SetSeed((int)(m_appData.m_gameTime));
			
			m_rootViewController.WillEnterForeground();
		}

		void ApplicationDidEnterBackground()
		{
			AudioSystemUtils.Resign(ref m_appData.m_audioSystem);
			
			AnalyticsUtils.Stop();
		}
		
		void ApplicationWillResignActive()
		{
			ApplicationStopping(false);
		}
		
		void ApplicationWillTerminate()
		{
			ApplicationStopping(true);
			AnalyticsUtils.Stop();
		}

		void Dealloc()
		{
			AudioSystemUtils.Shutdown(ref m_appData.m_audioSystem);
			
			m_appData = null;
			
			m_resources = null;
			m_registry = null;
			m_graphicsDevice = null;
			m_rootViewController.Dealloc();
			m_rootViewController = null;
		}

		public void OnApplicationPause()
		{
			// Pausing saves without exiting, schedules notifications, and then releases audio.
			ApplicationWillResignActive();
			ApplicationDidEnterBackground();
		}
		
		public void OnApplicationResume()
		{
			// Resuming brings water up to date before the start step cancels the notifications
			// that were scheduled.
			ApplicationWillEnterForeground();
			ApplicationDidBecomeActive();
		}
		
		public void OnApplicationQuit()
		{
			ApplicationWillTerminate();
		}
	}

}
