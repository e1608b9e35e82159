/*
 * Runs the plant-care tab: it owns a PlantCareScreen, two modal touch handlers and lazily built
 * fertilizer and green-thumb popups, and decides which of them receives touches. The OpenGL view
 * has a single m_touchHandler slot, and whichever object was assigned last gets every touch. The
 * constructor builds the handlers and calls ViewDidLoad before any frame runs. Each visit runs
 * WillAppear, which refreshes time-of-day resources, then DidAppear, which may roll a daily random
 * event and turn input and the accelerometer on. On leaving, WillDisappear flushes the pot state
 * and blocks input, and DidDisappear saves the plant group, bouquet and game state and drops both
 * popups.
 */
using System;
using LanvaNor;

namespace FlowerGarden
{
	/// <summary>
	/// Implements IGreenThumbParent and MessageDelegate so the green-thumb popup and the root
	/// controller's message display can call back into it through GreenThumbDismissed,
	/// MessageWillAppear and MessageDidDisappear.
	/// </summary>
	public class PlantCareViewController : UIViewController, IGreenThumbParent, MessageDelegate
	{
	#region Members
		
		RootViewController m_parentViewController;
		
		AppData m_appData;
		GraphicsDevice m_graphicsDevice;
		Resources m_resources;
		OpenGLView m_openGLView;
		
		PlantCareScreen m_plantCare; // non-modal touch handler
		PlantCareFlowerTouchHandler m_flowerTouchHandler; // modal touch handler for flower
		TagTouchHandler m_tagTouchHandler; // modal touch handler for tag
		
		/// <summary>
		/// Shared by PlantCareScreen and the flower touch handler, so actions started from either
		/// one go through the same controller.
		/// </summary>
		FlowerActionController m_flowerActionController;
		
		float m_hourOffset;
		int m_lastSeenBouquetCount;
		
		public bool isVisible;
		/// <summary>
		/// True from MessageWillAppear until MessageDidDisappear.
		/// </summary>
		bool m_messageDisplayed;
		
		FertilizerViewController m_fertilizerViewController;
		
		GreenThumbViewController m_greenThumbViewController;
		
		UILabel m_greenThumbAwardLabel;
		/// <summary>
		/// Seconds since DisplayGreenThumbAward last showed the label. DisplayGreenThumbAward
		/// resets it, DoFrame advances it, and it drives the rise, the fade and the removal.
		/// </summary>
		float m_timeDisplayingAward;
		
	#endregion Members
		
		public PlantCareViewController(AppData appData, GraphicsDevice graphicsDevice, Resources resources, RootViewController root, OpenGLView openGLView)
		{
			this.title = "Plant";
			
			m_appData = appData;
			m_graphicsDevice = graphicsDevice;
			m_resources = resources;
			m_parentViewController = root;
			m_openGLView = openGLView;
			
			// Built first because both PlantCareScreen and the flower touch handler take it in
			// their constructors.
			m_flowerActionController = new FlowerActionController(m_appData, m_resources, 7);
			
			m_plantCare = new PlantCareScreen(m_appData, m_flowerActionController, m_graphicsDevice, m_resources, false, this, m_parentViewController);
			m_flowerTouchHandler = new PlantCareFlowerTouchHandler(m_flowerActionController);
			// The tag handler is bound to the tag of the garden's group instance.
			m_tagTouchHandler = new TagTouchHandler(m_appData.m_garden.m_groupInstance.m_tag, this, m_appData.m_audioSystem, resources);
			
			// The non-modal screen receives touches until a modal mode or popup takes the slot.
			m_openGLView.m_touchHandler = m_plantCare;
			
			// Called here so resources are loaded and the award label exists before the first
			// DoFrame, which reads the label without a null check.
			ViewDidLoad();
		}

		void ViewDidLoad()
		{
			m_resources.LoadPlantCareResources();
			this.view.frame = Rect.CGRectMake(0, 0, DeviceParams.ScreenWidth, DeviceParams.ScreenHeight);
			
			// One label is built here and reused for every award; DisplayGreenThumbAward only
			// changes its text, position and alpha.
			m_greenThumbAwardLabel = new UILabel("greenThumbAwardLabel");
			m_greenThumbAwardLabel.frame = Rect.CGRectMake(0, 0, 100, 20);
			
			m_greenThumbAwardLabel.font = Renderer.Instance.LoadFont("droid20bold");
			m_greenThumbAwardLabel.scale = 0.75f;
			m_greenThumbAwardLabel.alignCenter = true;
			m_greenThumbAwardLabel.textColor = new Color(0.6f, 0.9f, 0.65f, 1);
		}
		/// <summary>
		/// Undoes ViewDidLoad; it is called only from Dealloc.
		/// </summary>
		void ViewDidUnload()
		{
			m_greenThumbAwardLabel = null;
			m_resources.UnloadPlantCareResources();
		}
		
		public override void Dealloc()
		{
			ViewDidUnload();
			
			m_tagTouchHandler = null;
			m_flowerTouchHandler = null;
			m_plantCare = null; // careful with this
			
			m_flowerActionController = null;
			
			base.Dealloc();
		}
		
		public void SetCurrentPot(int index)
		{
			m_plantCare.SetCurrentPot(index);
		}
		public int GetCurrentPot()
		{
			return m_plantCare.GetCurrentPot();
		}
		
		/// <summary>
		/// The award label rises 7 units per second and stays opaque for the first second. It then
		/// fades linearly over the next second and is removed after two seconds; at 1.5 s, t is 0.5
		/// and alpha is 0.5. The screen is then stepped with the view's x force and the whole view
		/// tree is drawn at the origin.
		/// </summary>
		public void DoFrame(float dt, double localTime)
		{
			// A label with a superview is on screen. Once it has been removed, none of this block
			// runs.
			if(m_greenThumbAwardLabel.superview != null)
			{
				m_timeDisplayingAward += dt;
				m_greenThumbAwardLabel.y -= 7 * dt;
				if(m_timeDisplayingAward > 1)
				{
					float t = (m_timeDisplayingAward - 1) / 1;
					m_greenThumbAwardLabel.alpha = Lerp.Do(1, 0, t);
				}
				if(m_timeDisplayingAward > 2)
				{
					m_greenThumbAwardLabel.RemoveFromSuperview();
				}
			}
			
			m_plantCare.DoFrame(dt, localTime, m_openGLView.m_xForce);
			view.Draw(m_graphicsDevice, new Vec2(0, 0));
		}

		/// <summary>
		/// Input is disabled and the accelerometer stopped here, and DidAppear turns both back on.
		/// </summary>
		public override void TabViewControllerWillDisappear()
		{
			if(m_plantCare != null){
				m_plantCare.FlushAndSyncCurrentPotState(0.01f);
			}
			
			isVisible = false;
			
			m_openGLView.StopAccelerometer();
			
			view.userInteractionEnabled = false;
		}
		
		public override void TabViewControllerDidDisappear()
		{
			// A negative index means no pot is selected, so no plant group is saved. The bouquet
			// and game state are saved either way.
			int pot = m_plantCare.GetCurrentPot();
			if(pot >= 0)
			{
				SerializationUtils.SavePlantGroup(m_appData.m_garden.m_plantGroups[pot], pot);
			}
			SerializationUtils.SaveBouquet(m_appData.m_bouquet);
			SerializationUtils.SaveGameState(m_appData.m_gameState);
			
			// Both popups are dropped so the next BringUp call builds a fresh controller.
			if(m_fertilizerViewController != null)
			{
				m_fertilizerViewController.view.RemoveFromSuperview();
				m_fertilizerViewController = null;
			}
			if(m_greenThumbViewController != null)
			{
				m_greenThumbViewController.view.RemoveFromSuperview();
				m_greenThumbViewController = null;
			}
			
			// Cleared so touches are not routed into this tab while it is hidden. WillAppear
			// assigns the handler again.
			m_openGLView.m_touchHandler = null;
		}
		
		/// <summary>
		/// Runs one short frame at the end so the view is updated and drawn before it appears.
		/// </summary>
		public override void TabViewControllerWillAppear()
		{
			m_openGLView.m_touchHandler = m_plantCare;
			
			UpdateTimeOfDayResources();
			m_plantCare.UpdateButtons();
			
			// Make sure to reset the group instance so that
			// the text gets applied again in case text language
			// has been changed.
			m_appData.m_garden.m_groupInstance.Reset();
			
			isVisible = true;
			DoFrame(.01f, 0);
		}
		
		/// <summary>
		/// Background and ambient sound are refreshed for the current hour only when the tab is
		/// visible, since WillAppear refreshes them anyway on the next visit. Buttons are refreshed
		/// in both cases.
		/// </summary>
		public void WillEnterForeground()
		{
			if(isVisible)
			{
				UpdateTimeOfDayResources();
			}
			
			m_plantCare.UpdateButtons();
		}
		public void WillEnterBackground()
		{
			m_plantCare.StopLoopingSounds();
			if(m_plantCare != null){
				m_plantCare.FlushAndSyncCurrentPotState(0.01f);
			}
		}
		
		/// <summary>
		/// Allows at most one roll per 86400 seconds. With the last check at T, a call at T+3600
		/// returns None and leaves the check time unchanged, while a call at T+90000 records the
		/// new time and may roll. A clock earlier than the stored time also returns None. The time
		/// is recorded before the vacation check, so a day spent in vacation mode still uses up its
		/// roll.
		/// </summary>
		RandomEventType GetRandomEvent()
		{
			double lastCheckTime = m_appData.m_gameState.m_stats.m_lastRandomEventCheckTime;
			double currentTime = TimeUtils.GetAbsoluteTime();
			
			if((currentTime <= lastCheckTime) || ((currentTime - lastCheckTime) < 86400))
			{
				return RandomEventType.None;
			}
			
			//We're updating this regardless of whether an event will be deemed to occur or not.
			m_appData.m_gameState.m_stats.m_lastRandomEventCheckTime = currentTime;
			
			if(m_appData.m_settings.m_vacationMode)
			{
				return RandomEventType.None;
			}
			
			return RandomEventUtils.GenerateEvent(m_appData.m_random);
		}
		
		/// <summary>
		/// Chooses the background from the current hour and switches ambient sound between day and
		/// night modes.
		/// </summary>
		void UpdateTimeOfDayResources()
		{
			float hour = TimeUtils.GetCurrentHour();
			m_plantCare.SetBackgroundForHour(hour);
			AmbientMode mode = TimeUtils.IsDay(hour) ? AmbientMode.Day : AmbientMode.Night;
			m_resources.m_ambientSound.SetAmbientMode(mode);
		}
		
		/// <summary>
		/// Skipped on first launch. The game state is saved even when no event fires, because
		/// GetRandomEvent may have advanced the last check time.
		/// </summary>
		public override void TabViewControllerDidAppear()
		{
			GameState state = m_appData.m_gameState;
			
			if(!StatisticsUtils.IsFirstLaunch(state.m_stats))
			{
				RandomEventType type = GetRandomEvent();
				if(type != RandomEventType.None)
				{
					ApplyRandomEvent(type);
				}
				
				SerializationUtils.SaveGameState(m_appData.m_gameState);
			}

			view.userInteractionEnabled = true;
			m_openGLView.StartAccelerometer();
		}
		
		/// <summary>
		/// Any mode not listed throws, so a new PlantCareTouchMode value needs a case here.
		/// </summary>
		public void SetTouchMode(PlantCareTouchMode mode)
		{
			switch(mode)
			{
			case PlantCareTouchMode.Normal:
				m_openGLView.m_touchHandler = m_plantCare;
				break;
			case PlantCareTouchMode.FlowerModal:
				m_openGLView.m_touchHandler = m_flowerTouchHandler;
				break;
			case PlantCareTouchMode.TagModal:
				m_openGLView.m_touchHandler = m_tagTouchHandler;
				break;
			default:
				throw new Exception("Unknown touch mode");
			}
		}

		/// <summary>
		/// Reuses the popup until DidDisappear drops it, and hands it the touch slot;
		/// GreenThumbDismissed gives the slot back to the screen.
		/// </summary>
		public void BringUpGreenThumb(){
			if(m_greenThumbViewController == null)
			{
				m_greenThumbViewController = new GreenThumbViewController(this, m_parentViewController, m_appData.m_gameState, m_appData.m_audioSystem, m_resources, true);
			}
			m_greenThumbViewController.Display(view, m_appData.m_gameState);
			m_openGLView.m_touchHandler = m_greenThumbViewController;
		}
		
		public bool IsGreenThumbDisplayed()
		{
			return (m_greenThumbViewController != null) && !(m_greenThumbViewController.view.superview == null);
		}
		public void GreenThumbDismissed()
		{
			SetTouchMode(PlantCareTouchMode.Normal);
		}
		
		/// <summary>
		/// For example, 5 points shows "+5" centred 50 units above pos. Calling it again while the
		/// label is showing restarts the animation from full opacity.
		/// </summary>
		public void DisplayGreenThumbAward(int points, Vec2 pos)
		{
			string text = string.Format("+{0}", points);
			m_greenThumbAwardLabel.text = text;
			m_greenThumbAwardLabel.center = Vec2.CGPointMake(pos.x, pos.y - 50);
			m_greenThumbAwardLabel.alpha = 1;
			view.AddSubview(m_greenThumbAwardLabel);
			m_timeDisplayingAward = 0;
		}
		
		/// <summary>
		/// Reads the plant group at the current pot index directly, so a pot must be selected. The
		/// plant counts as grown once its age reaches the fully grown age.
		/// </summary>
		public void BringUpFertilizer(){
			if(m_fertilizerViewController == null)
			{
				m_fertilizerViewController = new FertilizerViewController(this, m_parentViewController, m_appData.m_audioSystem, m_resources);
			}
			
			int pot = m_plantCare.GetCurrentPot();
			PlantGroup group = m_appData.m_garden.m_plantGroups[pot];
			float ageForFullyGrown = PlantGroupUtils.GetAgeForFullyGrown( group );
			bool isGrown = group.m_age >= ageForFullyGrown;
			int plantCount = PlantGroupUtils.GetPlantCount( group );
			
			m_fertilizerViewController.Display(view, isGrown, plantCount, m_appData.m_gameState);
			m_openGLView.m_touchHandler = m_fertilizerViewController;
		}
		
		public bool IsFertilizerDisplayed()
		{
			return (m_fertilizerViewController != null) && (m_fertilizerViewController.view.superview != null);
		}
		public void FertilizerDismissed()
		{
			SetTouchMode(PlantCareTouchMode.Normal);
		}
		
		/// <summary>
		/// Does nothing when no fertilizer is left. Otherwise the screen applies it, the game state
		/// is saved and an analytics event is recorded.
		/// </summary>
		public void ApplyFertilizer()
		{
			if(m_appData.m_gameState.m_fertilizerCount <= 0)
			{
				return;
			}
			
			m_plantCare.ApplyFertilizer();
			
			SerializationUtils.SaveGameState(m_appData.m_gameState);
			
			AnalyticsUtils.RecordEvent("apply fertilizer", new string[0]);
		}
		/// <summary>
		/// Follows the same pattern as ApplyFertilizer, but uses the color dust count.
		/// </summary>
		public void ApplyColorDust()
		{
			if(m_appData.m_gameState.m_colorDustCount <= 0)
			{
				return;
			}
			
			m_plantCare.ApplyColorDust();
			
			SerializationUtils.SaveGameState(m_appData.m_gameState);
			
			AnalyticsUtils.RecordEvent("apply color dust", new string[0]);
		}
		
		/// <summary>
		/// Each case fills result through its out parameter, and an unknown type gets a result
		/// built from 0. When no message is wanted the method returns early, so the pot is not
		/// switched either. Otherwise the pot is switched when one is given, and a dated message is
		/// shown after a delay of 1, with callbacks to this controller under context 0.
		/// </summary>
		void ApplyRandomEvent(RandomEventType eventType)
		{
			RandomEventResult result;
			
			switch(eventType)
			{
			case RandomEventType.GreenThumb:
				RandomEventUtils.ApplyGreenThumb(out result, ref m_appData.m_gameState, ref m_appData.m_achievementProcessor, m_appData.m_random);
				break;
			case RandomEventType.FullBloom:
				RandomEventUtils.ApplyFullBloom(out result, m_appData.m_garden, ref m_appData.m_gameState, m_appData.m_seeds, ref m_appData.m_achievementProcessor, m_appData.m_random, m_parentViewController);
				break;
			case RandomEventType.Rain:
				RandomEventUtils.ApplyRain(out result, m_appData.m_garden, ref m_appData.m_gameState, m_appData.m_seeds, ref m_appData.m_achievementProcessor, m_parentViewController);
				break;
			case RandomEventType.FlowerSpread:
				RandomEventUtils.ApplyFlowerSpread(out result, m_appData.m_garden, m_appData.m_seeds, m_appData.m_random, m_parentViewController);
				break;
			case RandomEventType.FertilizerDelivered:
				RandomEventUtils.ApplyFertilizerDelivered(out result, ref m_appData.m_gameState, m_appData.m_random);
				break;
			case RandomEventType.FoundFertilizer:
				RandomEventUtils.ApplyFoundFertilizer(out result, ref m_appData.m_gameState, m_appData.m_random);
				break;
			case RandomEventType.ExtraColorDust:
				RandomEventUtils.ApplyExtraColorDust(out result, ref m_appData.m_gameState, m_appData.m_random);
				break;
			case RandomEventType.PerfectWeather:
				RandomEventUtils.ApplyPerfectWeather(out result, m_appData.m_garden, ref m_appData.m_gameState, m_appData.m_seeds, ref m_appData.m_achievementProcessor, m_parentViewController);
				break;
			default:
				result = new RandomEventResult(0);
				break;
			}
			
			if(!result.m_displayMessage)
			{
				return;
			}
			
			if(result.m_potToSwitchTo > -1)
			{
				SetCurrentPot(result.m_potToSwitchTo);
			}
			
			MessageInfo info = new MessageInfo(result.m_title, result.m_message);
			info.m_displayDate = true;
			info.m_delay = 1;
			info.m_delegate = this;
			info.m_context = 0;
			m_parentViewController.DisplayMessage(info);
		}
		
		/// <summary>
		/// Input stays blocked between these two callbacks while the root controller shows a
		/// message.
		/// </summary>
		public void MessageWillAppear(int context)
		{
			this.view.userInteractionEnabled = false;
			m_messageDisplayed = true;
		}
		public void MessageDidDisappear(int context)
		{
			this.view.userInteractionEnabled = true;
			m_messageDisplayed = false;
		}
		
		/// <summary>
		/// Returns null when no pot is selected, matching the negative-index check in DidDisappear.
		/// </summary>
		public PlantGroup GetActivePlantGroup()
		{
			int pot = m_plantCare.GetCurrentPot();
			if(pot < 0)
			{
				return null;
			}
			
			return m_appData.m_garden.m_plantGroups[pot];
		}
		
		public bool IsWatering()
		{
			return m_plantCare.IsWateringActive();
		}
		
		public bool IsPlantGrowing()
		{
			return m_plantCare.IsPlantGrowing();
		}
	}
}
