/*
 * Coordinates the game's top-level screens. Four tab screens sit in a tab bar (garden overview,
 * bouquet, seeds, shop), and a plant-care screen slides in over them; the tutorial overlay, pop-up
 * messages and the clock and vacation-mode prompts are handled here too. Initialize must run
 * first: it builds every child controller around one shared AppData and OpenGLView, then restores
 * the tab or pot saved in settings. Each frame the host calls Update, which passes input to the
 * OpenGLView, and DoFrame, which ticks only the visible screen, advances the tutorial and draws
 * the view tree. m_currentTab holds a TabName while a tab is shown and -1 while plant care is
 * shown, and GetSettings saves it for the next Initialize.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Graphics;
using LanvaNor;

namespace FlowerGarden
{
    /// <summary>
    /// Acts as the UIAlertViewDelegate for its own vacation-mode alert, so
    /// DidDismissWithButtonIndex below receives that alert's answer.
    /// </summary>
    public class RootViewController : UIViewController, UIAlertViewDelegate
    {
        /// <summary>
        /// Length in seconds of the slide between the tab bar and plant care. A non-animated switch
        /// uses 0 instead.
        /// </summary>
        private const float PlantOverviewTransitionDuration = 0.3f;

        /// <summary>
        /// Plant care is not in the tab bar's list. It is shown by sliding the tab bar view off to
        /// the left and this view into place.
        /// </summary>
        private PlantCareViewController    m_plantCareViewController;
        private OverviewViewController     m_overviewViewController;
        private BouquetViewController      m_bouquetViewController;
        private SeedsViewController        m_seedsViewController;
        private ShopViewController         m_shopViewController;
        private Resources                  m_resources;
        private TutorialViewController     m_tutorialViewController;
    
        private AppData                    m_appData;        

        private UITabBarController         m_tabBarController;
        private MessageViewController      m_messageViewController;
        private ShopCatalogPriceDownloader m_priceDownloader;
        /// <summary>
        /// One view shared by every child controller. Update forwards input to it, and
        /// DisplayMessage hands it the message controller.
        /// </summary>
        private OpenGLView                 m_openGLView;
        /// <summary>
        /// Non-null only while the vacation alert is up. AskAboutVacationMode checks it so a second
        /// scheduled prompt never opens another alert, and DidDismissWithButtonIndex clears it.
        /// </summary>
        private UIAlertView                m_vacationModeAlert;

        /// <summary>
        /// Compared with and assigned to the tab bar's selectedIndex by casting. That relies on the
        /// TabName values following the order of viewControllers: Garden, Bouquet, Seeds, Shop. A
        /// value of -1 means plant care is showing, and GetTab returns null for it.
        /// </summary>
        private TabName             m_currentTab;

        // cached for use after animating to garden screen
        private ShopProduct?        m_productToReport;
        /// <summary>
        /// Amount shown in the reward message for m_productToReport. Both are cleared once the
        /// delayed report has run.
        /// </summary>
        private int                 m_productAmountToReport;

        private GraphicsDevice m_graphicsDevice;

        public RootViewController()
        {
        }

        public void Initialize (AppData data, GraphicsDevice graphicsDevice, TweakRegistry registry, Resources resources)
        {
            m_graphicsDevice = graphicsDevice;
            // Starts at -1 so the first SetActiveTab or DisplayPlantCareViewAnimated finds no tab
            // to send disappear events to.
            m_currentTab = (TabName)(-1);

            m_appData = data;
            m_resources = resources;

            m_openGLView = new OpenGLView(graphicsDevice, this);
            m_openGLView.multipleTouchEnabled = true;

            m_priceDownloader = new ShopCatalogPriceDownloader(m_appData);
            m_plantCareViewController = new PlantCareViewController(data, graphicsDevice, resources, this, m_openGLView);
            m_overviewViewController = new OverviewViewController(data, graphicsDevice, resources, m_openGLView);
            m_overviewViewController.m_parentViewController = this;
            m_bouquetViewController = new BouquetViewController(data, graphicsDevice, resources, m_openGLView);
            m_bouquetViewController.m_parentViewController = this;
            m_seedsViewController = new SeedsViewController(data, graphicsDevice, resources, m_openGLView);
            m_seedsViewController.m_parentViewController = this;
            m_shopViewController = new ShopViewController(data, graphicsDevice, resources, this, m_priceDownloader, m_openGLView);
            m_tabBarController = new UITabBarController(graphicsDevice);

            // The list order fixes which selectedIndex means which screen.
            m_tabBarController.viewControllers = new List<UIViewController> { m_overviewViewController, m_bouquetViewController, m_seedsViewController, m_shopViewController };

            // Show pot edit if currently in plant care mode
            if (m_appData.m_settings.m_activeTab == -1)
            {
                // A saved pot is reused only if its plant group is still active. Otherwise the
                // one-argument overload picks the first active pot, or falls back to the Garden
                // tab when none is active.
                int currentPot = m_appData.m_settings.m_currentPot;
                if (currentPot >= 0 && m_appData.m_garden.m_plantGroups[currentPot].m_active)
                {
                    m_plantCareViewController.SetCurrentPot(currentPot);
                    DisplayPlantCareViewAnimated(false, currentPot);
                }
                else
                {
                    DisplayPlantCareViewAnimated(false);
                }
            }

            // Go to last active tab
            if (m_appData.m_settings.m_activeTab >= 0)
            {
                    // The saved tab index comes straight from settings. A saved value below -1
                    // takes neither branch, so no screen is selected here.
                    TabName tab = (TabName)m_appData.m_settings.m_activeTab;
                    SetActiveTab(tab);
            }


            // Clock is not set so pots won't grow correctly
            if (m_appData.m_gameTime < 378432000.0)
            {
                // The delay and message text are set in WarnAboutClock. The test only compares
                // game time against this fixed threshold.
                WarnAboutClock();
            }
            
            // Check if still in vacation mode after resuming.
            if (m_appData.m_settings.m_vacationMode)
            {
                // Asked 2 seconds later rather than during startup. The same check runs again on
                // each return to the foreground.
                UIAnimation.PerformSelector(new UIAnimation.AnimationDidStopSelector(this.AskAboutVacationMode), 2.0f);
            }

            // The achievement processor gets this view, the resources and the audio system so it
            // can show its own alerts over the game.
            m_appData.m_achievementProcessor.m_alertRootView = this.view;
            m_appData.m_achievementProcessor.m_resources = m_resources;
            m_appData.m_achievementProcessor.m_audioSystem = m_appData.m_audioSystem;

            if (m_appData.m_gameState.m_tutorial.state != TutorialState.Done)
            {
                // The overlay is created only while the tutorial is unfinished. Every later use of
                // m_tutorialViewController checks for null first.
                m_tutorialViewController = new TutorialViewController();
                view.AddSubview(m_tutorialViewController.view);
            }
        }

        public bool IsInTutorial()
        {
            // Depends on the tutorial states being declared in play order. Every state before
            // StartPromptPending counts as tutorial. UpdateNewProductsBadge and
            // UpdateUnlockedSeeds use the same cut-off.
            return (int)m_appData.m_gameState.m_tutorial.state < (int)TutorialState.StartPromptPending;
        }

        public void Update(float deltaTime, KeyboardState kbState, GamePadState padState, TouchCollection touchState)
        {
            // All touches, keys and pad input go to the shared OpenGLView. The touch methods below
            // are called from that path.
            m_openGLView.Update(deltaTime, kbState, padState, touchState);
        }

        public void UpdateAccelerometer()
        {
            m_openGLView.UpdateAccelerometer();
        }

        // can't click tabs when in plant care mode or during startup
        private bool TabBarCanReceiveInput()
        {
            // Still null before Initialize and after Dealloc, so touches at those times are
            // ignored.
            if (m_tabBarController == null)
            {
                return false;
            }
            if (m_plantCareViewController.isVisible)
            {
                return false;
            }

            // During the tutorial, tabs can be tapped only in the states that ask the player to
            // change screen, or once growing is over.
            switch (m_appData.m_gameState.m_tutorial.state)
            {
                case TutorialState.DoneGrowing:
                case TutorialState.Done:
                case TutorialState.GoToBouquetScreen:
                case TutorialState.GoToSeedsScreen:
                    return true;
                default:
                    return false;
            }
        }

        public void TouchBegan(SingleTouchEvent touchEvent)
        {
            // Claims the touch for the tab bar only when it started on the tab bar. TouchEnded
            // then acts only on touches claimed this way.
            if (TabBarCanReceiveInput() && m_tabBarController.view.HitTest(touchEvent.m_pos) != null)
            {
                UIView.touchTarget = m_tabBarController.view;
            }
        }

        public void TouchMoved(SingleTouchEvent touchEvent)
        {
        }

        public void TouchEnded(SingleTouchEvent touchEvent)
        {
            if (TabBarCanReceiveInput() && UIView.touchTarget == m_tabBarController.view)
            {
                UIView.touchTarget = null;
                // Returns the controller of the tapped tab, or null when the release was not on a
                // tab.
                UIViewController viewController = m_tabBarController.TouchEndedHandled(touchEvent);
                if (viewController != null)
                {
                    DidSelectViewController(viewController);
                }
            }

            if (IsTutorialDisplayed())
            {
                // The tutorial sees every touch end, even one the tab bar consumed. It gets the
                // game state by ref so a tap can move the tutorial on.
                m_tutorialViewController.TouchEnded(touchEvent, ref m_appData.m_gameState);
            }
        }

        private void DidSelectViewController(UIViewController viewController)
        {
            // Ignore tab change when user hasn't moved tabs
            if ((int)m_currentTab == m_tabBarController.selectedIndex)
            {
                return;
            }

            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.TabClick], SoundInfo.SoundInfos[(int)SoundId.TabClick].volume, Vec2.Zero, m_appData.m_audioSystem);
            TabName nextTab = (TabName)m_tabBarController.selectedIndex;
            // A pot queued by DisplaySeedsToPlantInPot takes priority. Without one (-1), the seeds
            // screen is pointed at the garden the overview currently shows.
            if (nextTab == TabName.Seeds && m_seedsViewController.m_potToPlant == -1)
            {
                m_seedsViewController.m_preferredGarden = m_overviewViewController.GetCurrentGardenId();
            }
            SetActiveTab(nextTab);
        }

        public void WillEnterForeground()
        {
            // Returning to the foreground always marks the tutorial Done. Tab input is then
            // allowed, and the badge updates run on the next tab change.
            m_appData.m_gameState.m_tutorial.state = TutorialState.Done;
            // Index 0 is the Garden tab, so only a visible overview is told about the resume.
            if (m_tabBarController.selectedIndex == 0)
            {
                m_overviewViewController.WillEnterForeground();
            }
            m_plantCareViewController.WillEnterForeground();

            // Clock is not set so pots won't grow correctly
            if (m_appData.m_gameTime < 378432000.0)
            {
                WarnAboutClock();
            }

            if (m_appData.m_settings.m_vacationMode)
            {
                UIAnimation.PerformSelector(new UIAnimation.AnimationDidStopSelector(this.AskAboutVacationMode), 2.0f);
            }

            // Restarts the shop price download each time the app resumes.
            m_priceDownloader.Start();
        }

        // The user's device clock is wrong so warn her about it.
        private void WarnAboutClock()
        {
            String title = Loc.NSLocalizedString("Warning", "Title for warning message box");
            String message = Loc.NSLocalizedString("Clock is set incorrectly on your device. Please set the clock to the correct time.", "Message when game detects that the clock is wrong and prompts the user to fix it.");
            MessageInfo info = new MessageInfo(title, message);
            // Shown after a 1-second delay through the shared message controller.
            info.m_delay = 1.0f;
            DisplayMessage(info);
        }

        /// <summary>
        /// The context argument is unused; the method has this signature so it can be scheduled
        /// through UIAnimation.PerformSelector.
        /// </summary>
        private void AskAboutVacationMode(Object context)
        {
            if (m_vacationModeAlert != null)
            {
                return;
            }

            String title = Loc.NSLocalizedString("Vacation Mode Is On", "String used to indicate vacation mode is on.");
            String message = Loc.NSLocalizedString("Pots won't dry so you won't be able to grow flowers while it's on. Would you like to turn it off?", "String to indicate pots won't dry in vacation mode, and the user can't grow flowers.");
            String affirm = Loc.NSLocalizedString("Yes", "Yes");
            String deny = Loc.NSLocalizedString("No", "No");
            // The buttons are No then Yes. DidDismissWithButtonIndex treats index 1 as Yes.
            m_vacationModeAlert = new UIAlertView(title, message, this, deny, affirm);
            m_vacationModeAlert.Show();
        }

        public void DidDismissWithButtonIndex(UIAlertView alertView, int buttonIndex)
        {
            // Only Yes turns vacation mode off. Either answer clears the stored alert so a later
            // check can ask again.
            if (buttonIndex == 1)
            {
                m_appData.m_settings.m_vacationMode = false;
            }
            m_vacationModeAlert = null;
        }

        public void DoFrame(float dt)
        {
            PlantGroup curPlantGroup = null;
            bool isWatering = false;
            bool isGrowingPlant = false;

            // Only one screen ticks per frame. Plant care has priority; otherwise only the
            // selected tab and the tab bar are updated.
            if (m_plantCareViewController.isVisible)
            {
                m_plantCareViewController.DoFrame(dt, m_appData.m_gameTime);
                curPlantGroup = m_plantCareViewController.GetActivePlantGroup();
                isWatering = m_plantCareViewController.IsWatering();
                isGrowingPlant = m_plantCareViewController.IsPlantGrowing();
            }
            else if (m_tabBarController != null)
            {
                switch (m_tabBarController.selectedIndex)
                {
                    case (int)TabName.Bouquet:
                        m_bouquetViewController.DoFrame(dt);
                        break;
                    case (int)TabName.Garden:
                        m_overviewViewController.DoFrame(dt);
                        break;
                    case (int)TabName.Seeds:
                        m_seedsViewController.DoFrame(dt);
                        break;
                    case (int)TabName.Shop:
                        m_shopViewController.DoFrame(dt);
                        break;
                    default:
                        break;
                }
                m_tabBarController.DoFrame(dt);
                
            }

            if (m_tutorialViewController != null)
            {
                // The tutorial is fed flags from whichever screen is showing. Flags for screens
                // that are not showing are false.
                bool isPotSelected = m_appData.m_garden.m_groupInstance.m_selectedPlant != -1;
                bool isTagVisible = m_tabBarController.selectedIndex == (int)TabName.Bouquet ? m_bouquetViewController.IsTagVisible() : false;
                bool isSeedDisplayed = m_tabBarController.selectedIndex == (int)TabName.Seeds ? m_seedsViewController.IsSeedDisplayed() : false;
                bool isFertilizerDisplayed = m_plantCareViewController.isVisible ? m_plantCareViewController.IsFertilizerDisplayed() : false;
                // m_currentTab is passed as an int, so the tutorial sees -1 while plant care is
                // showing.
                TutorialUtils.Update(ref m_appData.m_gameState.m_tutorial, m_appData.m_gameState.m_stats, curPlantGroup, m_appData.m_bouquet, isWatering, isGrowingPlant, isPotSelected, (int)m_currentTab, isTagVisible, isSeedDisplayed, isFertilizerDisplayed);
                m_tutorialViewController.Update(dt, view, m_appData.m_gameState);
            }

            // Drawing comes last, after every update, so the frame shows this frame's state. The
            // whole view tree is drawn from the screen origin.
            view.Draw(m_graphicsDevice, Vec2.Zero);
        }

        public int GetActiveTab()
        {
            if (m_plantCareViewController.isVisible)
            {
                // Reports plant care as -1, the same encoding m_currentTab and the saved settings
                // use.
                return -1;
            }
            return m_tabBarController.selectedIndex;
        }

        private UIViewController GetTab(TabName tab)
        {
            switch (tab)
            {
                case TabName.Garden:
                    return m_overviewViewController;
                case TabName.Bouquet:
                    return m_bouquetViewController;
                case TabName.Seeds:
                    return m_seedsViewController;
                case TabName.Shop:
                    return m_shopViewController;
                default:
                    return null;
            }
        }

		/// <summary>
		/// The meaning of index depends on the tab: a seed group for Seeds, a ProductId for Shop
		/// and a GardenId for Garden. Bouquet ignores it. The target is set before the switch so
		/// the screen appears already showing it.
		/// </summary>
		public void SetActiveTab(TabName tab, int index)
		{
			switch (tab)
			{
			case TabName.Seeds:
				m_seedsViewController.SetDesiredSeedGroup(index);
				break;
			case TabName.Shop:
				m_shopViewController.SetCurrentProduct((ProductId)index);
				break;
			case TabName.Garden:
				m_overviewViewController.SetCurrentGarden((GardenId)index);
				break;
			default:
				break;
			}
			
			SetActiveTab(tab);
		}
        
        public void SetActiveTab(TabName tab)
        {
            // Without an animation, the old tab gets its will-disappear and did-disappear calls
            // back to back, and the new tab then gets both appear calls.
            UIViewController currentTab = GetTab(m_currentTab);
            if (currentTab != null)
            {
                currentTab.TabViewControllerWillDisappear();
                currentTab.TabViewControllerDidDisappear();
            }

            UIViewController nextTab = GetTab(tab);
            // m_currentTab is updated before selectedIndex changes, so the two agree when the
            // appear calls run.
            m_currentTab = tab;
            m_tabBarController.selectedIndex = 1;   // Select a different tab so that the unselection animation occurs.
            m_tabBarController.selectedIndex = (int)tab;

            if (nextTab != null)
            {
                nextTab.TabViewControllerWillAppear();
                nextTab.TabViewControllerDidAppear();
            }

            // Every tab change saves the plant-care pot into settings, so it can be restored after
            // a restart.
            m_appData.m_settings.m_currentPot = m_plantCareViewController.GetCurrentPot();
            UpdateNewProductsBadge();
            UpdateUnlockedSeeds();

            // Reposition the tutorial to be on top of m_tabBarController
            if (m_tutorialViewController != null)
            {
                m_tutorialViewController.view.RemoveFromSuperview();
                view.AddSubview(m_tutorialViewController.view);
            }
        }

        // Tutorial requires that price and titling is not shown yet.
        private void UpdateNewProductsBadge()
        {
            if ((int)m_appData.m_gameState.m_tutorial.state < (int)TutorialState.StartPromptPending)
            {
                return;
            }

            int newProductCount = ShopCatalogUtils.GetNewProductCount(m_appData.m_shopCatalog);
            // A null badge value hides the badge. For example, a count of 3 shows "3".
            m_shopViewController.tabBarItem.badgeValue = newProductCount > 0 ? newProductCount.ToString() : null;
        }

        // Tutorial requires that price and titling is not shown yet.
        private void UpdateUnlockedSeeds()
        {
            if ((int)m_appData.m_gameState.m_tutorial.state < (int)TutorialState.StartPromptPending)
            {
                return;
            }

            // The new-seed count is taken before and after CheckForUnlockedSeeds, so only seeds
            // unlocked by this call raise the count.
            int currentCount = GameStateUtils.GetNewSeedCount(m_appData.m_gameState, m_appData.m_seeds);
            GameStateUtils.CheckForUnlockedSeeds(ref m_appData.m_gameState, m_appData.m_seeds, m_appData.m_gameState.m_stats);
            int seedsCount = GameStateUtils.GetNewSeedCount(m_appData.m_gameState, m_appData.m_seeds);
            m_seedsViewController.tabBarItem.badgeValue = seedsCount > 0 ? seedsCount.ToString() : null;
            // The sound plays only when the count grew, for example from 2 to 3. A drop or no
            // change stays silent.
            if (currentCount < seedsCount)
            {
                // Play sound after screen intros because the screen intros are a bit spawny.
                UIAnimation.PerformSelector(new UIAnimation.AnimationDidStopSelector(this.PlayUnlockedSeedsNotification), 0.5f);
            }
        }

        private void PlayUnlockedSeedsNotification(Object context)
        {
            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.SeedsUnlocked], SoundInfo.SoundInfos[(int)SoundId.SeedsUnlocked].volume, Vec2.Zero, m_appData.m_audioSystem);
        }

        /// <summary>
        /// Reverses DisplayPlantCareViewAnimated. Will-appear and will-disappear are sent before
        /// the slide starts; the matching did calls and the removal of the plant-care view are left
        /// to TabControllerDidAppear, the animation's stop selector.
        /// </summary>
        public void DisplayTabViewAnimated(bool animated, TabName tab)
        {
            m_plantCareViewController.TabViewControllerWillDisappear();

            UIViewController nextTab = GetTab(tab);
            if (nextTab != null)
            {
                nextTab.TabViewControllerWillAppear();
            }

            m_currentTab = tab;
            m_tabBarController.selectedIndex = (int)tab;
            UpdateNewProductsBadge();
            UpdateUnlockedSeeds();

            // On iPad the plant-care view is not slid away. The tab bar view, added on top, slides
            // over it instead.
            bool animatePlantCare = !DeviceParams.IsiPad;
            UIViewController controller = m_tabBarController;
            UIView nextView = controller.view;

            controller.ViewWillAppear (true);
            m_plantCareViewController.ViewWillDisappear(true);

            view.AddSubview(nextView);
            // The tab bar starts one screen width to the left, then slides to x = 0.
            nextView.x = -DeviceParams.ScreenWidth;

            float duration = (animated) ? PlantOverviewTransitionDuration : 0.0f;

            UIAnimation animation = new UIAnimation();
            animation.SetAnimationDuration(duration);
            animation.SetAnimationDidStopSelector(new UIAnimation.AnimationDidStopSelector(this.TabControllerDidAppear));
            animation.AddParameter(nextView, AnimatedParam.X, 0.0f);
            if (animatePlantCare)
            {
                animation.AddParameter(m_plantCareViewController.view, AnimatedParam.X, DeviceParams.ScreenWidth);
            }
            animation.CommitAnimations();
        }

        private void TabControllerDidAppear(Object context)
        {
            // inform tab controller that it has appeared
            m_plantCareViewController.TabViewControllerDidDisappear();
            m_plantCareViewController.view.RemoveFromSuperview();

            UIViewController nextTab = GetTab(m_currentTab);
            if (nextTab != null)
            {
                nextTab.TabViewControllerDidAppear();
            }
        }

        private void DisplayPlantCareViewAnimated(bool animated)
        {
            // Prefers the pot already set on the plant-care screen if it is active. For example,
            // if pot 2 is inactive and pot 0 is the first active pot, pot 0 is shown. If no pot is
            // active, the Garden tab is shown instead.
            int pot = m_plantCareViewController.GetCurrentPot();
            if (pot >= 0 && m_appData.m_garden.m_plantGroups[pot].m_active)
            {
                DisplayPlantCareViewAnimated(animated, pot);
            }
            else
            {
                pot = FlowerGardenUtils.GetFirstActivePot(m_appData.m_garden);
                if (pot != -1)
                {
                    DisplayPlantCareViewAnimated(animated, pot);
                }
                else
                {
                    SetActiveTab(TabName.Garden);
                }
            }
        }

        /// <summary>
        /// plantNumber is used as an index into the garden's plant groups. The tab bar slides one
        /// screen width left while the plant-care view slides to x = 0, and the did events come in
        /// TabControllerDidDisappear when the slide ends.
        /// </summary>
        public void DisplayPlantCareViewAnimated(bool animated, int plantNumber)
        {
            UIViewController currentTab = GetTab(m_currentTab);
            if (currentTab != null)
            {
                currentTab.TabViewControllerWillDisappear();
            }

            m_plantCareViewController.SetCurrentPot(plantNumber);
            m_plantCareViewController.TabViewControllerWillAppear();

            UIViewController controller = m_tabBarController;
            UIView nextView = controller.view;

            controller.ViewWillDisappear (true);
            m_plantCareViewController.ViewWillAppear (true);
            // The view is unhidden before the slide so it is visible while moving in.
            m_plantCareViewController.view.hidden = false;

            float duration = (animated) ? PlantOverviewTransitionDuration : 0.0f;

            UIAnimation animation = new UIAnimation();
            animation.SetAnimationDuration(duration);
            animation.SetAnimationDidStopSelector(new UIAnimation.AnimationDidStopSelector(this.TabControllerDidDisappear));
            animation.AddParameter(nextView, AnimatedParam.X, -DeviceParams.ScreenWidth);
            animation.AddParameter(m_plantCareViewController.view, AnimatedParam.X, 0.0f);
            animation.CommitAnimations();
        }

        private void TabControllerDidDisappear(Object context)
        {
            // inform tab controller that it has disappeared
            m_plantCareViewController.TabViewControllerDidAppear();

            UIViewController currentTab = GetTab(m_currentTab);
            if (currentTab != null)
            {
                currentTab.TabViewControllerDidDisappear();
            }
            // m_currentTab becomes -1 only after the slide ends, so during the slide it still
            // names the tab being left.
            m_currentTab = (TabName)(-1);
        }        

        public void DisplaySeedsToPlantInPot(int potIndex)
        {
            // The seeds screen reads this pot. Because it is not -1, DidSelectViewController will
            // not override the preferred garden.
            m_seedsViewController.m_potToPlant = potIndex;

            SetActiveTab(TabName.Seeds);
        }

        public void PotChanged(int index)
        {
            m_overviewViewController.RedrawPotButton(index);
        }

        /// <summary>
        /// Caches the product and runs the report after the delay. A second call before that
        /// overwrites the cache, so only the latest product is reported.
        /// </summary>
        public void ChangeToProductTab(ShopProduct product, int amount, float delay)
        {
            m_productToReport = product;
            m_productAmountToReport = amount;
            UIAnimation.PerformSelector(new UIAnimation.AnimationDidStopSelector(this.ChangeToProductTab), delay);
        }

        private void ChangeToProductTab(Object context)
        {
            // Returns early when nothing is cached, such as when a second scheduled call arrives
            // after the first already reported.
            if (!m_productToReport.HasValue)
            {
                return;
            }

			ShopProduct product = m_productToReport.Value;

			switch (product.m_id)
			{
			case ProductId.ExtraPots:
				SetActiveTab(TabName.Garden, (int)GardenId.Initial);
				break;
			case ProductId.GardenOutdoor:
				// A newly bought garden is inserted into the overview before it is selected.
				m_overviewViewController.InsertGarden(GardenId.Outdoor);
				SetActiveTab(TabName.Garden, (int)GardenId.Outdoor);
				break;
			case ProductId.Greenhouse:
				m_overviewViewController.InsertGarden(GardenId.Greenhouse);
				SetActiveTab(TabName.Garden, (int)GardenId.Greenhouse);
				break;
			case ProductId.GardenSecret:
				m_overviewViewController.InsertGarden(GardenId.Secret);
				SetActiveTab(TabName.Garden, (int)GardenId.Secret);
				break;
			case ProductId.Fertilizer:
			case ProductId.Fertilizer2:
			case ProductId.Fertilizer3:
			case ProductId.Fertilizer4:
                // Consumables go back to plant care and show the amount after 1 second. For
                // example, an amount of 5 gives "5 doses of fertilizer added to your total".
                DisplayPlantCareViewAnimated(true);
                String moreFertilizerString = Loc.NSLocalizedString("{0} doses of fertilizer added to your total", "String indicating how many doses of fertilizer have been given to the user");
                String moreFertilizerMessage = string.Format(moreFertilizerString, m_productAmountToReport);
			    String moreFertilizerTitle = Loc.NSLocalizedString("New Fertilizer", "Message title for new fertilizer award.");
			    MessageInfo moreFertilizerMessageInfo = new MessageInfo(moreFertilizerTitle, moreFertilizerMessage);
                moreFertilizerMessageInfo.m_delay = 1.0f;
                DisplayMessage(moreFertilizerMessageInfo);
				break;
			case ProductId.ColorDust1:
			case ProductId.ColorDust2:
			case ProductId.ColorDust3:
			case ProductId.ColorDust4:
                DisplayPlantCareViewAnimated(true);
                String moreColorDustString = Loc.NSLocalizedString("{0} doses of Color Dust added to your total", "String indicating how many doses of Color Dust have been given to the user");
                String moreColorDustMessage = string.Format(moreColorDustString, m_productAmountToReport);
                String moreColorDustTitle = Loc.NSLocalizedString("New Color Dust", "Message title for new Color Dust award.");
			    MessageInfo moreColorDustMessageInfo = new MessageInfo(moreColorDustTitle, moreColorDustMessage);
                moreColorDustMessageInfo.m_delay = 1.0f;
                DisplayMessage(moreColorDustMessageInfo);
				break;
			case ProductId.GreenThumbPoints:
                DisplayPlantCareViewAnimated(true);
                String greenThumbPointsString = Loc.NSLocalizedString("You've gained {0} Green Thumb Points!", "String indicating how many Green Thumb Points have been awarded to the user.");
                String greenThumbPointsMessage = string.Format(greenThumbPointsString, m_productAmountToReport);
                String greenThumbPointsTitle = Loc.NSLocalizedString("Green Thumb Points", "Green Thumb Points");
			    MessageInfo greenThumbPointsMessageInfo = new MessageInfo(greenThumbPointsTitle, greenThumbPointsMessage);
                greenThumbPointsMessageInfo.m_delay = 1.0f;
                DisplayMessage(greenThumbPointsMessageInfo);
			    break;
			case ProductId.Credit:
                DisplayPlantCareViewAnimated(true);
                String moreCreditsString = Loc.NSLocalizedString("You have received {0} additional credits", "String indicating how many credits have been given to the user");
                String moreCreditsMessage = string.Format(moreCreditsString, m_productAmountToReport);
			    String moreCreditsTitle = Loc.NSLocalizedString("Extra Credit", "Message title for additional credits awarded to the user");
			    MessageInfo moreCreditsMessageInfo = new MessageInfo(moreCreditsTitle, moreCreditsMessage);
                moreCreditsMessageInfo.m_delay = 1.0f;
                DisplayMessage(moreCreditsMessageInfo);
			    break;
			default:
				// Any other product opens the Seeds tab on its seed group, but only for seed packs
				// (index above -1).
				if (product.m_seedPackIndex > -1)
				{
					SetActiveTab(TabName.Seeds, product.m_seedPackIndex);
				}
				break;
			}
            // The cache is cleared so the same product is never reported twice.
            m_productToReport = null;
            m_productAmountToReport = 0;
        }

        public void DisplayMessage(MessageInfo info)
        {
            if (m_messageViewController == null)
            {
                // Created on first use and shared with the OpenGLView, which needs it to handle
                // input for open messages.
                m_messageViewController = new MessageViewController(view, m_resources, m_appData.m_audioSystem, (int)SoundId.AlertNotification);
                m_openGLView.m_messageViewController = m_messageViewController;
            }
            m_messageViewController.Display(info);
        }

        public void GetSettings(ref Settings settings)
        {
            settings.m_currentPot = m_plantCareViewController.GetCurrentPot();
            // Stores -1 while plant care is showing, which makes Initialize reopen plant care on
            // the next start.
            settings.m_activeTab = (int)m_currentTab;
        }


        public bool IsTutorialDisplayed()
        {
            // False when no tutorial was created, or when its view is hidden.
            return m_tutorialViewController != null && !m_tutorialViewController.view.hidden;
        }

        public void WillEnterBackground()
        {
            if (m_plantCareViewController.isVisible)
            {
                m_plantCareViewController.WillEnterBackground();
            }
        }

        public void IsStarting()
        {
        }

        private void ViewDidUnload()
        {
        }

        public override void Dealloc ()
        {
            // References are dropped before the base class tears down the view.
            ViewDidUnload();
            m_messageViewController = null;
            m_tabBarController = null;
            m_shopViewController = null;
            m_seedsViewController = null;
            m_bouquetViewController = null;
            m_overviewViewController = null;
            m_plantCareViewController = null;
            m_openGLView = null;
            m_tutorialViewController = null;
            base.Dealloc ();
        }

        public void TitleDidDisappear()
        {
            // Sends the deferred appear call to plant care once the title screen has gone.
            m_plantCareViewController.ViewDidAppear(true);
        }
    }
}
