/*
 * Drives the bouquet tab. It builds the bouquet screen, its touch handler and a help overlay;
 * then, each frame, it optionally reshuffles, advances either the simulation or the tag animation,
 * and renders with pulsing button glows. The OpenGL view's single touch-handler slot is swapped
 * among the bouquet handler, the help overlay and the green-thumb screen, while the tag editor and
 * background picker receive touches forwarded from here. Editing the tag runs in order:
 * EditTagMessage starts a ToEdit slide, TransitionTag attaches the editor, TagViewDidAppear hides
 * the bouquet, TagViewWillDisappear restores it, and TagViewDidDisappear starts the FromEdit slide
 * that drops the editor.
 */
using System;

namespace FlowerGarden {
    public class BouquetViewController : UIViewController, IGreenThumbParent, TagViewControllerDelegate {
        public RootViewController m_parentViewController;
        
        private AppData m_appData;
        private GraphicsDevice m_graphicsDevice;
        private Resources m_resources;
        private OpenGLView m_openGLView;

        private TagViewController m_tagViewController;
        private FlowerActionController m_flowerActionController;
        private BouquetScreen m_bouquetScreen;
        private BouquetTouchHandler m_touchHandler;
        private GreenThumbViewController m_greenThumbViewController;
        private BouquetBackgroundSelectViewController m_backgroundSelectViewController;

        /// <summary>
        /// False while the tab is hidden or the tag editor covers the screen; DoFrame then skips
        /// simulating and drawing the bouquet.
        /// </summary>
        private bool m_visible;
        private bool m_update;

        private float m_timeBeforeUpdate;
        /// <summary>
        /// Phase of the glow pulse, advanced by 2 per second. Both glow factors use the absolute
        /// cosine of it, so a pulse repeats every π/2 seconds, about 1.57.
        /// </summary>
        private float m_creditGlowAngle;

        private enum TagTransition {
            None,
            ToEdit,
            FromEdit,
        }

        /// <summary>
        /// None means no slide is running. Otherwise the bouquet simulation pauses and the tag
        /// editor receives no touches.
        /// </summary>
        private TagTransition m_tagTransition;
        /// <summary>
        /// Supplies the 0 to 1 progress of a tag slide; the slide ends when its m_active flag turns
        /// false.
        /// </summary>
        private CubicInterpolator m_tagInterp = new CubicInterpolator(0);

        private UIView m_help;
        private UIButton m_helpBackground;
        private UILabel m_changeBackgroundLabel;
        private UILabel m_tapFlowerToSelectLabel;
        private UILabel m_shakeToRearrangeLabel;
        private UILabel m_tapTagToEditLabel;
        private SingleButtonTouchHandler m_helpHandler;

        private bool m_forceShake;
        /// <summary>
        /// Set from outside this class; DoFrame applies it at the start of the next frame and
        /// clears it.
        /// </summary>
        public bool m_shouldShuffle;

        public BouquetViewController(AppData data,
                         GraphicsDevice graphicsDevice,
                         Resources resources,
                         OpenGLView openGLView) {
            title = Loc.NSLocalizedString("Bouquet", "Name of the tab with the bouquet");
            tabBarItem.image = UIImageUtils.CreateUIImageFromFile("TabBarBouquet");
            tabBarItem.text = title;
            m_appData = data;
            m_graphicsDevice = graphicsDevice;
            m_resources = resources;
            m_openGLView = openGLView;

            // The constructor runs ViewDidLoad itself, so every object built there exists once
            // construction returns.
            ViewDidLoad();
        }

        private void ViewDidLoad() {
            // The help view and labels must exist before the loop, label texts and PositionUIKit
            // below touch them.
            InitUIKit();

            view.frame = Rect.CGRectMake(0, 0, DeviceParams.ScreenWidth,
                                 DeviceParams.ScreenHeight - DeviceParams.UITabHeight);

            m_flowerActionController = new FlowerActionController(m_appData, m_resources, 24u);
            m_bouquetScreen = new BouquetScreen(m_appData.m_bouquet, m_appData.m_garden.m_groupInstance,
                                                m_flowerActionController, m_graphicsDevice, m_resources);
            // Equals the y at which TabViewControllerWillAppear places the OpenGL view, giving the
            // touch handler the offset of the rendered area within this view.
            int viewportBottomOffset = (int)(view.height - m_openGLView.height);
            m_touchHandler = new BouquetTouchHandler(m_appData.m_bouquet, m_appData.m_garden.m_groupInstance,
              m_bouquetScreen.m_buttons, m_flowerActionController, this, m_appData.m_random, m_appData.m_audioSystem, m_resources, viewportBottomOffset); 

            m_tagViewController = null;

            // Help subviews tagged 1 get rounded corners of radius 8.
            for (int ii = 0; ii < m_help.subviews.Count; ii++) {
                UIView subview = m_help.subviews[ii];
                if (subview.tag == 1) {
                    subview.layer.cornerRadius = 8;
                }
            }
            m_changeBackgroundLabel.text = Loc.NSLocalizedString("Change background",
                "String for the Bouquet tutorial telling the user to change the background.");
            m_tapFlowerToSelectLabel.text = Loc.NSLocalizedString("Tap flower to select. Drag to change position.",
                "String for the Bouquet tutorial telling the user to tap the flower to select and to drag it to change position.");
            m_shakeToRearrangeLabel.text = Loc.NSLocalizedString("Shake to rearrange bouquet",
                "String for the Bouquet tutorial telling the user to shake the device to rearrange the bouquet.");
            m_tapTagToEditLabel.text = Loc.NSLocalizedString("Tap tag to edit text and send bouquet",
                "String for the Bouquet tutorial telling the user they can tap the tag to edit text and send the bouquet.");

            PositionUIKit();
        }

        private void InitUIKit() {
            m_help = new UIView("help");
            m_helpBackground = new UIButton(Rect.Zero, "helpBackground");
            m_changeBackgroundLabel = new UILabel("changeBackground");
            m_tapFlowerToSelectLabel = new UILabel("tapFlower");
            m_shakeToRearrangeLabel = new UILabel("shake");
            m_tapTagToEditLabel = new UILabel("tapTag");
            m_changeBackgroundLabel.layer = new CALayer();
            m_tapFlowerToSelectLabel.layer = new CALayer();
            m_shakeToRearrangeLabel.layer = new CALayer();
            m_tapTagToEditLabel.layer = new CALayer();
        }

        private void PositionUIKit() {
            int screenWidth = DeviceParams.ScreenWidth;
            int screenHeight = DeviceParams.ScreenHeight;
            Rect viewFrame = Rect.CGRectMake(0, 0, screenWidth, screenHeight - DeviceParams.UITabHeight);
            // The help overlay and its button fill the view above the tab bar. The button is black
            // at 0.2 alpha and serves as the tap target that dismisses help.
            m_help.frame = viewFrame;
            m_helpBackground.frame = viewFrame;
            m_helpBackground.background = UIImageUtils.CreateUIImageFromFile("white");
            m_helpBackground.backgroundColor = Color.Black;
            m_helpBackground.alpha = 0.2f;
            m_help.AddSubview(m_helpBackground);

            // Label frames are fractions of the screen size. For example, on a 320-wide screen
            // this label starts at x 24 and is 112 wide.
            m_changeBackgroundLabel.frame = Rect.CGRectMake(screenWidth * 0.075f, screenHeight * 0.01f, 
                                                            screenWidth * 0.35f, screenHeight * 0.1f);
            InitLabel(m_changeBackgroundLabel);
            m_help.AddSubview(m_changeBackgroundLabel); 

            m_tapFlowerToSelectLabel.frame = Rect.CGRectMake(screenWidth * 0.25f, screenHeight * 0.25f,
                                                             screenWidth * 0.72f, screenHeight * 0.12f);
            InitLabel(m_tapFlowerToSelectLabel);
            m_help.AddSubview(m_tapFlowerToSelectLabel);

            m_shakeToRearrangeLabel.frame = Rect.CGRectMake(screenWidth * 0.15f, screenHeight * 0.5f,
                                                            screenWidth * 0.75f, screenHeight * 0.08f);
            InitLabel(m_shakeToRearrangeLabel);
            m_help.AddSubview(m_shakeToRearrangeLabel);

            m_tapTagToEditLabel.frame = Rect.CGRectMake(screenWidth * 0.08f, screenHeight * 0.8f,
                                                        screenWidth * 0.9f, screenHeight * 0.08f); 
            InitLabel(m_tapTagToEditLabel);
            m_help.AddSubview(m_tapTagToEditLabel);
        }

        /// <summary>
        /// Gives each tutorial label white, centered, multi-line text drawn on a black backing.
        /// </summary>
        private void InitLabel(UILabel label) {
            label.font = LanvaNor.Renderer.Instance.LoadFont("droid14");
            label.multiLine = true;
            label.alignCenter = true;
            label.backgroundColor = Color.Black;
            label.alpha = 1;
            label.drawBackground = true;
            label.drawShadow = false;
            label.textColor = Color.White;
            label.centerVertical = true;
        }

        /// <summary>
        /// Drops references to child objects; Dealloc reuses this before base cleanup.
        /// </summary>
        private void ViewDidUnload()
        {
            m_touchHandler = null;
            m_bouquetScreen = null;
            m_flowerActionController = null;
            m_tagViewController = null;
            m_help = null;
            m_greenThumbViewController = null;
            m_help = null;
            m_helpBackground = null;
            m_changeBackgroundLabel = null;
            m_tapFlowerToSelectLabel = null;
            m_shakeToRearrangeLabel = null;
            m_tapTagToEditLabel = null;
            m_helpHandler = null;
        }

        public override void Dealloc()
        {
            ViewDidUnload();
            base.Dealloc();
        }

        private void SetViewport(GraphicsDevice graphicsDevice, Rect frame)
        {
            Rect viewport = new Rect(0, frame.size.height * DeviceParams.ScreenScale, 0, frame.size.width * DeviceParams.ScreenScale);
            viewport = new Rect(0, DeviceParams.ScreenHeight, 0, DeviceParams.ScreenWidth);
            // The viewport applied spans the full screen dimensions from 0.
            graphicsDevice.SetViewport(viewport);
        }

        public void DoFrame(float dt) {
            LanvaNor.Renderer.Instance.Wrap(false);

            if (m_shouldShuffle) {
                // A pending shuffle is applied before anything updates or draws, so this frame
                // already shows the new order.
                BouquetUtils.Shuffle(ref m_appData.m_bouquet, ref m_appData.m_random);
                m_shouldShuffle = false;
            }

            // The tag editor keeps animating while the bouquet is hidden. In that case only its
            // view is drawn, because the early return below skips the bouquet.
            if (m_tagViewController != null)
            {
                m_tagViewController.DoFrame(dt);
                if (!m_visible) {
                    m_tagViewController.view.Draw(m_graphicsDevice, Vec2.Zero);
                }
            }
            
            if (!m_visible) {
                return;
            }
            
            // Records whether the simulation advanced, because models are swapped only after a
            // real update.
            bool updatedBouquet = false;
            // The bouquet simulation does not advance while the tag animates.
            if (m_tagTransition != TagTransition.None) {
                TransitionTag(dt);
            } else {
                m_bouquetScreen.Update(dt);
                updatedBouquet = true;
            }

            m_creditGlowAngle += dt * 2;
            GameState gameState = m_appData.m_gameState;
            float creditPercentage = CreditTableUtils.GetCurrentPercentage(gameState.m_greenThumbPoints);
            // Pulses only while credits remain; otherwise the factor stays 0.
            float creditGlowFactor = gameState.m_credits > 0 ? (float)Math.Abs(Math.Cos(m_creditGlowAngle)) : 0;
            // The buttons are drawn only while the background picker is closed.
            bool drawButtons = m_backgroundSelectViewController == null;
            // The background button glows while an unlocked background is still unseen.
            bool bgButtonGlow= BouquetUtils.IsNewBackgroundAvailable(gameState.m_greenThumbPoints,
                                                                     gameState.m_stats.m_seenBouquetBackgroundFlags);
            float bgGlowFactor = bgButtonGlow ? (float)Math.Abs(Math.Cos(m_creditGlowAngle)) : 0;
            m_bouquetScreen.Render(drawButtons, true, creditPercentage, creditGlowFactor, bgGlowFactor);
            
            view.Draw(m_graphicsDevice, Vec2.Zero);
            if (updatedBouquet) {
                // Runs after rendering, and only on frames where m_bouquetScreen.Update ran, so
                // frames spent on a tag slide keep the current model set.
                PlantGroupInstanceUtils.SwapModels(ref m_appData.m_garden.m_groupInstance);
            }
        }

        /// <summary>
        /// Produces one frame as soon as the bouquet reappears. It resets the shared plant group
        /// instance, refreshes the tag text, runs a single 0.01 step and renders with buttons
        /// shown, using the current glow phase.
        /// </summary>
        private void UpdateBouquet() {
            m_appData.m_garden.m_groupInstance.Reset();
            m_bouquetScreen.UpdateTagText();
            m_bouquetScreen.Update(0.01f);
            GameState gameState = m_appData.m_gameState;
            float creditPercentage = CreditTableUtils.GetCurrentPercentage(gameState.m_greenThumbPoints);
            float creditGlowFactor = gameState.m_credits > 0 ? (float)Math.Abs(Math.Cos(m_creditGlowAngle)) : 0;
            bool bgButtonGlow= BouquetUtils.IsNewBackgroundAvailable(gameState.m_greenThumbPoints,
                                                                     gameState.m_stats.m_seenBouquetBackgroundFlags);
            float bgGlowFactor = bgButtonGlow ? (float)Math.Abs(Math.Cos(m_creditGlowAngle)) : 0;
            m_bouquetScreen.Render(true, true, creditPercentage, creditGlowFactor, bgGlowFactor);
        }

        private void TransitionTag(float dt) {
            Bouquet bouquet = m_appData.m_bouquet;
            // lerp runs from 0 to 1, as set up by Start(0, 1, 0.5f) in EditTagMessage or
            // TagViewDidDisappear.
            float lerp = m_tagInterp.Update(dt);

            Vec2 tagPos = m_tagViewController.GetDestTagPos();
            Vec2 destPos = new Vec2(tagPos.x, DeviceParams.ScreenHeight - GuiElementsSrc.TabBarHeight - tagPos.y);
            // Flips the y of the editor's tag position against the screen height to get the
            // slide's endpoint.
            destPos = new Vec2(tagPos.x, DeviceParams.ScreenHeight - tagPos.y);

            if (m_tagTransition == TagTransition.ToEdit) {
                // ToEdit moves the drawn tag from its bouquet position to the editor's tag
                // position and dims the scene up to 0.4; at lerp 0.5 the dim is 0.2.
                bouquet.m_tagTransitionPos = Lerp.Do(m_appData.m_bouquet.m_tagPos,
                                                    destPos,
                                                    lerp);
                bouquet.m_dimValue = lerp * 0.4f;
                // When the interpolator stops, the editor view is attached and slid in. Clearing
                // the transition then lets IsTagVisible route touches to it.
                if (!m_tagInterp.m_active) {
                    view.AddSubview(m_tagViewController.view);
                    m_tagViewController.SlideIntoView();
                    m_tagTransition = TagTransition.None;
                }
            } else if (m_tagTransition == TagTransition.FromEdit) {
                // FromEdit runs the same path backwards, with the dim falling from 0.4 to 0. At
                // the end the tag is deselected and the editor dropped, so IsTagVisible turns
                // false.
                bouquet.m_tagTransitionPos = Lerp.Do(destPos,
                                                     m_appData.m_bouquet.m_tagPos,
                                                     lerp);
                bouquet.m_dimValue = (1f - lerp) * 0.4f;
                if (!m_tagInterp.m_active) {
                    m_tagTransition = TagTransition.None;
                    m_appData.m_bouquet.m_tagSelected = false;
                    m_tagViewController.view.RemoveFromSuperview();
                    m_tagViewController = null;
                }
            }
        }

        public override void TabViewControllerWillAppear() {
            // Reinstalls the bouquet touch handler, which help or green-thumb may have replaced,
            // and places the OpenGL view at the bottom of this view.
            m_openGLView.m_touchHandler = m_touchHandler;
            m_openGLView.WillAppear();
            m_openGLView.y = view.height - m_openGLView.height;
            SetViewport(m_graphicsDevice, view.frame);
            // Clears any leftover help overlay, tag slide, dimming or tag selection so the tab
            // opens in its plain state.
            m_help.RemoveFromSuperview();
            m_tagTransition = TagTransition.None;
            Bouquet bouquet = m_appData.m_bouquet;
            bouquet.m_dimValue = 0;
            bouquet.m_tagTransitionPos = bouquet.m_tagPos;
            bouquet.m_tagSelected = false;

            // The texture was unloaded on disappear, so with m_background null, SetBackground
            // reloads it even for the same index.
            SetBackground(bouquet.m_backgroundIndex);
            
            UpdateBouquet();
        }

        private string CreateBackgroundFilename(int index) {
            string nameSubstring = BouquetParams.BackgroundInfos[index].name;
            return "BouquetBackgrounds/BouquetBackground" + nameSubstring;
        }

        /// <summary>
        /// Does nothing when the index is unchanged and a texture is loaded. Otherwise the old
        /// texture is unloaded before the new one loads, so a switch never holds two at once.
        /// </summary>
        public void SetBackground(int backgroundIndex) {
            Bouquet bouquet = m_appData.m_bouquet;
            if (backgroundIndex == bouquet.m_backgroundIndex && bouquet.m_background != null) {
                return;
            }

            if (bouquet.m_background != null) {
                LanvaNor.Renderer.Instance.UnloadTexture(bouquet.m_background);
                bouquet.m_background = null;
            }

            string filename = CreateBackgroundFilename(backgroundIndex);
            bouquet.m_background = TextureUtils.LoadRawTexture(filename);
            bouquet.m_backgroundIndex = backgroundIndex;
        }

        public Rect GetScaledViewport() {
            // Converts the device viewport back to unscaled units; with a scale of 2, a 640-wide
            // viewport becomes 320.
            float invScale = 1f / m_graphicsDevice.GetScale();
            Rect viewport = m_graphicsDevice.GetViewport();
            return invScale * viewport;
        }

        /// <summary>
        /// Fades the help overlay in over 0.2 and hands touches to a single-button handler on its
        /// dark background, which calls DismissHelp.
        /// </summary>
        public void BringUpHelp() {
            m_help.frame = view.frame;
            m_help.alpha = 0;
            view.AddSubview(m_help);

            UIAnimation help = new UIAnimation();
            help.SetAnimationDuration(0.2f);
            help.AddParameter(m_help, AnimatedParam.Alpha, 1);
            help.CommitAnimations();
            
            m_helpHandler = new SingleButtonTouchHandler(m_helpBackground, DismissHelp);
            m_openGLView.m_touchHandler = m_helpHandler;
            AnalyticsUtils.RecordEvent("view bouquet help");
        }

        private void DismissHelp() {
            // The bouquet handler is restored at once while the fade-out runs; the overlay is
            // detached in HelpWasDismissed when the animation stops.
            m_openGLView.m_touchHandler = m_touchHandler;
            UIAnimation help = new UIAnimation();
            help.SetAnimationDuration(0.2f);
            help.SetAnimationDidStopSelector(HelpWasDismissed);
            help.AddParameter(m_help, AnimatedParam.Alpha, 0);
            help.CommitAnimations();
        }

        private void HelpWasDismissed(object context) {
            m_help.RemoveFromSuperview();
        }

        public void BringUpGreenThumb() {
            // Created once and then reused. The green-thumb screen owns touches until
            // GreenThumbDismissed hands them back.
            if (m_greenThumbViewController == null) {
                m_greenThumbViewController = new GreenThumbViewController(this, m_parentViewController, 
                  m_appData.m_gameState, m_appData.m_audioSystem, m_resources, false); 
            }
            m_greenThumbViewController.Display(view, m_appData.m_gameState);
            m_openGLView.m_touchHandler = m_greenThumbViewController;
        }

        public void GreenThumbDismissed() {
            m_openGLView.m_touchHandler = m_touchHandler;
        }

        public void BringUpBackgroundSelect() {
            // A new picker is created on each call. While one exists, DoFrame hides the bouquet
            // buttons and touches are forwarded to it.
            m_backgroundSelectViewController =
              new BouquetBackgroundSelectViewController(this, m_appData, m_appData.m_audioSystem, m_resources);
            view.AddSubview(m_backgroundSelectViewController.view);
            
            m_backgroundSelectViewController.SlideIn(m_appData.m_bouquet.m_backgroundIndex);
        }
        
        public void BouquetBackgroundSelectDismissed() {
            m_backgroundSelectViewController.view.RemoveFromSuperview();
            m_backgroundSelectViewController = null;
        }
        
        public bool HandleTouchBegan(SingleTouchEvent touchEvent) {
            // The tag editor gets touches only when it exists and no slide is running, and it
            // consumes every one. The background picker returns its own result, and with neither
            // present the method returns false.
            if (IsTagVisible())
            {
                m_tagViewController.HandleTouchBegan(touchEvent);
                return true;
            }
            else if (m_backgroundSelectViewController != null)
            {
                return m_backgroundSelectViewController.HandleTouchBegan(touchEvent);
            }
            return false;
        }

        public bool HandleTouchMoved(SingleTouchEvent touchEvent) {
            // Uses the same routing as HandleTouchBegan.
            if (IsTagVisible())
            {
                m_tagViewController.HandleTouchMoved(touchEvent);
                return true;
            }
            else if (m_backgroundSelectViewController != null)
            {
                return m_backgroundSelectViewController.HandleTouchMoved(touchEvent);
            }
            return false;
        }

        public bool HandleTouchEnded(SingleTouchEvent touchEvent) {
            // Uses the same routing as HandleTouchBegan.
            if (IsTagVisible())
            {
                m_tagViewController.HandleTouchEnded(touchEvent);
                return true;
            }
            else if (m_backgroundSelectViewController != null)
            {
                return m_backgroundSelectViewController.HandleTouchEnded(touchEvent);
            }
            return false;
        }
        
        public bool BackButton()
        {
            // Back goes to the tag editor first, then to the picker; both cases report it as
            // handled.
            if (IsTagVisible())
            {
                m_tagViewController.BackButton();
                return true;
            }
            else if (m_backgroundSelectViewController != null)
            {
                m_backgroundSelectViewController.BackButton();
                return true;
            }
            return false;
        }


        public void EditTagMessage() {
            // Starts the ToEdit slide from the bouquet's tag position. The editor is created now
            // so TransitionTag can read its destination, but it is attached only when the slide
            // ends.
            m_tagTransition = TagTransition.ToEdit;
            m_appData.m_bouquet.m_tagSelected = true;
            m_appData.m_bouquet.m_tagTransitionPos = m_appData.m_bouquet.m_tagPos;
            m_tagInterp.Start(0, 1, 0.5f);
            m_tagViewController = new TagViewController();
            m_tagViewController.Initialize(m_appData, m_bouquetScreen, m_graphicsDevice, m_resources,
                m_parentViewController);
            m_tagViewController.SetDelegate(this);
            m_tagViewController.view.frame = view.frame;
        }

        public override void TabViewControllerDidAppear() {
            // Accelerometer input runs only between DidAppear and WillDisappear.
            m_openGLView.StartAccelerometer();

            m_visible = true;
            m_timeBeforeUpdate = 0.2f;
        }

        public override void TabViewControllerWillDisappear() {
            m_openGLView.StopAccelerometer();
            m_update = false;
        }

        public override void TabViewControllerDidDisappear() {
            // Each time the tab leaves, it frees the background texture and saves the bouquet and
            // game state.
            LanvaNor.Renderer.Instance.UnloadTexture(m_appData.m_bouquet.m_background);
            m_appData.m_bouquet.m_background = null;
            SerializationUtils.SaveBouquet(m_appData.m_bouquet);
            SerializationUtils.SaveGameState(m_appData.m_gameState);

            m_visible = false;
            // Child controllers are torn down so the tab returns without open editors or pickers.
            if (m_tagViewController != null)
            {
                m_tagViewController.view.RemoveFromSuperview();
                m_tagViewController = null;
            }
            if (m_greenThumbViewController != null) {
                m_greenThumbViewController.view.RemoveFromSuperview();
                m_greenThumbViewController = null;
            }
            if (m_backgroundSelectViewController != null) {
                m_backgroundSelectViewController.view.RemoveFromSuperview();
                m_backgroundSelectViewController = null;
            }
            // The casts to object force a reference comparison, so the OpenGL view is detached and
            // its handler cleared only if this view holds it.
            if ((object)m_openGLView.superview == (object)view) {
                m_openGLView.RemoveFromSuperview();
                m_openGLView.m_touchHandler = null;
            }
        }

        public bool IsTagVisible()
        {
            // Requires both an editor and no running slide, so touches skip the editor during
            // ToEdit and FromEdit.
            return (m_tagViewController != null && m_tagTransition == TagTransition.None);
        }

        public void TagViewDidAppear()
        {
            // The editor now covers the screen, so DoFrame stops the bouquet and draws only the
            // editor.
            m_visible = false;
        }

        public void TagViewWillDisappear()
        {
            // Restores rendering before the editor leaves: the viewport, background texture and a
            // fresh bouquet frame are set up so the FromEdit slide begins over a drawn scene.
            m_visible = true;
            SetViewport(m_graphicsDevice, view.frame);
            SetBackground(m_appData.m_bouquet.m_backgroundIndex);
            UpdateBouquet();
        }

        public void TagViewDidDisappear()
        {
            // The editor view is detached now, but m_tagViewController is kept because
            // TransitionTag reads its destination tag position until the slide ends.
            m_tagTransition = TagTransition.FromEdit;
            m_tagInterp.Start(0, 1, 0.5f);
            m_tagViewController.view.RemoveFromSuperview();
        }
    }
}
