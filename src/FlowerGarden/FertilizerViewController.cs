/*
 * Shows a modal popup with two panels, one for fertilizer and one for Color Dust, over a dimmed
 * full-screen backdrop, and turns taps on it into care actions or a jump to the shop. The
 * constructor builds and lays out every view once. Each Display call then fills the count badges
 * and descriptions from the game state, picks which button each panel shows, and animates the
 * popup in. Taps arrive through the touch handler methods and lead to the parent's apply methods,
 * to the shop tab, or to Dismiss. Dismiss animates the popup out, detaches it and reports back to
 * the parent through FertilizerDismissed.
 */
using System;
using System.Linq;
using LanvaNor;
using LanvaNor.Representation;

namespace FlowerGarden
{
    /// <summary>
    /// Drives a popup that is created once and shown again by each Display call, so all views and
    /// the stored center outlive a single showing.
    /// </summary>
    public class FertilizerViewController : UIViewController, ITouchHandler
    {
        const float slowAnim = 1.0f;

        /// <summary>
        /// Gets ApplyFertilizer, ApplyColorDust and FertilizerDismissed calls from the actions of
        /// this popup.
        /// </summary>
        PlantCareViewController m_parent;
        /// <summary>
        /// Used only to switch to the shop tab, and may be null, in which case shop taps only play
        /// the click sound.
        /// </summary>
        RootViewController m_root;
        AudioSystem m_audioSystem;
        Resources m_resources;
        
        UIButton m_backgroundButton;
        UIView m_backgroundView;
        
        UIImageView m_fertilizerView;
        UILabel m_fertilizerLabel;
        UILabel m_fertilizerCountLabel;
        UILabel m_description;
        UIButton m_fertilizeButton;
        UIButton m_shopButton;
        UIImageView m_bottleBadge;
        
        UIImageView m_colorDustView;
        UILabel m_colorDustLabel;
        UILabel m_colorDustCountLabel;
        UILabel m_colorDustDescription;
        UIButton m_colorDustButton;
        UIButton m_shopButtonColorDust;
        UIImageView m_dustBadge;
        
        /// <summary>
        /// Set on the first Display so that m_viewCenter is captured once, while the popup still
        /// sits at the position PositionUIKit gave it.
        /// </summary>
        bool m_viewCenterSet;
        /// <summary>
        /// On-screen center of the popup panel, which is the target of the show animation and the
        /// base for the off-screen offset used when showing and dismissing.
        /// </summary>
        Vec2 m_viewCenter;


        /// <summary>
        /// Builds and lays out the whole view tree at once, so Display can be called right after
        /// construction.
        /// </summary>
        public FertilizerViewController(PlantCareViewController parent, RootViewController root, AudioSystem audio, Resources resources)
        {
            m_audioSystem = audio;
            m_resources = resources;
            m_parent = parent;
            m_root = root;
            
            this.ViewDidLoad();
        }
        
        /// <summary>
        /// InitUIKit has to run before the layer setup below, because the two panels get their
        /// CALayer objects there.
        /// </summary>
        private void ViewDidLoad()
        {
            InitUIKit();
            
            // Both panels get rounded corners and a 5-unit green border, and masksToBounds clips
            // their child views to the rounded shape.
            m_fertilizerView.layer.cornerRadius = 10;
            m_fertilizerView.layer.masksToBounds = true;
            m_fertilizerView.layer.borderColor = new Color( 0.0f, 0.40392157f, 0.21960784f, 1.0f );
            m_fertilizerView.layer.borderWidth = 5.0f;
            
            m_colorDustView.layer.cornerRadius = 10;
            m_colorDustView.layer.masksToBounds = true;
            m_colorDustView.layer.borderColor = new Color( 0.0f, 0.40392157f, 0.21960784f, 1.0f );
            m_colorDustView.layer.borderWidth = 5.0f;
            
            // Set localizable strings here.
            m_fertilizerLabel.text = Loc.NSLocalizedString("Fertilizer", "Name of Fertilizer consumable");
            m_colorDustLabel.text = Loc.NSLocalizedString("Color Dust",  "Name of Color Dust consumable");
            
            // Layout comes after the localized title texts are set, though the title frames are
            // sized later in CenterTexts, once all texts are final.
            PositionUIKit();
        }
        
        /// <summary>
        /// Creates every view with a zero frame and its string name; PositionUIKit sets the real
        /// frames, images and nesting.
        /// </summary>
        void InitUIKit()
        {
            m_backgroundButton = new UIButton(Rect.Zero, "backgroundButton");
            m_backgroundView = new UIImageView(Rect.Zero, "backgroundView");
            
            m_fertilizerView = new UIImageView(Rect.Zero, "fertilizerView");
            m_fertilizerLabel = new UILabel("fertilizerLabel");
            m_fertilizerCountLabel = new UILabel("fertilizerCountLabel");
            m_description = new UILabel("fertilizerDescription");
            m_fertilizeButton = new UIButton(Rect.Zero, "fertilizeButton");
            m_shopButton = new UIButton(Rect.Zero, "fertilizerShop");
            m_bottleBadge = new UIImageView(Rect.Zero, "fertilizerBadge");
            
            m_colorDustView = new UIImageView(Rect.Zero, "colorDustView");
            m_colorDustLabel = new UILabel("colorDustLabel");
            m_colorDustCountLabel = new UILabel("colorDustCountLabel");
            m_colorDustDescription = new UILabel("colorDustDescription");
            m_colorDustButton = new UIButton(Rect.Zero, "colorDustButton");
            m_shopButtonColorDust = new UIButton(Rect.Zero, "colorDustShop");
            m_dustBadge = new UIImageView(Rect.Zero, "colorDustBadge");
            
            m_fertilizerView.layer = new CALayer();
            m_colorDustView.layer = new CALayer();
        }


        /// <summary>
        /// Lays out everything from the screen size, so all sizes are fractions of it. On a 320x480
        /// screen the panel is 256x384 at (32, 48), each half is 256x172.8, and the Color Dust half
        /// starts at y 211.2, which leaves a 38.4 gap between them.
        /// </summary>
        void PositionUIKit()
        {
            int width  = DeviceParams.ScreenWidth;
            int height = DeviceParams.ScreenHeight;
            
            // A full-screen button at 60% opacity dims the screen behind the popup and catches
            // taps outside the panels, which TouchEnded reads as a request to close.
            Rect rect = Rect.CGRectMake( 0.0f, 0.0f, width, height );
            m_backgroundButton.frame = rect;
            
            m_backgroundButton.background = UIImageUtils.CreateUIImageFromFile("white");
            m_backgroundButton.backgroundColor = Color.Black;
            m_backgroundButton.alpha = 0.6f;
            
            view.AddSubview(m_backgroundButton);
            
            // The panel is 80% of the screen width with a 2:3 width-to-height ratio, centered on
            // the screen.
            float bgWidth = width * 0.8f;
            float bgHeight = bgWidth * 1.5f;
            
            rect = Rect.CGRectMake( (width - bgWidth) / 2.0f, (height - bgHeight) / 2.0f, bgWidth, bgHeight );
            m_backgroundView.frame = rect;
            m_backgroundButton.AddSubview( m_backgroundView);

            // The fertilizer panel fills the top 45% of the panel.
            m_fertilizerView.frame = Rect.CGRectMake( 0.0f, 0.0f, bgWidth, bgHeight * 0.45f );
            m_fertilizerView.background = UIImageUtils.CreateUIImageFromFile("white");
            m_backgroundView.AddSubview(m_fertilizerView);
            
            // The Color Dust panel fills the bottom 45%, starting at 55% of the height.
            m_colorDustView.frame = Rect.CGRectMake( 0.0f, bgHeight * 0.55f, bgWidth, bgHeight * 0.45f );
            m_colorDustView.background = UIImageUtils.CreateUIImageFromFile("white");
            m_backgroundView.AddSubview(m_colorDustView);
            
            rect = Rect.CGRectMake( bgWidth * 0.1f, bgHeight * 0.025f, bgWidth * 0.2f, bgHeight * 0.4f );
            UIImageView imgView = new UIImageView(rect, "fertilizerBottle");
            imgView.image = UIImageUtils.CreateUIImageFromFile("FertilizerBottle");
            imgView.blending = GraphicsState.BlendingType.PreMulAlpha;
            m_fertilizerView.AddSubview(imgView);
            
            rect = Rect.CGRectMake( bgWidth * 0.05f, bgHeight * 0.075f, bgWidth * 0.35f, bgHeight * 0.32f );
            imgView = new UIImageView(rect, "colorDustBox");
            imgView.image = UIImageUtils.CreateUIImageFromFile("ColorDust");
            imgView.blending = GraphicsState.BlendingType.PreMulAlpha;
            m_colorDustView.AddSubview(imgView);
            
            // Each badge is square, 17.5% of the panel width (44.8 for a 256-wide panel), and
            // holds its count label as a child, so CenterTexts centers the count in badge
            // coordinates.
            float badgeDim = bgWidth * 0.175f;

            rect = Rect.CGRectMake( bgWidth * 0.22f, bgHeight * 0.20f, badgeDim, badgeDim );
            m_bottleBadge = new UIImageView(rect, "fertilizerBadge");
            m_bottleBadge.image = UIImageUtils.CreateUIImageFromFile("FertilizerBadge");
            m_fertilizerView.AddSubview(m_bottleBadge);
            
            m_bottleBadge.AddSubview(m_fertilizerCountLabel);
            
            rect = Rect.CGRectMake( bgWidth * 0.30f, bgHeight * 0.20f, badgeDim, badgeDim );
            m_dustBadge = new UIImageView(rect, "colorDustBadge");
            m_dustBadge.image = UIImageUtils.CreateUIImageFromFile("FertilizerBadge");
            m_colorDustView.AddSubview(m_dustBadge);
            
            m_dustBadge.AddSubview(m_colorDustCountLabel);
            
            m_fertilizerView.AddSubview(m_fertilizerLabel);
            m_colorDustView.AddSubview(m_colorDustLabel);
            
            
            // Button size is 30% of the panel height, 51.84 when the panel is 172.8 high.
            float buttonDim = m_fertilizerView.height * 0.3f;
            
            // A square in the panel's bottom-right corner, 3% in from the right edge. With a
            // 256x172.8 panel it lands at (196.48, 120.96). Each panel uses this one frame for
            // both its shop button and its action button, and Display shows only one of the two at
            // a time.
            rect = Rect.CGRectMake( (m_fertilizerView.width * 0.97f) - buttonDim, (m_fertilizerView.height * 1.0f) - buttonDim, buttonDim, buttonDim );
            m_shopButton.frame = rect;
            m_shopButton.image = UIImageUtils.CreateUIImageFromFile("FlowerShopButton");
            m_shopButton.downColor = Color.Grey;
            m_fertilizerView.AddSubview(m_shopButton);
            
            m_shopButtonColorDust.frame = rect;
            m_shopButtonColorDust.image = UIImageUtils.CreateUIImageFromFile("FlowerShopButton");
            m_shopButtonColorDust.downColor = Color.Grey;
            m_colorDustView.AddSubview(m_shopButtonColorDust);
            
            m_fertilizeButton.frame = rect;
            m_fertilizeButton.image = UIImageUtils.CreateUIImageFromFile("FertilizerButton");
            m_fertilizeButton.downColor = Color.Grey;
            m_fertilizerView.AddSubview(m_fertilizeButton);
            
            m_colorDustButton.frame = rect;
            m_colorDustButton.image = UIImageUtils.CreateUIImageFromFile("ColorDustButton");
            m_colorDustButton.downColor = Color.Grey;
            m_colorDustView.AddSubview(m_colorDustButton);
            
            // Text scale follows the horizontal screen scale; the count labels get this value
            // here, and CenterTexts later sets it again to fit the badge.
            float currentScale = DeviceParams.ScreenScaleX / 1.75f;
            
            m_fertilizerCountLabel.scale = currentScale;
            m_colorDustCountLabel.scale = currentScale;
            
            rect = Rect.CGRectMake( m_fertilizerView.width * 0.5f, m_fertilizerView.height * 0.3f, m_fertilizerView.width * 0.45f, m_fertilizerView.height * 0.5f );
            m_description.frame = rect;
            m_description.font = Renderer.Instance.LoadFont("droid14");
            // Scales the 14-size font by 11/14, so the descriptions draw at about size 11. They
            // sit right-aligned and multi-line in the right 45% of each panel.
            m_description.scale = currentScale * 11.0f/14.0f;
            m_description.multiLine = true;
            m_description.alignRight = true;
            m_fertilizerView.AddSubview(m_description);
            
            m_colorDustDescription.frame = rect;
            m_colorDustDescription.font = Renderer.Instance.LoadFont("droid14");
            m_colorDustDescription.scale = currentScale * 11.0f/14.0f;
            m_colorDustDescription.multiLine = true;
            m_colorDustDescription.alignRight = true;
            m_colorDustView.AddSubview(m_colorDustDescription);
        }

        /// <summary>
        /// Drops the references to all the member views; Dealloc calls it before the base class is
        /// released.
        /// </summary>
        void ViewDidUnload()
        {
            m_backgroundButton = null;
            m_backgroundView = null;
            
            m_fertilizerView = null;
            m_fertilizerLabel = null;
            m_fertilizerCountLabel = null;
            m_description = null;
            m_fertilizeButton = null;
            m_shopButton = null;
            m_bottleBadge = null;
            
            m_colorDustView = null;
            m_colorDustLabel = null;
            m_colorDustCountLabel = null;
            m_colorDustDescription = null;
            m_colorDustButton = null;
            m_shopButtonColorDust = null;
            m_dustBadge = null;
        }
        
        public override void Dealloc()
        {
            ViewDidUnload();
			base.Dealloc();
        }

        /// <summary>
        /// Must run after the labels get their texts, because every frame here comes from measuring
        /// the current text.
        /// </summary>
        void CenterTexts()
        {
            float scale = DeviceParams.ScreenScaleX / 1.5f;
            
            Microsoft.Xna.Framework.Vector2 size = m_fertilizerCountLabel.font.MeasureString( m_fertilizerCountLabel.text );
            
            // Uses the screen-based scale unless the text would then be wider than 80% of the
            // badge. With ScreenScaleX 2 the cap is 1.333; a 20-wide text in a 44.8 badge allows
            // 1.792, so 1.333 is used, while a 60-wide text allows only 0.597.
            m_fertilizerCountLabel.scale = System.Math.Min( scale, (m_bottleBadge.width / size.X) * 0.8f );
            size *= m_fertilizerCountLabel.scale;
            
            // Centers the scaled text inside its badge on both axes.
            m_fertilizerCountLabel.frame = Rect.CGRectMake( (m_bottleBadge.width - size.X) / 2.0f, (m_bottleBadge.height - size.Y) / 2.0f, size.X, size.Y );
            
            size = m_colorDustCountLabel.font.MeasureString( m_colorDustCountLabel.text );
            
            m_colorDustCountLabel.scale = System.Math.Min( scale, (m_dustBadge.width / size.X) * 0.8f );
            size *= m_colorDustCountLabel.scale;
            
            m_colorDustCountLabel.frame = Rect.CGRectMake( (m_dustBadge.width - size.X) / 2.0f, (m_dustBadge.height - size.Y) / 2.0f, size.X, size.Y );
            
            
            m_fertilizerLabel.scale = scale;
            size = m_fertilizerLabel.font.MeasureString( m_fertilizerLabel.text ) * m_fertilizerLabel.scale;
            
            // Right-aligns each title at 95% of the panel width and places it 5% down from the top
            // of the panel.
            m_fertilizerLabel.frame = Rect.CGRectMake( (m_fertilizerView.width * 0.95f) - size.X, m_fertilizerView.height * 0.05f, size.X, size.Y );
            
            m_colorDustLabel.scale = scale;
            size = m_colorDustLabel.font.MeasureString( m_colorDustLabel.text ) * m_colorDustLabel.scale;
            
            m_colorDustLabel.frame = Rect.CGRectMake( (m_colorDustView.width * 0.95f) - size.X, m_colorDustView.height * 0.05f, size.X, size.Y );
        }
        
        /// <summary>
        /// Fills the popup from gameState, chooses the button each panel shows, and animates the
        /// popup in. fullyGrown controls only the fertilizer button, and activePlantCount controls
        /// only the Color Dust button.
        /// </summary>
        public void Display(UIView parent, bool fullyGrown, int activePlantCount, GameState gameState)
		{
            // The parent takes no input while the popup animates in; FinishedDisplaying enables it
            // again through view.superview, which is this parent.
            parent.userInteractionEnabled = false;
            
            this.view.frame = parent.frame;
			parent.AddSubview(this.view);
            
            // Later Display calls skip this, because after a Dismiss the panel's center is left
            // one screen width off to the left.
            if( ! m_viewCenterSet )
            {
                m_viewCenter = m_backgroundView.center;
                m_viewCenterSet = true;
            }
            
            string count = gameState.m_fertilizerCount.ToString();
            m_fertilizerCountLabel.text = count;
            
            // A zero or negative count shows the shop button in place of the fertilize button,
            // along with the empty-bottle text.
            if( gameState.m_fertilizerCount <= 0 )
            {
                string out_of_fertilizer = Loc.NSLocalizedString("The fertilizer bottle is empty. You can refill it in the Flower Shop.", "String indicating the fertilizer bottle is empty and can be refilled in the Flower Shop.");
                m_description.text = out_of_fertilizer;
                
                m_fertilizeButton.hidden = true;
                m_shopButton.hidden = false;
            }
            else
            {
                m_fertilizeButton.hidden = false;
                m_shopButton.hidden = true;
                
                // With fertilizer in stock, a fully grown plant still shows the fertilize button,
                // but disabled.
                if( fullyGrown )
                {
                    string fully_grown = Loc.NSLocalizedString("This plant is fully grown and doesn't need any fertilizer.", "String telling the user a plant is fully grown and does not need fertilizer.");
                    m_description.text = fully_grown;
                    
                    m_fertilizeButton.enabled = false;
                }
                else
                {
                    string use_fertilizer = Loc.NSLocalizedString("One dose of fertilizer will instantly grow the flowers by one full day.", "String indicating that one dose of fertilizer will grow the flowers by one full day.");
                    m_description.text = use_fertilizer;
                    
                    m_fertilizeButton.enabled = true;
                }
            }
            
            
            count = gameState.m_colorDustCount.ToString();
            m_colorDustCountLabel.text = count;
            
            // Same rule for Color Dust: a zero or negative count swaps in the shop button.
            if( gameState.m_colorDustCount <= 0 )
            {
                string out_of_dust = Loc.NSLocalizedString("You're out of Color Dust. Get refills in the Flower Shop.", "String telling the user they are out of Color Dust and they may refill it in the Flower Shop.");
                m_colorDustDescription.text = out_of_dust;
                
                m_colorDustButton.hidden = true;
                m_shopButtonColorDust.hidden = false;
            }
            else
            {
                m_colorDustButton.hidden = false;
                m_shopButtonColorDust.hidden = true;
                
                // With no flowers in the pot, the Color Dust button stays visible but disabled.
                if( activePlantCount == 0 )
                {
                    string no_flowers = Loc.NSLocalizedString("There are no flowers in this pot to apply Color Dust to.", "String telling the user there are no flowers in this pot to apply Color Dust to.");
                    m_colorDustDescription.text = no_flowers;
                    
                    m_colorDustButton.enabled = false;
                }
                else
                {
                    string colors = Loc.NSLocalizedString("Color Dust will change all the flowers in a pot to a random color.", "String telling the user that Color Dust will change all the flowers in a pot to a random color.");
                    m_colorDustDescription.text = colors;
                    
                    m_colorDustButton.enabled = true;
                }
            }
            
            // Runs after every label text is set so that badges and titles fit the new counts and
            // localized strings.
            CenterTexts();
            
            // Animation back and alpha.
            m_backgroundButton.alpha = 0.0f;
            
            m_backgroundView.center = Vec2.CGPointMake(GuiElementsDest.FertilizerPos.x + GuiElementsSrc.Fertilizer.Width / 2.0f, DeviceParams.ScreenHeight - GuiElementsDest.FertilizerPos.y - GuiElementsSrc.Fertilizer.Height / 2.0f);
            // The panel starts at 10% scale; the animation grows it back to identity.
            Mat4 transform = Mat4.Identity;
            transform.v0.x = transform.v1.y = 0.1f;
            m_backgroundView.transform = transform;
            // It also starts one screen width to the left of its stored center and slides in to
            // it.
            m_backgroundView.center = m_viewCenter - new Vec2(DeviceParams.ScreenWidth, 0.0f);
            
            // For 0.3 s the backdrop fades from 0 to its resting 0.6 alpha while the panel moves
            // and scales into place; FinishedDisplaying runs at the end.
            UIAnimation anim = new UIAnimation();
            anim.SetAnimationDuration( 0.3f );
            anim.SetAnimationDidStopSelector( new UIAnimation.AnimationDidStopSelector(this.FinishedDisplaying) );
            
            anim.AddParameter( m_backgroundButton, AnimatedParam.Alpha, 0.6f );
            anim.AddParameter( m_backgroundView, AnimatedParam.Center, m_viewCenter );
            anim.AddParameter( m_backgroundView, AnimatedParam.Transform, Mat4.Identity );
            anim.CommitAnimations();
        }
        
        /// <summary>
        /// Enables the parent's input again once the show animation has finished.
        /// </summary>
        private void FinishedDisplaying(System.Object context)
        {
            this.view.superview.userInteractionEnabled = true;
        }
        
        /// <summary>
        /// Turns off the parent's input until the hide animation is over, so no tap can start a
        /// second action on the way out.
        /// </summary>
        private void Dismiss()
        {
            this.view.superview.userInteractionEnabled = false;
            
            // The panel shrinks to 1% scale as it leaves.
            Mat4 transform = Mat4.Identity;
            transform.v0.x = transform.v1.y = 0.01f;
            
            Vec2 center = Vec2.CGPointMake(GuiElementsDest.FertilizerPos.x + GuiElementsSrc.Fertilizer.Width / 2.0f, DeviceParams.ScreenHeight - GuiElementsDest.FertilizerPos.y - GuiElementsSrc.Fertilizer.Height / 2.0f);
            center = m_viewCenter - new Vec2(DeviceParams.ScreenWidth, 0.0f);
            
            // Over 0.2 s the backdrop fades out and the panel shrinks and slides one screen width
            // to the left of its stored center.
            UIAnimation anim = new UIAnimation();
            anim.SetAnimationDuration( 0.2f );
            anim.SetAnimationDidStopSelector( new UIAnimation.AnimationDidStopSelector(this.DismissAnimationEnded) );
            
            anim.AddParameter( m_backgroundButton, AnimatedParam.Alpha, 0.0f );
            anim.AddParameter( m_backgroundView, AnimatedParam.Transform, transform );
            anim.AddParameter( m_backgroundView, AnimatedParam.Center, center );
            anim.CommitAnimations();
        }
        
        /// <summary>
        /// Reads the superview before RemoveFromSuperview, because after removal the view is no
        /// longer attached to the parent whose input has to be enabled again.
        /// </summary>
        private void DismissAnimationEnded(System.Object context)
        {
            this.view.superview.userInteractionEnabled = true;
            this.view.RemoveFromSuperview();
            // Told last, after the popup has been removed from the view tree.
            m_parent.FertilizerDismissed();
        }
        
        /// <summary>
        /// Plays the click, lets the parent apply one dose, then closes the popup.
        /// </summary>
        private void UseFertilizer()
        {
            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.IconClick], SoundInfo.SoundInfos[(int)SoundId.IconClick].volume, Vec2.Zero, m_audioSystem);
            
            m_parent.ApplyFertilizer();
            Dismiss();
        }
        
        /// <summary>
        /// Same order as UseFertilizer, for Color Dust.
        /// </summary>
        private void UseColorDust()
        {
            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.IconClick], SoundInfo.SoundInfos[(int)SoundId.IconClick].volume, Vec2.Zero, m_audioSystem);
            
            m_parent.ApplyColorDust();
            Dismiss();
        }
        
        /// <summary>
        /// Opens the shop tab with the product that matches the tapped shop button.
        /// </summary>
        private void GoToFlowerShop( UIView sender )
        {
            // Any sender other than m_shopButton is taken as the Color Dust shop button.
            ProductId product_id = ((sender == m_shopButton) ? ProductId.Fertilizer : ProductId.ColorDust);
            
            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.IconClick], SoundInfo.SoundInfos[(int)SoundId.IconClick].volume, Vec2.Zero, m_audioSystem);
            
            // SetActiveTab gets the product id as an int before the shop tab is shown with
            // animation.
            if (m_root != null)
            {
        		m_root.SetActiveTab(TabName.Shop, (int)product_id);
        		m_root.DisplayTabViewAnimated(true, TabName.Shop);
            }
        }
        
        
        #region ITouchHandler.
        /// <summary>
        /// Passes the touch to all four buttons; each button checks the position itself.
        /// </summary>
        public void TouchBegan(SingleTouchEvent touchEvent)
        {
            m_shopButton.TouchTargetBegan( touchEvent.m_pos );
            m_shopButtonColorDust.TouchTargetBegan( touchEvent.m_pos );
            m_fertilizeButton.TouchTargetBegan( touchEvent.m_pos );
            m_colorDustButton.TouchTargetBegan( touchEvent.m_pos );
        }
        public void TouchMoved(SingleTouchEvent touchEvent)
        {
            m_shopButton.TouchTargetMoved( touchEvent.m_pos );
            m_shopButtonColorDust.TouchTargetMoved( touchEvent.m_pos );
            m_fertilizeButton.TouchTargetMoved( touchEvent.m_pos );
            m_colorDustButton.TouchTargetMoved( touchEvent.m_pos );
        }
        /// <summary>
        /// Checked in order, so only the first button that reports a completed tap acts. Shop taps
        /// close the popup before moving to the shop.
        /// </summary>
        public void TouchEnded(SingleTouchEvent touchEvent)
        {
            if( m_shopButton.TouchTargetEnded( touchEvent.m_pos ) )
            {
                Dismiss();
                GoToFlowerShop(m_shopButton);
            }
            else if( m_shopButtonColorDust.TouchTargetEnded( touchEvent.m_pos ) )
            {
                Dismiss();
                GoToFlowerShop(m_shopButtonColorDust);
            }
            else if( m_fertilizeButton.TouchTargetEnded( touchEvent.m_pos ) )
            {
                UseFertilizer();
            }
            else if( m_colorDustButton.TouchTargetEnded( touchEvent.m_pos ) )
            {
                UseColorDust();
            }
            else if( m_fertilizerView.HitTest( touchEvent.m_pos ) != null || m_colorDustView.HitTest( touchEvent.m_pos ) != null )
            {
                // Just in case, do nothing.
            }
            else if( m_backgroundButton.HitTest( touchEvent.m_pos ) != null )
            {
                // Reached only for taps that hit neither panel. The panels are children of the
                // full-screen backdrop, so the panel check has to come first or taps on them would
                // close the popup.
                Dismiss();
            }
        }
        /// <summary>
        /// Cancelled touches and two-finger gestures are ignored by this popup.
        /// </summary>
        public void TouchCancelled(SingleTouchEvent touchEvent)
        {
        }
        
        public void TwoTouchBegan(TwoTouchEvent touchEvent)
        {
        }
        public void TwoTouchMoved(TwoTouchEvent touchEvent)
        {
        }
        public void TwoTouchEnded(TwoTouchEvent touchEvent)
        {
        }
        #endregion
        
        public void Shake(float timestamp)
        {
        }
        
        /// <summary>
        /// The device back button closes the popup the same way a tap outside it does.
        /// </summary>
        public void BackButton()
        {
            Dismiss();
        }
    }
}
