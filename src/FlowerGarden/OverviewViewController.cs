/*
 * Runs the top-down garden tab: a paged scroll view with one page per owned garden, a grid of pot
 * buttons whose images are rendered from the plant simulation, and a title bar with menu, close,
 * pot-arranging, news and bouquet-request buttons. The constructor builds everything through
 * ViewDidLoad, and EnableGardensFromPurchases rebuilds the pages each time the tab appears, so
 * that page p shows garden m_pages[p] and button slot p*NrPlantGroupsPerGarden+k carries its plant
 * group index as its tag. Raw touches arrive through the ITouchHandler methods, which route them
 * to the toolbar, an open overlay controller, the scroll view or the pots. DoFrame runs every
 * frame to time bouquet requests, water badges, delayed pot selection and drag-driven paging, then
 * draws. In arrange mode pots wobble and can be dragged; SlidePots moves both the buttons and the
 * plant groups they show, UpdatePotTags renumbers the tags, and leaving the mode saves every plant
 * group.
 */
using System;
using System.Xml.Serialization;
using System.Linq;
using UnityEngine;
using Microsoft.Xna.Framework.Graphics;
using LanvaNor;

namespace FlowerGarden
{
	/// <summary>
	/// Implements ITouchHandler so the OpenGL view can send it raw touches once
	/// TabViewControllerDidAppear registers it, NewsCheckerDelegate for the unread-news count, and
	/// UIScrollViewDelegate for page snapping.
	/// </summary>
	public class OverviewViewController : UIViewController, IControlTarget, ITouchHandler, NewsCheckerDelegate, UIScrollViewDelegate
	{
		const   float           s_cameraFOV             = 0.3f;   // Higher values means you can see more
		const   float           s_cameraDist            = 1.9f;   // Higher values means the camera is zoomed out more
		
		/// <summary>
		/// Side of a pot button in points; ViewDidLoad recomputes it from the grid spacing and
		/// keeps it a multiple of 4.
		/// </summary>
		int         PotSize = 128;

		/// <summary>
		/// Size of the offscreen target each pot is rendered into; ViewDidLoad makes it square and
		/// passes it through GetNextPowerOfTwo before creating m_frameBuffer.
		/// </summary>
		int         RenderTargetWidth = 128;
		int         RenderTargetHeight = 128;
		int         RenderTargetSize = 128 * 128 * 4;
		readonly Vec2    RenderTargetPos = Vec2.Zero;

		/// <summary>
		/// Badge offset for a 128-point pot, measured from the pot's top-right corner;
		/// AddWaterBadgeToButton scales it by PotSize/128.
		/// </summary>
		Vec2        BadgeOffset = new Vec2( -34, 34 );
		/// <summary>
		/// Both arrays are indexed by GardenId; UpdateResourcesForPage loads these image files for
		/// pages near the visible one, and a null overlay name means that garden gets no overlay
		/// image.
		/// </summary>
		readonly string[]    GardenGroundNames = {   "GardenGround", "GardenGround2", "GardenGround3", "GardenGroundSecret"  };
		readonly string[]    GardenOverlayNames = {  null,           null,            "GardenSunRays", "GardenShadows"       };
	
	public   RootViewController  m_parentViewController = null;
		OpenGLView  m_openGLView = null;
		/// <summary>
		/// Pot touched in TouchBegan whose selection waits until selectionDelay has passed in
		/// DoFrame, or until the touch ends.
		/// </summary>
		PotButton   m_toBeSelectedPot = null;
		/// <summary>
		/// Wall-clock time of that touch, compared against selectionDelay in DoFrame.
		/// </summary>
		DateTime		m_selectionTime = new DateTime();
			
			UIView              m_groundContainer = null;
			UIView              m_overlayContainer = null;
			
			AppData             m_appData = null;
			GraphicsDevice      m_graphicsDevice = null;
			Resources           m_resources = null;
			Microsoft.Xna.Framework.Graphics.RenderTarget2D   m_frameBuffer = null;
			
	const   int             PotsPerRow = 3;
	
			int             PageWidth = 320;
			
			/// <summary>
			/// Number of gardens currently laid out as pages; EnableGardensFromPurchases resets it
			/// and AddGarden counts it up.
			/// </summary>
			int             m_pageCount = 0;
			
			UIScrollView    m_scrollView = new UIScrollView( "scrollView" );
			UIPageControl   m_pageControl = new UIPageControl( Rect.Zero, "pageControl" );
			UIButton        m_cornerPots = new UIButton( Rect.Zero, "cornerPots" );
			
			/// <summary>
			/// Indexed by button slot, the page index times NrPlantGroupsPerGarden plus the pot's
			/// slot in that page; each button's tag holds the plant group index it shows.
			/// </summary>
			UIButton[]      m_potButtons = new UIButton[ PlantGroupUtils.MaxPlantGroupCount ];
			/// <summary>
			/// Indexed by plant group index, not by button slot, so a badge follows the pot data
			/// rather than a screen position.
			/// </summary>
			UIImageView[]   m_waterBadgeViews = new UIImageView[ PlantGroupUtils.MaxPlantGroupCount ];
			/// <summary>
			/// m_pages maps page index to GardenId, while m_gardens is indexed by GardenId itself.
			/// </summary>
			GardenId[]      m_pages = new GardenId[ (int)GardenId.NumGardens ];
			GardenInfo[]    m_gardens = new GardenInfo[ (int)GardenId.NumGardens ];
			
			/// <summary>
			/// Grid geometry for pot centers in scroll-content coordinates; ViewDidLoad derives all
			/// three values from the scroll view size.
			/// </summary>
			Vec2            TopLeftPotCenter = new Vec2( 55, 50 );
			float           PotXSpacing = 105;
			float           PotYSpacing = 95;
			
			/// <summary>
			/// Seconds until UpdateWaterBadges runs again; zero forces a refresh on the next
			/// DoFrame.
			/// </summary>
			float           m_timeUntilNextBadgeUpdate = 0;
			/// <summary>
			/// RowAnimDuration is the length of one pot slide; RowAnimDelay is the stagger added
			/// after each row hop in SlidePots and the largest random start delay for a wobble.
			/// </summary>
			const   float   RowAnimDuration = 0.3f;
			const   float   RowAnimDelay = 0.09f;
	
			/// <summary>
			/// Seconds a dragged pot must hover over a new slot before the others make room, and
			/// seconds it must stay near a page edge before the scroll view pages.
			/// </summary>
			float           DelayAdjustingPots = 0.3f;
			float           DelayChangingPages = 0.5f;
	
			/// <summary>
			/// Set when achievements should be checked on the next DoFrame instead of immediately.
			/// </summary>
			bool            m_checkForAchievements = false;

	/// <summary>
	/// Seconds a pot must be held before the pending selection in DoFrame takes effect.
	/// </summary>
	const   float           selectionDelay = 0.1f;

		/// <summary>
		/// Accumulated DoFrame time, read only to pulse the request glow.
		/// </summary>
		float           m_localTime = 0;
			UIImageView     m_titleBar;

	// Pot dragging
			Vec2            m_touchStartPos = new Vec2();
			/// <summary>
			/// Set once the touch has moved horizontally past the scroll threshold in TouchMoved;
			/// cleared on each new touch.
			/// </summary>
			bool            m_touchMoved = false;
			UIButton        m_menuButton;
			UIButton        m_closeButton;
			UIButton        m_arrangePotsButton;
			UIButton        m_newsButtonView;
			UIImageView     m_newsAlertImage;
			UIView          m_displayRequestView;
			UIButton        m_displayRequestButton;
			UIImageView     m_requestAlertImage;
			UIImageView     m_requestGlow;
	
			MenuViewController  m_menuViewController = null;
			NewsViewController		m_newsViewController = null;
			BouquetRequestViewController    m_requestViewController = null;
			NewsChecker     m_newsChecker = null;
	
			/// <summary>
			/// True while the menu overlay is open; touches and the back button are then routed to
			/// the menu.
			/// </summary>
			bool            m_inMenu;
	
			/// <summary>
			/// Arrange mode, in which pots wobble and can be dragged into new slots.
			/// </summary>
			bool            m_editModeOn = false;
			/// <summary>
			/// Pot being dragged; while set it is a subview of the scroll view's superview, not of
			/// the scroll view, so its center is in root-view coordinates.
			/// </summary>
			UIButton        m_selectedPot = null;
			/// <summary>
			/// Latest touch of the drag, read by PotSelected and PotDragged because control
			/// callbacks only receive the button.
			/// </summary>
			SingleTouchEvent m_selectedPotTouch;
			/// <summary>
			/// Pot center minus touch position at pick-up, so the pot keeps its grab point while
			/// dragged.
			/// </summary>
			Vec2            m_selectedPotOffset = new Vec2();
			/// <summary>
			/// The previous coords name the slot the held button currently occupies in
			/// m_potButtons; the current coords name the slot under the pot now, which
			/// MakeRoomForSelectedPot copies into the previous once the others have moved.
			/// </summary>
			GridCoords      m_previousGridCoords = new GridCoords();
			GridCoords      m_currentGridCoords = new GridCoords();
			
			/// <summary>
			/// Countdowns run by DoFrame while a pot is held; each fires its action when it crosses
			/// zero.
			/// </summary>
			float           m_timeBeforeAdjustingPots = 0;
			float           m_timeBeforeChangingPages = 0;
			
			int PageCount {get{return m_pageCount;}}

	/// <summary>
	/// Order matters: ViewDidLoad builds all subviews and lays out the gardens before the scroll
	/// view and page control join the root view, and TabViewControllerWillAppear then refreshes
	/// pages, toolbar and pot visibility as if the tab had just been shown.
	/// </summary>
	public OverviewViewController(AppData appData, GraphicsDevice graphics, 
	                              Resources resources, OpenGLView openGLView) 
	{
		title = Loc.NSLocalizedString("Garden", "Name of the tab with the top-down garden view");
		tabBarItem.image = UIImageUtils.CreateUIImageFromFile("TabBarOverview");
		tabBarItem.text = title;
		
		this.m_appData = appData;
		this.m_graphicsDevice = graphics;
		this.m_resources = resources;
		this.m_openGLView = openGLView;
			
		ViewDidLoad();
		
		view.AddSubview(m_scrollView);
		view.AddSubview(m_pageControl);
		
		TabViewControllerWillAppear();
	}

    /// <summary>
    /// Height left for the garden scroll view: the screen minus the tab bar and a title bar of 5%
    /// of the screen height. A 480-point screen gives a 24-point title, leaving 456 minus the tab
    /// height.
    /// </summary>
    private float GardenHeight()
    {
        int sh = DeviceParams.ScreenHeight;
        int titleHeight = (int)(sh*0.05);
        return sh - DeviceParams.UITabHeight - DeviceParams.UIPageControlHeight*0 - titleHeight;
    }

    /// <summary>
    /// Builds the whole view hierarchy and its sizes, then lays out gardens and pots.
    /// SetInitialPotButtons comes last because it renders each pot into m_frameBuffer and needs the
    /// pages placed by SetCurrentGarden.
    /// </summary>
    void ViewDidLoad()
    {
        int scrWidth = DeviceParams.ScreenWidth;
        int scrHeight = DeviceParams.ScreenHeight;
        int titleHeight = (int)(scrHeight*0.05);

        m_pageCount = 0;

        PageWidth = DeviceParams.ScreenWidth;

        // view
        Rect frame = Rect.CGRectMake(0, 0, DeviceParams.ScreenWidth, DeviceParams.ScreenHeight - GuiElementsSrc.TabBarHeight);
        view.frame = frame;

        // First estimate of the pot size, 40% of the screen width rounded down to a multiple of 4;
        // the grid code further down sets the size that is used.
        PotSize = (int)(DeviceParams.ScreenWidth / 2.5f);
        PotSize = PotSize - (PotSize % 4);
        RenderTargetWidth = (int)(DeviceParams.ScreenScale * PotSize);
        RenderTargetHeight = (int)(DeviceParams.ScreenScale * PotSize);
        RenderTargetSize = RenderTargetWidth * RenderTargetHeight * 4;

        float scale = DeviceParams.IsiPad ? DeviceParams.ScreenWidth / 320.0f : 1.0f;
        scale = DeviceParams.ScreenWidth / 320.0f;
        TopLeftPotCenter = scale * new Vec2(55,50);
        PotXSpacing = scale * 105;
        PotYSpacing = scale * 95;

        Rect titleBarFrame = new Rect( (float)((int)(titleHeight * 1.75f)), 0, 0, scrWidth );
        m_titleBar = new UIImageView( titleBarFrame, "titleBar" );
        m_titleBar.image = UIImageUtils.CreateUIImageFromFile("SeedsTitleBar");
        
        // Buttons on the toolbar
        float barScale = 0.8f;
        // Toolbar icons are 80% of the title height and centered vertically in it. barGap spaces
        // four slot centers evenly between 20-point margins: for a 320-point width and 24-point
        // title, buttonSize is 19.2, barGap about 86.9, and the slot centers fall at 29.6, 116.5,
        // 203.5 and 290.4, the last icon ending at 300.
        float buttonSize = titleHeight * barScale;
        float buttonYPos = (titleHeight - buttonSize) * 0.5f;
        float barGap = (scrWidth - 40 - 4*buttonSize) / 3.0f + buttonSize;
        float barButton1View = 20 + buttonSize/2;
        // Hit targets are 2.5 icon widths by 1.25 title heights, centered on each slot, so taps
        // near a small icon still land on it.
        float hitTargetHeight = titleHeight * 1.25f;
        float hitTargetWidth = buttonSize * 2.5f;
        barGap = (scrWidth - 40 - 4*buttonSize) / 3.0f + buttonSize;
        
        // close button
        Rect clsRect = Rect.CGRectMake(20, buttonYPos, buttonSize, buttonSize);
        // Close and menu share the first slot; UpdateToolbarButtons shows one or the other, and
        // close starts hidden.
        Rect clsHitTarget = Rect.CGRectMake(20 + buttonSize/2 - hitTargetWidth/2, 0, hitTargetWidth, hitTargetHeight);
        m_closeButton = new UIButton( clsRect, "CloseButton" );
        m_closeButton.image = UIImageUtils.CreateUIImageFromFile("CloseButton");
        m_closeButton.hitTarget = clsHitTarget;
        m_closeButton.glowTexture = m_resources.m_guiElements.texture;
        m_titleBar.AddSubview( m_closeButton );
        m_closeButton.hidden = true;
        
        // menu button
        Rect menuRect = Rect.CGRectMake(20, buttonYPos, buttonSize, buttonSize);
        Rect menuHitTarget = Rect.CGRectMake(20 + buttonSize/2 - hitTargetWidth/2, 0, hitTargetWidth, hitTargetHeight);
        m_menuButton = new UIButton( menuRect, "menuButton" );
        m_menuButton.image = UIImageUtils.CreateUIImageFromFile("HomeButton");
        m_menuButton.hitTarget = menuHitTarget;
        m_menuButton.glowTexture = m_resources.m_guiElements.texture;
        m_titleBar.AddSubview( m_menuButton );
        
        // arrange button
        Rect arrangeRect = Rect.CGRectMake(barButton1View+barGap*1 - buttonSize/2, buttonYPos, buttonSize, buttonSize);
        Rect arrangeHitTarget = Rect.CGRectMake(barButton1View+barGap*1 - hitTargetWidth/2, 0, hitTargetWidth, hitTargetHeight);
        m_arrangePotsButton = new UIButton( arrangeRect, "reorgButton" );
        m_arrangePotsButton.image = UIImageUtils.CreateUIImageFromFile("PotArrangingButton");
        m_arrangePotsButton.hitTarget = arrangeHitTarget;
        m_arrangePotsButton.glowTexture = m_resources.m_guiElements.texture;
        m_titleBar.AddSubview( m_arrangePotsButton );

        float newsScale = 1.4f;

        // news button
        float newsSize = buttonSize*newsScale;
        // The news button is drawn 1.4 times the icon size in the third slot, while its hit target
        // keeps the common size.
        Rect newsRect = Rect.CGRectMake(barButton1View+barGap*2 - (buttonSize/2)*newsScale, 0, buttonSize*newsScale, buttonSize*newsScale);
        Rect newsHitTarget = Rect.CGRectMake(barButton1View+barGap*2 - hitTargetWidth/2, 0, hitTargetWidth, hitTargetHeight);
        m_newsButtonView = new UIButton( newsRect, "newsButton" );
        m_newsButtonView.image = UIImageUtils.CreateUIImageFromFile("News");
        m_newsButtonView.hitTarget = newsHitTarget;
        m_newsButtonView.glowTexture = m_resources.m_guiElements.texture;
        m_newsButtonView.downColor = Color.LightGrey;
        m_titleBar.AddSubview( m_newsButtonView );
        float imageSize = buttonSize/2;
        // The red dot sits at the top-right of the news button, in the button's own coordinates,
        // at half the icon size.
        Rect newsAlertRect = Rect.CGRectMake(buttonSize*newsScale - imageSize, buttonYPos, imageSize, imageSize);
        m_newsAlertImage = new UIImageView( newsAlertRect, "newsAlert" );
        m_newsAlertImage.image = UIImageUtils.CreateUIImageFromFile("RedDot");
        m_newsButtonView.AddSubview( m_newsAlertImage );

        // bouquet request button
        Rect bouquetRequestRect = Rect.CGRectMake(barButton1View+barGap*3 - (buttonSize/2)*newsScale, 0, newsSize, newsSize);
        Rect bouquetRequestHitTarget = Rect.CGRectMake(barButton1View+barGap*3 - hitTargetWidth/2, 0, hitTargetWidth, hitTargetHeight);
        // The request glow and button are grouped under m_displayRequestView so
        // UpdateToolbarButtons can hide both with one flag.
        m_displayRequestView = new UIView( Rect.Zero, "requestView" );
        m_titleBar.AddSubview( m_displayRequestView );
        const float requestGlowScale = 5;
        // The glow is five icon sizes across, centered on the fourth slot horizontally and on the
        // title bar vertically, and is added before the button.
        float requestHighlightSize = buttonSize*requestGlowScale;
        Rect requestHighlightRect = Rect.CGRectMake( barButton1View+barGap*3 - requestHighlightSize/2, (titleHeight - requestHighlightSize)/2, requestHighlightSize, requestHighlightSize );
        m_requestGlow = new UIImageView( requestHighlightRect, "requestGlow" );
        m_requestGlow.image = UIImageUtils.CreateUIImageFromFile("BouquetRequestGlow");
        m_displayRequestView.AddSubview( m_requestGlow );
        m_displayRequestButton = new UIButton( bouquetRequestRect, "newsButton" );
        m_displayRequestButton.image = UIImageUtils.CreateUIImageFromFile("BouquetRequestNoneButton");
        m_displayRequestButton.hitTarget = bouquetRequestHitTarget;
        m_displayRequestButton.glowTexture = m_resources.m_guiElements.texture;
        m_displayRequestView.AddSubview( m_displayRequestButton );
        Rect requestAlertRect = Rect.CGRectMake(buttonSize*newsScale - imageSize, buttonYPos, imageSize, imageSize);
        m_requestAlertImage = new UIImageView( requestAlertRect, "requestAlert" );
        m_requestAlertImage.image = UIImageUtils.CreateUIImageFromFile("RedDot");
        m_displayRequestButton.AddSubview( m_requestAlertImage );

        // scrollview containing gardens
        float sv_h = GardenHeight();
        // The scroll view fills the screen width below the title bar; its paging callbacks come
        // back to this controller.
        float sv_w = DeviceParams.ScreenWidth;
        Rect scrollFrame = Rect.CGRectMake( 0, titleHeight, sv_w, sv_h);
        m_scrollView.frame = scrollFrame;
        m_scrollView.x = (DeviceParams.ScreenWidth - sv_w) / 2;
        m_scrollView.pagingEnabled = true;
        m_scrollView.callback = this;

        // The pot grid has three columns across the scroll view and four rows down it, with the
        // first center half a cell in. For a 320 by 400 scroll view the cells are about 106.7 by
        // 100 and the top-left center is 53.3, 50.
        PotXSpacing = sv_w / 3.0f;
        PotYSpacing = sv_h / 4.0f;
        TopLeftPotCenter.x = PotXSpacing / 2;
        TopLeftPotCenter.y = PotYSpacing / 2;

        // Pots are 1.2 times the smaller cell side, so neighbours overlap a little, truncated to a
        // multiple of 4: a 100-point cell gives 120.
        PotSize = (int)(Math.Min(PotXSpacing,PotYSpacing) * 1.2f );
        PotSize = PotSize - (PotSize % 4);
        RenderTargetWidth = PotSize;
        RenderTargetHeight = PotSize;
        RenderTargetSize = RenderTargetWidth * RenderTargetHeight * 4;

        // page control
        float pageControlHeight = DeviceParams.UIPageControlHeight;
        m_pageControl.frame = Rect.CGRectMake(0, DeviceParams.ScreenHeight - DeviceParams.UITabHeight - pageControlHeight, DeviceParams.ScreenWidth, pageControlHeight);

        // Gardens
        m_pageCount = 0;
        Rect frameScrollView = Rect.CGRectMake( 0, 0, sv_w, sv_h );
        // CreateGardens makes one ground and one overlay image view per GardenId, each sized to
        // one page.
        CreateGardens( frameScrollView );

        // Pot buttons
        CreatePotButtons();
        // Buttons and badges exist for every possible plant group; pages only position and show
        // the ones they use.
        CreateWaterBadges();

        // News
        SetUnreadNews(0);

        // Requests
        UpdateRequestButton();
        // The news checker reports back through LatestNewsReceived and is not started on the very
        // first launch.
        m_newsChecker = new NewsChecker(m_appData.m_settings);
        m_newsChecker.SetDelegate(this);
        if( !StatisticsUtils.IsFirstLaunch(m_appData.m_gameState.m_stats) )
        {
            m_newsChecker.Activate();
        }

        // The render target side goes through GetNextPowerOfTwo and is forced square; the buffer
        // is created once and reused for every pot image.
        RenderTargetWidth = UIImageUtils.GetNextPowerOfTwo(RenderTargetWidth);
        RenderTargetHeight = RenderTargetWidth;
        if (m_frameBuffer==null) {
            m_frameBuffer = LanvaNor.Renderer.Instance.CreateRenderTarget(RenderTargetWidth, RenderTargetHeight);
        }
        // Scrolls to the garden saved in settings, which also builds the pages;
        // SetInitialPotButtons then renders each pot into the frame buffer, so it must follow
        // both.
        SetCurrentGarden(m_appData.m_settings.m_currentGarden);
        SetInitialPotButtons();
    }
	
	/// <summary>
	/// Releases the views, arrays and frame buffer by nulling them; Dealloc is its only caller
	/// here, and none of these fields is rebuilt afterwards.
	/// </summary>
	void ViewDidUnload()
	{
		m_newsChecker = null;
		m_groundContainer = null;
		m_overlayContainer = null;
		for (int i=0; i<(int)GardenId.NumGardens; ++i)
		{
			m_gardens[i].m_groundImage = null;
			m_gardens[i].m_overlayImage = null;
		}
		// The render target is disposed explicitly so its graphics resource is released now rather
		// than when the garbage collector gets to it.
		m_frameBuffer.Dispose();
		m_frameBuffer =  null;
		
		for (int i=0; i<PlantGroupUtils.MaxPlantGroupCount; ++i) {
			m_waterBadgeViews[i] = null;
			m_potButtons[i] = null;
		}
		m_waterBadgeViews = null;
		m_potButtons = null;
		
		m_pages = null;
		m_gardens = null;
		
		m_scrollView = null;
		m_pageControl = null;
		m_cornerPots = null;
		
		m_menuButton = null;
		m_closeButton = null;
				
		m_arrangePotsButton = null;
				
		m_newsButtonView = null;
		m_newsAlertImage = null;
				
		m_displayRequestView = null;
		m_displayRequestButton = null;
		m_requestAlertImage = null;
		m_requestGlow = null;
				
    	m_titleBar = null;
	}
	
	public override void Dealloc()
	{
		ViewDidUnload();
		base.Dealloc();
	}

    /// <summary>
    /// Syncs the request button with m_bouquetRequest: a red dot while a request is active but
    /// unseen, the active or empty icon, and the glow only while the current bouquet satisfies the
    /// request. DoFrame animates the glow's alpha but only this method hides it again.
    /// </summary>
    public void UpdateRequestButton()
    {
        bool showAlert = m_appData.m_bouquetRequest.active && !m_appData.m_bouquetRequest.seen;
        m_requestAlertImage.hidden = !showAlert;
        
        string buttonImageName = m_appData.m_bouquetRequest.active ? "BouquetRequestButton" : "BouquetRequestNoneButton";
        UIImage buttonImage = UIImageUtils.CreateUIImageFromFile( buttonImageName );
        m_displayRequestButton.SetImage( buttonImage, UIControlState.UIControlStateNormal );

        m_requestGlow.hidden = !BouquetRequestUtils.BouquetMeetsRequest(m_appData.m_bouquetRequest, m_appData.m_bouquet);
    }
	
	/// <summary>
	/// Rebuilds the pages from purchases, then applies each page's displayed flag before setting
	/// it. A garden seen for the first time therefore starts hidden and fades in once, and later
	/// appearances show it directly; the initial garden is flagged only once extra pots are owned,
	/// so its corner-pots offer keeps showing until then.
	/// </summary>
	public override void TabViewControllerWillAppear()
	{
	    EnableGardensFromPurchases();
	    UpdateToolbarButtons(true);
	    UpdateRequestButton();
	    Statistics stats = m_appData.m_gameState.m_stats;
	    for( int pageIndex = 0; pageIndex < PageCount; ++pageIndex )
	    {
	        GardenId gardenId = m_pages[pageIndex];
	        bool displayed = StatisticsUtils.GetGardenDisplayedFlag( stats, gardenId );
	        SetPotVisibilityForPage( pageIndex, gardenId, displayed );
	        if( gardenId != GardenId.Initial || PurchaseUtils.WasPurchased(ProductId.ExtraPots, m_appData.m_gameState) )
	        {
	            StatisticsUtils.SetGardenDisplayedFlag( ref m_appData.m_gameState.m_stats, gardenId, true );
	        }
	    }
	    // Zero makes DoFrame run UpdateWaterBadges on its next call.
	    m_timeUntilNextBadgeUpdate = 0;
	}
	
	/// <summary>
	/// From here on raw touches from the OpenGL view come to this controller.
	/// </summary>
	public override void TabViewControllerDidAppear()
	{
		m_openGLView.m_touchHandler = this;
		view.userInteractionEnabled = true;
		m_checkForAchievements = true; // This can't be done immediately since it causes an animation to be started
	}
	
	/// <summary>
	/// Leaving arrange mode first saves the pot order. Open overlay controllers are detached and
	/// released rather than just dismissed, so the next visit starts without them, and m_inMenu is
	/// cleared together with the menu.
	/// </summary>
	public override void TabViewControllerWillDisappear()
	{
		if( m_editModeOn )
		    ToggleEditMode();
		view.userInteractionEnabled = false;
		
		if( m_menuViewController != null )
		{
		    m_menuViewController.view.RemoveFromSuperview();
		    m_menuViewController.ViewDidDisappear( false );
		    m_menuViewController = null;
		    m_inMenu = false;
		}
		if( m_newsViewController != null )
		{
		    m_newsViewController.view.RemoveFromSuperview();
		    m_newsViewController.ViewDidDisappear( false );
		    m_newsViewController = null;
		}
        if( m_requestViewController != null )
        {
            m_requestViewController.view.RemoveFromSuperview();
            m_requestViewController.ViewDidDisappear( false );
            m_requestViewController = null;
        }	
    }
	
	/// <summary>
	/// Without extra pots the initial garden always shows its pots and the corner-pots purchase
	/// button. Otherwise a displayed garden shows its pots at once, and the initial garden also
	/// hides the corner pots; a garden not yet displayed starts transparent and runs its fade-in.
	/// </summary>
	void SetPotVisibilityForPage( int pageIndex, GardenId gardenId, bool displayed )
	{
	    if( gardenId == GardenId.Initial && !PurchaseUtils.WasPurchased(ProductId.ExtraPots,m_appData.m_gameState) )
	    {
	        SetAlphaForPotsInPage( pageIndex, 1 );
	        m_cornerPots.alpha = 1;
	    }
	    else
	    {
	        if( gardenId == GardenId.Initial && displayed )
	            m_cornerPots.alpha = 0;
	            
	        if( displayed )
	        {
	            SetAlphaForPotsInPage( pageIndex, 1 );
	        }
	        else
	        {
	            SetAlphaForPotsInPage( pageIndex, 0 );
	            PlayFadeInEffectForGarden( gardenId );
	        }
	    }
	}

    /// <summary>
    /// Animation-stop callback for the fade-in; plays the watering-success sound once per committed
    /// animation and ignores its context.
    /// </summary>
    void PlayGardenPurchasedSound (object context)
	{
		AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.WateringSuccess], SoundInfo.SoundInfos[(int)SoundId.WateringSuccess].volume, Vec2.Zero, m_appData.m_audioSystem);
	}

	/// <summary>
	/// Sets alpha and enabled state directly for the pots of one page. Button slot and plant group
	/// index differ whenever the page index differs from the GardenId: with N pots per garden,
	/// garden 2 on page 1 maps plant group 2N+k to button N+k. Disabled plant groups stay
	/// invisible, while in the initial garden the slots from InitialGardenPotId.First to Last are
	/// always fully visible.
	/// </summary>
	private void SetAlphaForPotsInPage( int pageIndex, float alpha )
	{
		GardenId pageGardenId = m_pages[pageIndex];
	    const int potsPerGarden = FlowerGardenUtils.NrPlantGroupsPerGarden;
	    for( int potIndexInPage=0; potIndexInPage<potsPerGarden; potIndexInPage++ )
	    {
	        int potIndex = potsPerGarden*(int)pageGardenId + potIndexInPage;
	        int buttonIndex = potsPerGarden*pageIndex + potIndexInPage;
	        float buttonAlpha = m_appData.m_garden.m_plantGroups[potIndex].m_enabled ? alpha : 0;
	        if( pageGardenId == GardenId.Initial && potIndexInPage >= (int)InitialGardenPotId.First && potIndexInPage <= (int)InitialGardenPotId.Last )
	        {
	            buttonAlpha = 1;
	        }
	        m_potButtons[buttonIndex].alpha = buttonAlpha;
	        m_potButtons[buttonIndex].enabled = m_appData.m_garden.m_plantGroups[potIndex].m_enabled;
	    }
	}
	
	/// <summary>
	/// Same mapping and alpha rules as the overload above, but each alpha is queued on the given
	/// animation and the enabled state is left alone.
	/// </summary>
	private void SetAlphaForPotsInPage( UIAnimation animation, int pageIndex, float alpha )
	{
		GardenId pageGardenId = m_pages[pageIndex];
	    const int potsPerGarden = FlowerGardenUtils.NrPlantGroupsPerGarden;
	    for( int potIndexInPage = 0; potIndexInPage < potsPerGarden; potIndexInPage++ )
	    {
	        int potIndex = potsPerGarden*(int)pageGardenId + potIndexInPage;
	        int buttonIndex = potsPerGarden*pageIndex + potIndexInPage;
	        float buttonAlpha = m_appData.m_garden.m_plantGroups[potIndex].m_enabled ? alpha : 0;
	        if( pageGardenId == GardenId.Initial && potIndexInPage >= (int)InitialGardenPotId.First  && potIndexInPage <= (int)InitialGardenPotId.Last )
	        {
	            buttonAlpha = 1;
	        }
	        animation.AddParameter( m_potButtons[buttonIndex], AnimatedParam.Alpha, buttonAlpha );
	    }
	}
	
	/// <summary>
	/// For the initial garden the corner-pots image fades out over 1 second after 0.3 seconds, and
	/// the pots fade in through a second animation starting at 1.6 seconds, 0.3 after the first
	/// ends. Other gardens only fade their pots in after 0.3 seconds. The page index is looked up
	/// because buttons are addressed by page, not by garden.
	/// </summary>
	void PlayFadeInEffectForGarden( GardenId gardenId )
	{
	    int pageIndex = GetPageIndexFromGardenId( gardenId );
	    switch( gardenId )
	    {
	    case GardenId.Initial:
	    {
	        UIAnimation animation = new UIAnimation();
	        animation.SetAnimationDuration(1.0f);
	        animation.SetAnimationDelay(0.3f);
	        animation.AddParameter( m_cornerPots, AnimatedParam.Alpha, 0 );
	        animation.CommitAnimations();
	        
	        animation = new UIAnimation();	// Separate new UIAnimation needed to avoid one sound per pot
	        animation.SetAnimationDuration(1.0f);
	        animation.SetAnimationDelay(0.3f+1.3f);
	        animation.SetAnimationDidStopSelector(new UIAnimation.AnimationDidStopSelector(PlayGardenPurchasedSound));
	        SetAlphaForPotsInPage( animation, pageIndex, 1 );
	        animation.CommitAnimations();
	        break;
	    }
	    case GardenId.Outdoor:
	    case GardenId.Greenhouse:
	    case GardenId.Secret:
	    {
	        UIAnimation animation = new UIAnimation();
	        animation.SetAnimationDuration(1.0f);
	        animation.SetAnimationDelay(0.3f);
	        animation.SetAnimationDidStopSelector(new UIAnimation.AnimationDidStopSelector(PlayGardenPurchasedSound));
	        SetAlphaForPotsInPage( animation, pageIndex, 1 );
	        animation.CommitAnimations();
	        break;
	    }
	    default: break;
	    }
	}
	        
	/// <summary>
	/// Creates a PotButton for every possible plant group, all sharing the empty-pot background;
	/// the rendered plant later goes into each button's image on top of it. The touch handlers cast
	/// every element of m_potButtons to PotButton, which holds because only PotButtons are stored
	/// here.
	/// </summary>
	void CreatePotButtons()
	{
	    UIImage emptyPotImage = UIImageUtils.CreateUIImageFromFile("PotEmpty");
		for( int buttonIndex=0; buttonIndex<PlantGroupUtils.MaxPlantGroupCount; ++buttonIndex ) 
		{
			UIButton button = new PotButton( Rect.CGRectMake(0,0,PotSize,PotSize), "potButton" );
			button.SetBackgroundImage( emptyPotImage, UIControlState.UIControlStateNormal );
			button.AddTarget( this, PotClicked, UIControlEvents.UIControlEventTouchUpInside );
			button.multipleTouchEnabled = false;
			// Buttons start hidden; SetAlphaForPotsInPage shows those of the pages placed in the view.
			button.alpha = 0;
			m_potButtons[buttonIndex] = button;
		}
	}

	/// <summary>
	/// Walks pages from last to first and, for each page showing a garden with a higher id than
	/// gardenId, swaps its block of 4*PotsPerRow buttons with the block one page further on.
	/// Walking backwards pushes a run of such pages one page toward the end: with pages holding
	/// gardens 0, 2 and 3 and gardenId 1, the blocks of pages 1 and 2 end up on pages 2 and 3.
	/// </summary>
	public void InsertGarden( GardenId gardenId )
	{
	    int id = (int)gardenId;
	    for( int pageIndex=m_pageCount-1; pageIndex>=0; pageIndex-- )
	    {
	        int pageId = (int)m_pages[pageIndex];
	        if( pageId > id )
	        {
	            int buttonIndex = 4*PotsPerRow*pageIndex;
	            int nextButtonIndex = 4*PotsPerRow*(pageIndex+1);
	            for( int i=0; i<4*PotsPerRow; i++ )
	            {
	                UIButton tmpButton = m_potButtons[nextButtonIndex+i];
	                m_potButtons[nextButtonIndex+i] = m_potButtons[buttonIndex+i];
	                m_potButtons[buttonIndex+i] = tmpButton;
	            }
	        }
	    }
	}

    /// <summary>
    /// The sender's tag is the plant group index, kept in step with its slot by AddPotsForPage and
    /// UpdatePotTags. An active group opens its care view; an inactive one opens seed selection for
    /// planting.
    /// </summary>
    void PotClicked( UIControl sender )
    {
        int index = sender.tag;
        if( m_appData.m_garden.m_plantGroups[index].m_active )
        {
            DisplayPlantCareForPot(index);
        }
        else
        {
            PlantSeedInPot(index);
        }
    }
	
	/// <summary>
	/// The image views are sized to one page and moved horizontally later by AddGarden.
	/// EnableGardensFromPurchases makes new containers on every rebuild, replacing the ones made
	/// here.
	/// </summary>
	void CreateGardens( Rect frame )
	{
		for( int gardenId = 0; gardenId<(int)GardenId.NumGardens; ++gardenId )
		{
			GardenInfo gardenInfo = new GardenInfo(0);
			gardenInfo.m_gardenId = (GardenId)gardenId;
			gardenInfo.m_groundImage = new UIImageView( frame, "m_groundImage" );
			gardenInfo.m_groundImage.contentMode = ContentMode.UIViewContentModeScaleAspectFit;
			gardenInfo.m_overlayImage = new UIImageView( frame, "m_overlayImage" );
			gardenInfo.m_overlayImage.contentMode = ContentMode.UIViewContentModeScaleAspectFit;
			m_gardens[gardenId] = gardenInfo;
		}

	    float height = GardenHeight();
		Rect containerRect = Rect.CGRectMake(0, 0, DeviceParams.ScreenWidth, height );
		m_groundContainer = new UIImageView( containerRect, "m_groundContainer" );
	    m_groundContainer.userInteractionEnabled = false;
		m_overlayContainer = new UIImageView( containerRect, "m_overlayContainer" );
	    m_overlayContainer.userInteractionEnabled = false;
	}
	
	/// <summary>
	/// Rebuilds the pages first, since which page a garden sits on depends on which gardens are
	/// owned. Then loads images for that page and its neighbours and jumps there without animation
	/// by scrolling a page-sized rect at pageIndex times the page width into view.
	/// </summary>
	public void SetCurrentGarden( GardenId gardenId )
	{
	    EnableGardensFromPurchases();
	    int pageIndex = GetPageIndexFromGardenId(gardenId);
	    UpdateResourcesForPage(pageIndex);
	    
	    Rect scrollFrame = m_scrollView.frame;
        scrollFrame.origin = new Vec2( scrollFrame.size.width * pageIndex, 0 );
        m_scrollView.ScrollRectToVisible( scrollFrame, false);
        
        m_pageControl.currentPage = pageIndex;
	}

	/// <summary>
	/// Renders an image for every plant group; UpdatePotButton skips groups whose garden has no
	/// page.
	/// </summary>
	void SetInitialPotButtons()
	{
	    for( int potIndex=0; potIndex<PlantGroupUtils.MaxPlantGroupCount; potIndex++ )
	    {
	        UpdatePotButton(potIndex);
	    }
	}
	
    /// <summary>
    /// Active pots are simulated and rendered into the button image; inactive ones lose their
    /// image, leaving the empty-pot background. UpdatePot must run right before CreateImageForPot
    /// because it fills the shared group instance that RenderPot draws from.
    /// </summary>
    void UpdatePotButton(int index)
    {
        int buttonIndex = GetButtonIndexFromPotIndex(index);
        if( buttonIndex == -1 )
            return;
            
        UIButton button = m_potButtons[buttonIndex];
        PlantGroup plantGroup = m_appData.m_garden.m_plantGroups[index];
        if( plantGroup.m_active )
        {
            UpdatePot(plantGroup);
            CreateImageForPot( plantGroup, button );
        }
        else
        {
            button.SetImage( null, UIControlState.UIControlStateNormal );
        }
    }

    /// <summary>
    /// Draws the pot's plants and the pot itself into the currently bound render target with a
    /// fixed perspective camera. Models and simulation states come from
    /// m_appData.m_garden.m_groupInstance, one set of per-plant slots shared by all pots, so they
    /// show this pot only if UpdatePot has just filled them. Each plant's own transform is combined
    /// with the pot's y rotation.
    /// </summary>
    void RenderPot(PlantGroup pot)
    {
        // Set up lighting
        LightingInfo lightingInfo = new LightingInfo(0);
        PlantRenderer.SetUpLighting(lightingInfo);

        // Black is the background that CreateImageForPot turns transparent afterwards.
        m_graphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);
        m_graphicsDevice.SetDepthMask(true);
        LanvaNor.Renderer.Instance.Wireframe = false;

        Mat4 projectionMatrix;
        ProjectionUtils.CreatePerspectiveMatrix( out projectionMatrix, s_cameraFOV, 1, 0.01f, 50.0f );
        Mat4 worldToCamera;
        CameraUtils.CreateWorldToCameraTransform( out worldToCamera, Vec4.Zero, s_cameraDist, 0.0f, Mathf.PI*0.5f );

        // rotate and render the plant
        Mat4 rotation = new Mat4( Mat4.Axis.YAxis, pot.m_yRotation );

        PlantRenderer.Options options = new PlantRenderer.Options(0);

        PlantGroupInstance groupInstance = m_appData.m_garden.m_groupInstance;
        for( int plantIndex=0; plantIndex<pot.m_count; plantIndex++ )
        {
            Mat4 plantToPot;
            PlantUtils.GetPlantToWorldTransform( out plantToPot, pot.m_plantInfos[plantIndex] );
	    Mat4 modelMatrix;
            Mat4.Mat4Mul( out modelMatrix, plantToPot, rotation );
            PlantRenderer.Render( m_graphicsDevice, modelMatrix, worldToCamera, projectionMatrix, 
                groupInstance.m_models[plantIndex], groupInstance.m_states[plantIndex], 
                pot.m_plantInfos[plantIndex], m_resources.m_sphericalMap, lightingInfo, options );
        }

        // render the pot
        Mat4 potModel = new Mat4(new Vec4(0, -0.25f, 0, 1.0f));
        // The pot model sits 0.25 below the origin and is drawn with the pot's ground water level.
        PlantRenderer.RenderPot( m_graphicsDevice, potModel, worldToCamera, projectionMatrix, PlantGroupUtils.GetGroundWater(pot), m_resources, true );
    }
	
	/// <summary>
	/// Renders into m_frameBuffer, unbinds it, then copies its pixels into a texture. A button that
	/// already has a texture gets it overwritten in place, so repeated redraws do not allocate;
	/// otherwise a new texture of the frame buffer's size becomes the button image.
	/// </summary>
	void CreateImageForPot( PlantGroup pot, UIButton button )
	{
	    // render the pot
	    LanvaNor.Renderer.Instance.SetRenderTexture(m_frameBuffer);
	    LanvaNor.Renderer.Instance.Wireframe = false;
	    
	    RenderPot(pot);
	    
	    // get buffer and create image
	    LanvaNor.Renderer.Instance.SetRenderTexture(null);
	    bool reuse = button.image != null && button.image.texture != null && button.image.texture.XnaTexture != null;
	    Microsoft.Xna.Framework.Graphics.Texture2D texture = null;
	    if( reuse )
	        texture = button.image.texture.XnaTexture;
	    else
        	texture = LanvaNor.Renderer.Instance.CreateTexture( m_frameBuffer.Width, m_frameBuffer.Height, false, SurfaceFormat.Color );
	        
        // Colour keying: every pure black pixel, the cleared background but also any pure black
        // pixel of the plant, gets alpha 0 so the empty-pot background shows through.
        UnityEngine.Color32[] pixels = m_frameBuffer.GetData();
        for( int i=0; i<pixels.Length; i++ )
        {
            if (pixels[i].r == 0 && pixels[i].g == 0 && pixels[i].b == 0)
                pixels[i].a = 0;
        }
        texture.SetData( pixels );
        if( !reuse )
            button.SetImage( new UIImage( new Texture(texture) ), UIControlState.UIControlStateNormal );
	}
	
	/// <summary>
	/// Brings the pot's plants to their current age and water state and fills shared group instance
	/// slots 0 to m_count-1 with descriptions, simulation states and geometry. Each stage runs for
	/// all plants before the next begins, since each stage reads what the one before it wrote.
	/// </summary>
	void UpdatePot(PlantGroup pot)
	{
		var groupInstance = m_appData.m_garden.m_groupInstance;
        for ( int i=0; i<pot.m_count; ++i ) {
            PlantGrower.Grow( pot.m_age,  ref pot.m_plantInfos[i], pot.m_growthInfos[i] );
        }
        
        for ( int i=0; i<pot.m_count; ++i )
            PlantWaterStateUtils.Update( ref pot.m_plantInfos[i], pot.m_water );
        
        // generate descriptions
        for ( int i=0; i<pot.m_count; ++i )
            PlantDescriptionGenerator.GeneratePlant( ref groupInstance.m_descriptions[i], pot.m_plantInfos[i], groupInstance.m_states[i] );

        // update state sizes
        for ( int i=0; i<pot.m_count; ++i ) // must be set before simulation or transforms won't be updated.
            PlantSimulationStateUtils.UpdateStateSizes( ref groupInstance.m_states[i], pot.m_plantInfos[i] );

        // run physics simulations
        for ( int i=0; i<pot.m_count; ++i )
            PlantSimulation.SimulatePlant( 0.01f, ref groupInstance.m_states[i], groupInstance.m_descriptions[i], pot.m_plantInfos[i], 0.0f, 0.0f, new Vec2(1000.0f,0), 0 );

        // update transforms
        for ( int i=0; i<pot.m_count; ++i )
            PlantSimulationStateUtils.UpdateTransforms( ref groupInstance.m_states[i], groupInstance.m_descriptions[i] );
            
        // Update geometry
        Vec4 potPositionInPotSpace = new Vec4( 0, 1, 0 );
        
        {	// unnamed scope due to c# compiler limitations
		    // The top of the pot, at (0,1,0) in pot space, is moved into each plant's space so its
		    // geometry can be fixed up against that point.
		    Vec4 potPosInPlantSpace; 
		    for ( int i=0; i<pot.m_count; ++i )
			{
			    PlantInfo plant = pot.m_plantInfos[i];
			    PlantUtils.TransformPotToPlantSpace( out potPosInPlantSpace, potPositionInPotSpace, plant );
			    PlantGeometryCreator.CreateAndFixup( ref groupInstance.m_models[i], groupInstance.m_states[i], groupInstance.m_descriptions[i], pot.m_plantInfos[i], m_resources, potPosInPlantSpace );
			}
        }
	}
	
	/// <summary>
	/// Maps a plant group index to its button slot: garden = index / N and slot = index % N, then
	/// the garden's page times N plus the slot. Returns -1 when the garden has no page, which
	/// callers use to skip the pot.
	/// </summary>
	int GetButtonIndexFromPotIndex( int potIndex )
	{
	    const int potsPerGarden = FlowerGardenUtils.NrPlantGroupsPerGarden;
	    GardenId gardenId = (GardenId)(potIndex / potsPerGarden);
	    int indexInGarden = potIndex % potsPerGarden;
	    int pageIndex = GetPageIndexFromGardenId( gardenId );
	    if( pageIndex == -1 )
	        return -1;
	    return pageIndex * potsPerGarden + indexInGarden;
	}
	
	/// <summary>
	/// Appends gardenId as the next page: images move to the page's x offset, the ground goes into
	/// the ground container, buttons into the scroll view and the overlay into the overlay
	/// container. With allPots every plant group of the garden is enabled first so
	/// SetAlphaForPotsInPage shows them. m_pageCount is incremented last because AddPotsForPage
	/// uses the current value as this page's index.
	/// </summary>
	void AddGarden( GardenId gardenId, bool allPots )
	{
	    GardenInfo gardenInfo = m_gardens[ (int)gardenId ];
	    float offset = PageWidth * m_pageCount;
	    gardenInfo.m_groundImage.x = offset;
	    gardenInfo.m_overlayImage.x = offset;
	    if( m_groundContainer != null )
	    	m_groundContainer.AddSubview( gardenInfo.m_groundImage );

	    if( allPots )
		    EnablePotsForGarden(gardenId);
	    AddPotsForPage( m_pageCount, gardenId );

	    if( m_overlayContainer != null )
	    	m_overlayContainer.AddSubview( gardenInfo.m_overlayImage );
	    m_pages[m_pageCount++] = gardenId;
	    m_gardens[(int)gardenId] = gardenInfo;
	}
	
	/// <summary>
	/// Marks enabled the plant groups gardenId*N to gardenId*N+N-1.
	/// </summary>
	void EnablePotsForGarden( GardenId gardenId )
	{
	    const int potsPerGarden = FlowerGardenUtils.NrPlantGroupsPerGarden;
	    for( int potIndexInGarden=0; potIndexInGarden<potsPerGarden; ++potIndexInGarden )
	    {
	        int potIndex = potsPerGarden*(int)gardenId + potIndexInGarden;
	        m_appData.m_garden.m_plantGroups[potIndex].m_enabled = true;
	    }
	}
	
	/// <summary>
	/// Positions the page's buttons in grid order and tags each with its plant group index, so
	/// button k of page p shows group gardenId*N+k.
	/// </summary>
	void AddPotsForPage( int pageIndex, GardenId gardenId )
	{
	    int startPotIndex = (int)gardenId*FlowerGardenUtils.NrPlantGroupsPerGarden;
	    const int potsPerGarden = FlowerGardenUtils.NrPlantGroupsPerGarden;
	    for( int i=0; i<potsPerGarden; ++i )
	    {
	        int index = pageIndex*potsPerGarden + i;
	        UIView button = m_potButtons[index];
	        Vec2 center = GetCenterForButton(index);
	        button.center = center;
	        button.tag = startPotIndex + i;
	        // Buttons are inserted relative to m_overlayContainer, which
	        // EnableGardensFromPurchases adds to the scroll view before any garden.
	        if( m_scrollView != null )
        	    m_scrollView.InsertSubview( button, m_overlayContainer );
	    }
	}
	
	/// <summary>
	/// Center of a button slot in scroll-content coordinates, splitting the slot into page, row and
	/// column of a 4-row grid. With 320-point pages and 106.7 by 100 cells, slot 17 is page 1,
	/// index 5, row 1, column 2, giving x = 320 + 53.3 + 213.3 = 586.7 and y = 50 + 100 = 150.
	/// </summary>
	Vec2 GetCenterForButton( int index )
	{
	    int pageIndex = index / (4*PotsPerRow);
	    int indexInPage = index - pageIndex*(4*PotsPerRow);
	    float startX = PageWidth * pageIndex;
	    int colIndex = (indexInPage % PotsPerRow);
	    int rowIndex = indexInPage / PotsPerRow;
	    return new Vec2(startX + TopLeftPotCenter.x + colIndex*PotXSpacing, TopLeftPotCenter.y + rowIndex*PotYSpacing);
	}
	
	/// <summary>
	/// Rebuilds all pages from scratch: clears the scroll view, makes fresh containers and re-adds
	/// gardens in the fixed order Initial, Outdoor, Greenhouse, Secret, so page 0 is always the
	/// initial garden. The initial garden's pots are all enabled only when extra pots are owned.
	/// </summary>
	private void EnableGardensFromPurchases()
	{
	    m_scrollView.RemoveAllSubviews();
	    m_pageCount = 0;

	    float gardenHeight = GardenHeight();
	    Rect containerRect = Rect.CGRectMake(0, 0, DeviceParams.ScreenWidth, gardenHeight );
		m_groundContainer = new UIImageView( containerRect, "m_groundContainer" );
		m_groundContainer.userInteractionEnabled = false;
		m_overlayContainer = new UIImageView( containerRect, "m_overlayContainer" );   
		m_overlayContainer.userInteractionEnabled = false;
	    m_scrollView.AddSubview(m_groundContainer);
	    m_scrollView.AddSubview(m_overlayContainer);
	    
	    bool extraPots = PurchaseUtils.WasPurchased(ProductId.ExtraPots, m_appData.m_gameState);
	    AddGarden( GardenId.Initial, extraPots );
	    // The corner-pots image offering extra pots sits at the bottom-right of the first page,
	    // 152 by 133 at a 320-point width and scaled with the screen. It is also added when extra
	    // pots are owned but the initial garden has not been displayed yet, which lets
	    // PlayFadeInEffectForGarden fade it out on that first display.
	    if( !extraPots || !m_appData.m_gameState.m_stats.m_garden0Displayed )
	    {
	        // Add corner pots
		    float scale = DeviceParams.ScreenWidth / 320.0f;
			m_cornerPots.width = 152 * scale;
			m_cornerPots.height = 133 * scale;
	        UIImage image = UIImageUtils.CreateUIImageFromFile("PotsCorner");
	        m_cornerPots.SetImage( image, UIControlState.UIControlStateNormal );
	        m_cornerPots.downColor = Color.LightGrey;
	        m_scrollView.AddSubview( m_cornerPots );
	        m_cornerPots.x = m_scrollView.width - m_cornerPots.width;
	        m_cornerPots.y = m_scrollView.height - m_cornerPots.height;
	    }
	    if( PurchaseUtils.WasPurchased(ProductId.GardenOutdoor, m_appData.m_gameState) )
	    {
	        AddGarden( GardenId.Outdoor, true );
	    }
	    if( PurchaseUtils.WasPurchased(ProductId.Greenhouse, m_appData.m_gameState) )
	    {
	        AddGarden( GardenId.Greenhouse, true );
	    }
	    if( PurchaseUtils.WasPurchased(ProductId.GardenSecret, m_appData.m_gameState) )
	    {
	        AddGarden( GardenId.Secret, true );
	    }

        // The page control is hidden with a single page; the content is one page width per garden,
        // and both containers are stretched to the full content.
        m_pageControl.numberOfPages = m_pageCount;
        m_pageControl.hidden = m_pageCount == 1;
        Rect contentRect = Rect.CGRectMake(0, 0, PageWidth * m_pageCount, m_scrollView.frame.size.height);
        m_scrollView.contentSize = contentRect.size;
        m_scrollView.virtualSize = m_scrollView.contentSize.ToVec2();
        m_groundContainer.frame = contentRect;
        m_overlayContainer.frame = contentRect;
	}
	
	/// <summary>
	/// Linear search of the laid-out pages; -1 when the garden is not owned.
	/// </summary>
	int GetPageIndexFromGardenId( GardenId gardenId )
	{
	    for( int pageIndex=0; pageIndex<PageCount; pageIndex++ )
	    {
	        if( gardenId == m_pages[pageIndex] )
	            return pageIndex;
	    }
	    return -1;
	}
	
	/// <summary>
	/// Keeps images only for pageIndex and its immediate neighbours. The first pass unloads
	/// everything outside that window and the second loads what is missing inside it, so afterwards
	/// at most three gardens' images are held. For page 2 of 4, page 0 is unloaded and pages 1 to 3
	/// stay or get loaded. Each GardenInfo is read into a local and stored back so the m_loaded
	/// change is kept.
	/// </summary>
	void UpdateResourcesForPage( int pageIndex )
	{
	    for( int pageIndex2=0; pageIndex2<PageCount; pageIndex2++ )
	    {
	        if( pageIndex2 < pageIndex-1 || pageIndex2 > pageIndex+1 )
	        {
	            GardenId gardenId = m_pages[pageIndex2];
	            GardenInfo gardenInfo = m_gardens[(int)gardenId];
	            if( gardenInfo.m_loaded )
	            {
	                gardenInfo.m_groundImage.image = null;
	                gardenInfo.m_overlayImage.image = null;
	                gardenInfo.m_loaded = false;
	                m_gardens[(int)gardenId] = gardenInfo;
	            }
	        }
	    }
	    for( int pageIndex2=0; pageIndex2<PageCount; pageIndex2++ )
	    {
	        if( pageIndex2 >= pageIndex-1 && pageIndex2 <= pageIndex+1 )
	        {
	            GardenId gardenId = m_pages[pageIndex2];
	            GardenInfo gardenInfo = m_gardens[(int)gardenId];
	            if( !gardenInfo.m_loaded )
	            {
	                UIImage groundImage = UIImageUtils.CreateUIImageFromFile( GardenGroundNames[(int)gardenId] );
	                gardenInfo.m_groundImage.image = groundImage;
	                if( GardenOverlayNames[(int)gardenId] != null )
	                {
	                    UIImage overlayImage = UIImageUtils.CreateUIImageFromFile( GardenOverlayNames[(int)gardenId] );
	                    gardenInfo.m_overlayImage.image = overlayImage;
	                }
	                gardenInfo.m_loaded = true;
	                m_gardens[(int)gardenId] = gardenInfo;
	            }
	        }
	    }
	}
	
	/// <summary>
	/// Called once per frame with elapsed seconds. Order: deferred achievement check, bouquet
	/// request timing, water badge timer, drag timers, drawing, then the delayed pot selection.
	/// </summary>
	public void DoFrame( float dt )
	{
	    if( m_checkForAchievements )
	    {
	        CheckForAchievements();
	        m_checkForAchievements = false;
	    }
	
	    // Update requests
	    m_localTime += dt;
	    // The game state is read into a local and assigned back at the end, so the request timer
	    // changes reach m_appData through that final assignment.
	    GameState gameState = m_appData.m_gameState;
	    if( !m_appData.m_bouquetRequest.active )
	    {
	        double delayUntilNextRequest = gameState.m_timeOfNextRequest - m_appData.m_gameTime;
	        // With no active request, an m_timeOfNextRequest of 0 means unscheduled, and a time
	        // more than 600 seconds away is also rescheduled, to a random 180 to 360 seconds after
	        // the current game time. Once the scheduled time has passed, a request is generated
	        // and saved, the timer goes back to 0 and the game state is saved.
	        if( gameState.m_timeOfNextRequest == 0 || delayUntilNextRequest > 600 )
	        {
	            gameState.m_timeOfNextRequest = m_appData.m_gameTime + m_appData.m_random.GetInt(3*60,6*60);
	        }
	        else if( delayUntilNextRequest <= 0 )
	        {
	            // Generate a new request
	            BouquetRequestUtils.Generate(ref m_appData.m_bouquetRequest, m_appData.m_seeds, gameState.m_packets, m_appData.m_random);
	            BouquetRequestUtils.Save( m_appData.m_bouquetRequest );
	            gameState.m_timeOfNextRequest = 0;
	            UpdateRequestButton();
	            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.NewRequest], SoundInfo.SoundInfos[(int)SoundId.NewRequest].volume, Vec2.Zero, m_appData.m_audioSystem);
                SerializationUtils.SaveGameState(gameState);
	        }
	    }
	    else
	    {
	        // While a request is active the timer stays cleared, so the next one is scheduled
	        // afresh once this one ends.
	        gameState.m_timeOfNextRequest = 0;
	        bool goodRequest = BouquetRequestUtils.BouquetMeetsRequest(m_appData.m_bouquetRequest, m_appData.m_bouquet);
	        if( goodRequest )
	        {
	            m_requestGlow.hidden = false;
	            // The glow pulses between 0.2 and 1 with |cos(2t)|, a period of about 1.57
	            // seconds: t = 0 gives 1 and t = 0.785 gives 0.2.
	            m_requestGlow.alpha = 0.2f + 0.8f * Mathf.Abs(Mathf.Cos(2*m_localTime));
	        }
	    }
	    m_appData.m_gameState = gameState;

	    // Update water badges
	    m_timeUntilNextBadgeUpdate -= dt;
	    // UpdateWaterBadges resets the countdown itself.
	    if( m_timeUntilNextBadgeUpdate <= 0 )
	        UpdateWaterBadges();
	    
	    // Handle pot selection
	    if( m_editModeOn && m_selectedPot!=null )
	    {
	        // Pots make room once the hover countdown runs out; the countdown stays at or below
	        // zero until PotDragged or MoveToNextPage restarts it.
	        if( m_timeBeforeAdjustingPots > 0 )
	        {
	            m_timeBeforeAdjustingPots -= dt;
	            if( m_timeBeforeAdjustingPots <= 0 )
	            {
	                MakeRoomForSelectedPot();
	            }
	        }
	        // MoveToNextPage restarts this countdown, so a pot held at an edge keeps paging until
	        // it leaves the edge or the last page is reached.
	        if( m_timeBeforeChangingPages > 0 )
	        {
	            m_timeBeforeChangingPages -= dt;
	            if( m_timeBeforeChangingPages <= 0 )
	            {
	                MoveToNextPage();
	            }
	        }
	    }
	    
	    // Draw the view
	    m_graphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);
	    LanvaNor.Renderer.Instance.Wrap(false);
	    // The title bar is not a subview of view, so it is drawn separately on top.
	    view.Draw( m_graphicsDevice, Vec2.Zero );
	    m_titleBar.Draw( m_graphicsDevice, Vec2.Zero );

	    // The pending pot acts only after selectionDelay of wall-clock time: in arrange mode it is
	    // picked up, with the scroll view no longer the touch target so the drag does not scroll;
	    // otherwise it is only highlighted, and the tap itself is handled in TouchEnded.
	    if( m_toBeSelectedPot != null )
	    {
	        var duration = DateTime.Now - m_selectionTime;
	        if( duration.TotalSeconds >= selectionDelay )
	        {
	        
	        	if( m_editModeOn )
	        	{
	        		UIView.touchTarget = null;
	        		PotSelected(m_toBeSelectedPot);
	        	}
	        	else 
	        	{
	        		m_toBeSelectedPot.TouchSelect();
	        	}
	            m_toBeSelectedPot = null;
	        }
	    }
	}
	
	/// <summary>
	/// Pages once toward the edge the held pot is at, if any. It scrolls with animation, preloads
	/// images around the new page and restarts both timers: 0.8 seconds until the next page change
	/// and 0.6 until pots make room.
	/// </summary>
	void MoveToNextPage()
	{
	    if( m_selectedPot == null )
	        return;
	    int direction = GetDesiredPageDirFromPot( m_selectedPot.center.x, m_pageControl.currentPage, PageCount, m_appData.m_gameState );
	    if( direction == 0 )
	        return;
	    int newPageIndex = m_pageControl.currentPage + direction;
	    UpdateResourcesForPage( newPageIndex );
        Rect scrollFrame = m_scrollView.frame;
        scrollFrame.origin = new Vec2( scrollFrame.size.width * newPageIndex, 0 );
        m_scrollView.ScrollRectToVisible( scrollFrame, true );
        
        m_timeBeforeChangingPages = DelayChangingPages + 0.3f;
        m_timeBeforeAdjustingPots = 2 * DelayAdjustingPots;
	}
	
    /// <summary>
    /// Both this and PlantSeedInPot play the click sound and hand the plant group index to the root
    /// controller.
    /// </summary>
    void DisplayPlantCareForPot( int index )
    {
    	AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.Click], SoundInfo.SoundInfos[(int)SoundId.Click].volume, Vec2.Zero, m_appData.m_audioSystem);
        m_parentViewController.DisplayPlantCareViewAnimated( true, index );
    }
    
    void PlantSeedInPot( int index )
    {
    	AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.Click], SoundInfo.SoundInfos[(int)SoundId.Click].volume, Vec2.Zero, m_appData.m_audioSystem);
        m_parentViewController.DisplaySeedsToPlantInPot( index );
    }
    
    /// <summary>
    /// Falls back to page 0 when the page control's index lies outside the laid-out pages.
    /// </summary>
    public GardenId GetCurrentGardenId()
    {
        int pageIndex = m_pageControl.currentPage;
        if( pageIndex < 0 || pageIndex >= PageCount )
            pageIndex = 0;
        return m_pages[pageIndex];
    }
    
    /// <summary>
    /// Re-renders one pot by plant group index, for callers outside this controller.
    /// </summary>
    public void RedrawPotButton( int index )
    {
        UpdatePotButton( index );
    }
	
	/// <summary>
	/// Toolbar buttons get first claim and end handling when hit; then an open menu, news or
	/// request overlay takes the touch. Otherwise the pot under the finger, among those more than
	/// half opaque, becomes the pending selection, and the touch also goes to the scroll view when
	/// inside it, so the same touch can still turn into a scroll.
	/// </summary>
	public void TouchBegan(SingleTouchEvent touchEvent)
	{
	    m_toBeSelectedPot = null;
	    
	    if( m_menuButton.TouchTargetBegan(touchEvent.m_pos) )
	        return;
	    if( m_arrangePotsButton.TouchTargetBegan(touchEvent.m_pos) )
	        return;
	    if( m_newsButtonView.TouchTargetBegan(touchEvent.m_pos) )
	        return;
	    if( m_closeButton.TouchTargetBegan(touchEvent.m_pos) )
	        return;
	    if( m_displayRequestButton.TouchTargetBegan(touchEvent.m_pos) )
	        return;
	
	    if( m_inMenu )
	    {
	        if (m_menuViewController != null)
		        m_menuViewController.TouchBegan(touchEvent);
	    }
	    else if( AreNewsDisplayed() )
	    {
		    m_newsViewController.TouchBegan(touchEvent);
	    }
	    else if( AreRequestsDisplayed() )
	    {
		    m_requestViewController.TouchBegan(touchEvent);
	    }
	    else
	    {
	        // pots
	        m_touchStartPos = touchEvent.m_pos;
	        m_touchMoved = false;
	        
	        if( m_editModeOn )
	        {
	            foreach (PotButton button in m_potButtons)
	            {
                    if( button.alpha > 0.5f && button.HitTest(touchEvent.m_pos) != null )
	                {
	                    // The touch is stored because PotSelected, run later from DoFrame, reads
	                    // its position to compute the grab offset.
	                    m_selectedPotTouch = touchEvent;
	                    m_toBeSelectedPot = button;	// Don't do anything until the touch is released or the cursor starts dragging
	                    m_selectionTime = System.DateTime.Now;
	                    break;
	                }
	            }
	        }
	        else
	        {
	            // Outside arrange mode a visible corner-pots button takes the touch first and
	            // keeps it from the pots and the scroll view.
	            if( m_cornerPots.alpha > 0.5f && m_cornerPots.TouchTargetBegan(touchEvent.m_pos) )
	            {
	                return;
	            }
	            foreach (PotButton button in m_potButtons)
	            {
                    if( button.alpha > 0.5f && button.HitTest(touchEvent.m_pos) != null )
	                {
	                    m_toBeSelectedPot = button;	// Don't do anything until the touch is released or the cursor starts dragging
	                    m_selectionTime = System.DateTime.Now;
	                    break;
	                }
	            }
	        }
	        
	        if( m_scrollView.HitTest(touchEvent.m_pos) != null )
	        {
	            UIView.touchTarget = m_scrollView;
	            m_scrollView.TouchBegan( touchEvent );
	        }
	    }
	}
	
	/// <summary>
	/// A held pot in arrange mode takes priority over overlays. Otherwise a horizontal move of more
	/// than 5 points times ScreenScaleX cancels the pending pot selection, and the scroll view
	/// receives moves only while no selection is pending.
	/// </summary>
	public void TouchMoved(SingleTouchEvent touchEvent)
	{
	    m_menuButton.TouchTargetMoved(touchEvent.m_pos);
	    m_arrangePotsButton.TouchTargetMoved(touchEvent.m_pos);
	    m_newsButtonView.TouchTargetMoved(touchEvent.m_pos);
	    m_closeButton.TouchTargetMoved(touchEvent.m_pos);
	    m_displayRequestButton.TouchTargetMoved(touchEvent.m_pos);
	
	    if( m_editModeOn && m_selectedPot!=null )
	    {
	        m_selectedPotTouch = touchEvent;
	        PotDragged(m_selectedPot);
	    }
	    else if( m_inMenu )
	    {
	        if (m_menuViewController != null)
		        m_menuViewController.TouchMoved(touchEvent);
	    }
	    else if( AreNewsDisplayed() )
	    {
    	    m_newsViewController.TouchMoved(touchEvent);
	    }
	    else if( AreRequestsDisplayed() )
	    {
	        m_requestViewController.TouchMoved(touchEvent);
	    }
	    else
	    {
	        if( !m_editModeOn )
	        {
	            foreach (PotButton button in m_potButtons)
	            {
	                if( button.alpha > 0.5f )
		                button.TouchTargetMoved(touchEvent.m_pos);
	            }
	            if( m_cornerPots.alpha > 0.5f )
	                m_cornerPots.TouchTargetMoved(touchEvent.m_pos);
	        }
	        
	        Vec2 d = touchEvent.m_pos - m_touchStartPos;
	        bool moved = Math.Abs(d.x) > 5.0f * DeviceParams.ScreenScaleX;
	        if( moved )
	            m_toBeSelectedPot = null;	// Stop selecting since the user is scrolling
	        if( UIView.touchTarget == m_scrollView && m_toBeSelectedPot == null )
	        {
	            // The scroll view gets the touch with y set to 0 and the caller's position is
	            // restored afterwards, so scrolling follows horizontal motion only.
	            Vec2 prevPos = touchEvent.m_pos;
	            touchEvent.m_pos.y = 0;
	            m_scrollView.TouchMoved( touchEvent );
	            touchEvent.m_pos = prevPos;
	        }
	        if( moved )
	            m_touchMoved = true;
	    }
	}
	
	/// <summary>
	/// A release on the pending pot outside arrange mode clicks it at once, even before
	/// selectionDelay has passed. Every other release clears the pending pot, so in arrange mode a
	/// pot released within 0.1 seconds is never picked up. Then a held pot is dropped, or the first
	/// toolbar button claiming the release acts, or the open overlay gets it, or the scroll view
	/// finishes and the corner pots or a pot are clicked.
	/// </summary>
	public void TouchEnded(SingleTouchEvent touchEvent)
	{
	    if( !m_editModeOn && m_toBeSelectedPot != null && m_toBeSelectedPot.HitTest( touchEvent.m_pos ) != null )
	    {
	        PotClicked( m_toBeSelectedPot );
	        m_toBeSelectedPot = null;
	        if( UIView.touchTarget == m_scrollView )
	        {
	            m_scrollView.TouchEnded( touchEvent );
	            UIView.touchTarget = null;
	        }
	    }
	    else
	    {
	        m_toBeSelectedPot = null;
	        if( m_selectedPot != null )
	        {
	            PotDeselected(m_selectedPot);
	        }
	        else if( m_menuButton.TouchTargetEnded(touchEvent.m_pos) )
	        {
	        	DisplayMenu();
	        }
	        else if( m_closeButton.TouchTargetEnded(touchEvent.m_pos) )
	        {
	        	Close();
	        }
	        else if( m_arrangePotsButton.TouchTargetEnded(touchEvent.m_pos) )
	        {
	            DismissAllViews();
	            ToggleEditMode();
	        }
	        else if( m_newsButtonView.TouchTargetEnded(touchEvent.m_pos) )
	        {
	            DisplayNews();
	        }
	        else if( m_displayRequestButton.TouchTargetEnded(touchEvent.m_pos) )
	        {
	            DisplayRequests();
	        }
	        else if( m_inMenu )
	        {
	            if (m_menuViewController != null)
		            m_menuViewController.TouchEnded(touchEvent);
	        }
	        else if( AreNewsDisplayed() )
	        {
    	    	m_newsViewController.TouchEnded(touchEvent);
	        }
	        else if( AreRequestsDisplayed() )
	        {
	        	m_requestViewController.TouchEnded(touchEvent);
	        }
	        else
	        {
	            if( UIView.touchTarget == m_scrollView )
	            {
	                m_scrollView.TouchEnded( touchEvent );
	                UIView.touchTarget = null;
	            }
	            if( !m_editModeOn )
	            {
	                if( m_cornerPots.alpha > 0.5f && m_cornerPots.TouchTargetEnded(touchEvent.m_pos) )
	                {
	                    BuyExtraPots();
	                }
	                else 
	                {
	                    foreach (PotButton button in m_potButtons)
	                    {
	                    	
	                        if( button.alpha > 0.5f && button.TouchTargetEnded(touchEvent.m_pos) )
	                        {
	                            PotClicked(button);
	                            break;
	                        }
	                    }
	                }
	            }
	        }
	    }
	}
	
	public void TouchCancelled(SingleTouchEvent touchEvent)
	{
	}
	
	public	void TwoTouchBegan(TwoTouchEvent touchEvent) {}
	public	void TwoTouchMoved(TwoTouchEvent touchEvent) {}
	public	void TwoTouchEnded(TwoTouchEvent touchEvent) {}
	public	void Shake(float timestamp) {}

	
	/// <summary>
	/// Back leaves arrange mode first, then goes to any open overlay, and asks whether to exit only
	/// when nothing is open.
	/// </summary>
	public void BackButton()
	{
    	if( m_editModeOn )
    	{
    		ToggleEditMode();
    	}
    	else if( m_inMenu )
    	{
    	    if( m_menuViewController != null )
    	        m_menuViewController.BackButton();
    	}
    	else if( AreNewsDisplayed() )
    	{
    	    m_newsViewController.BackButton();
    	}
    	else if( AreRequestsDisplayed() )
    	{
	        m_requestViewController.BackButton();
    	}
    	else
    	{
            ExitConfirmation popup = new ExitConfirmation();
            popup.Show();
    	}
	}
	
	/// <summary>
	/// Plays the click sound, then opens the shop tab at the extra-pots product.
	/// </summary>
	void BuyExtraPots()
	{
    	AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.Click], SoundInfo.SoundInfos[(int)SoundId.Click].volume, Vec2.Zero, m_appData.m_audioSystem);
        m_parentViewController.SetActiveTab( TabName.Shop, (int)ProductId.ExtraPots );
    }
    
    // UIScrollViewDelegate
    public void ScrollViewDidSnap( UIScrollView sender )
    {
        // The page choice is settled when the scroll view snaps.
        ScrollViewDidScroll( sender );
    }
    public void ScrollViewDidEndDragging( UIScrollView sender )
    {
    }
    /// <summary>
    /// page rounds the content offset to the nearest page: offset 500 with 320-point pages gives
    /// floor(340/320) + 1 = 2. The page control switches only once the offset is a full page width
    /// from the current page and within range; from page 0 an offset of 200 changes nothing, while
    /// 500 switches straight to page 2. A switch stores the garden in settings and reloads images
    /// around it.
    /// </summary>
    void ScrollViewDidScroll( UIScrollView sender )
    {
            // caluclate page index from scrollview position:
            int page = (int)Mathf.Floor( (m_scrollView.contentOffset.x - PageWidth / 2) / PageWidth) + 1;

            // calculate scroll amount since the last decided page index was chosen:
            int scrollChange = (int)m_scrollView.contentOffset.x - m_pageControl.currentPage * PageWidth;
            
            // update which page index has been chosen
            if( (scrollChange >= PageWidth && m_pageControl.currentPage < m_pageControl.numberOfPages-1) ||
                (scrollChange <= -PageWidth && m_pageControl.currentPage > 0) )
            {
                m_pageControl.currentPage = page;
                m_appData.m_settings.m_currentGarden = m_pages[page];
                UpdateResourcesForPage(page);
            }
    }
    /// <summary>
    /// Attaches the badge of a plant group to whichever button shows it now, near its top-right
    /// corner: for PotSize 120 the offset is -34*120/128 = -31.9 and 31.9, so the center sits 31.9
    /// points in from the right edge and 31.9 down. Groups without a page are skipped.
    /// </summary>
    void AddWaterBadgeToButton(int index)
    {
        int buttonIndex = GetButtonIndexFromPotIndex(index);
        if( buttonIndex < 0 )
            return;
        UIButton button = m_potButtons[buttonIndex];
        UIImageView badgeView = m_waterBadgeViews[index];
        Vec2 offset = BadgeOffset * PotSize / 128;

        badgeView.center = Vec2.CGPointMake( button.width + offset.x, offset.y );
        button.AddSubview( badgeView );
    }

    void RemoveWaterBadgeFromButton(int index)
    {
        UIImageView badgeView = m_waterBadgeViews[index];
        badgeView.RemoveFromSuperview();
    }
    
    /// <summary>
    /// One badge view per plant group, all sharing one image, 20% of PotSize and ignoring touches
    /// so taps reach the pot beneath.
    /// </summary>
    void CreateWaterBadges()
    {
        string name = "WaterBadge";
        UIImage badgeImage = UIImageUtils.CreateUIImageFromFile(name);
        
        for( int i=0; i<PlantGroupUtils.MaxPlantGroupCount; ++i )
        {
            UIImageView badgeView = new UIImageView( Rect.Zero, "waterbadge" );
		    badgeView.image = badgeImage;
	        badgeView.userInteractionEnabled = false;
	        badgeView.frame = Rect.CGRectMake( 0, 0, PotSize*0.2f, PotSize*0.2f );
            m_waterBadgeViews[i] = badgeView;
        }
    }
    
    /// <summary>
    /// Sets the tab badge to the number of pots drying within 1800 seconds, and shows a pot badge
    /// for each active pot whose dry level is not below 0.0001 and that will be dry within 1800
    /// seconds. Inactive pots and all others lose their badge.
    /// </summary>
    void UpdateWaterBadges()
    {
        int potCount = FlowerGardenUtils.GetPotCountDryingInLessThan( m_appData.m_garden, 1800, m_appData.m_gameTime);  // 30 minutes
        tabBarItem.badgeValue = potCount > 0 ? potCount.ToString() : null;

	    for( int potIndex=0; potIndex<PlantGroupUtils.MaxPlantGroupCount; ++potIndex ) 
	    {
	        PlantGroup pot = m_appData.m_garden.m_plantGroups[potIndex];
	        if( !pot.m_active || pot.m_water.m_dryLevel < 0.0001f )
	        {
	            RemoveWaterBadgeFromButton( potIndex );
	        }
	        else
	        {
	            float dryFactor = PlantGroupUtils.GetDryFactorForPotIndex(potIndex);
	            float secUntilDry = PlantGroupUtils.GetSecondsUntilDry( pot, m_appData.m_gameTime, dryFactor );
	            if( secUntilDry <= 1800 )   // 30 mins
	            {
	                AddWaterBadgeToButton(potIndex);
	            }
	            else
	            {
	                RemoveWaterBadgeFromButton( potIndex );
	            }
	        }
	    }
	    m_timeUntilNextBadgeUpdate = 600; // 10 mins
	}
	
	/// <summary>
	/// Creates the menu controller once and reuses it afterwards. Other overlays are dismissed
	/// first, the menu is inserted above the page control, and the toolbar switches to showing only
	/// the close button.
	/// </summary>
	void DisplayMenu()
	{
	    AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.Click], SoundInfo.SoundInfos[(int)SoundId.Click].volume, Vec2.Zero, m_appData.m_audioSystem);
        if( m_menuViewController == null )
	        m_menuViewController = new MenuViewController( m_appData, m_resources, this, m_parentViewController );
        DismissAllViews();
	    view.InsertSubviewAbove( m_menuViewController.view, m_pageControl );
	    m_menuViewController.SlideIn();
        UpdateToolbarButtons(false);
	    m_inMenu = true;
	}
	
	/// <summary>
	/// Dismisses only the overlays currently attached to a superview; the controllers stay alive
	/// for reuse.
	/// </summary>
	void DismissAllViews()
	{
		if( m_menuViewController!=null && m_menuViewController.view.superview!=null )
	        m_menuViewController.Dismiss();
		if( m_newsViewController!=null && m_newsViewController.view.superview!=null )
	        m_newsViewController.Dismiss();
		if( m_requestViewController!=null && m_requestViewController.view.superview!=null )
	        m_requestViewController.Dismiss();
	}
	
	/// <summary>
	/// True shows menu, arrange, news and request controls and hides close; false shows only close,
	/// which Close uses to leave the menu or arrange mode.
	/// </summary>
	void UpdateToolbarButtons( bool normal )
	{
	    m_closeButton.hidden = normal;
	    m_menuButton.hidden = !normal;
	    m_arrangePotsButton.hidden = !normal;
	    m_newsButtonView.hidden = !normal;
	    m_displayRequestView.hidden = !normal;
	}
	
	/// <summary>
	/// Close leaves arrange mode when it is on; otherwise it slides the menu out and restores the
	/// toolbar.
	/// </summary>
	public void Close()
	{
        if( m_editModeOn )
        {
            ToggleEditMode();
        }
        else
        {
	        m_menuViewController.SlideOut();
	        UpdateToolbarButtons(true);
	        m_inMenu = false;
	    }
	}

    /// <summary>
    /// Switching on starts each pot wobbling and swaps its targets: touch down picks it up, touch
    /// up outside drops it, and press highlighting is off. Switching off drops any held pot, stops
    /// the wobble, restores the click target and saves every plant group under its index, because
    /// dragging reorders m_garden.m_plantGroups.
    /// </summary>
    void ToggleEditMode()
    {
        m_editModeOn = !m_editModeOn;
        m_scrollView.scrollEnabled = true;
        if( m_editModeOn )
        {
            Random random = m_appData.m_random;
            for( int potIndex=0; potIndex<PlantGroupUtils.MaxPlantGroupCount; potIndex++ )
            {
                UIButton pot = m_potButtons[potIndex];
                StartPotWobble( pot, random );
                pot.RemoveTarget( this, null, UIControlEvents.UIControlEventAllTouchEvents );
                pot.AddTarget( this, PotSelected, UIControlEvents.UIControlEventTouchDown );
                pot.AddTarget( this, PotDeselected, UIControlEvents.UIControlEventTouchUpOutside );
                pot.adjustsImageWhenHighlighted = false;
            }
            UpdateToolbarButtons(false);
        }
        else
        {
            if( m_selectedPot != null )
            {
                PotDeselected( m_selectedPot );
            }
            for( int potIndex=0; potIndex<PlantGroupUtils.MaxPlantGroupCount; potIndex++ )
            {
                UIButton pot = m_potButtons[potIndex];
                StopPotWobble(pot);
                pot.RemoveTarget( this, null, UIControlEvents.UIControlEventAllTouchEvents );
                pot.AddTarget( this, PotClicked, UIControlEvents.UIControlEventTouchUpInside );
                pot.adjustsImageWhenHighlighted = true;
            }
            UpdateToolbarButtons(true);
            for( int potIndex=0; potIndex<PlantGroupUtils.MaxPlantGroupCount; potIndex++ )
            {
                SerializationUtils.SavePlantGroup( m_appData.m_garden.m_plantGroups[potIndex], potIndex );
            }
        }
    }

    /// <summary>
    /// Each pot gets a random pivot 0.15 to 0.25 of its size off-center in each axis, and its layer
    /// position moves by the same fraction of its bounds so the pot stays in place on screen. It
    /// then rocks between minus and plus a random 1.2 to 1.7 degrees, 0.12 seconds each way with
    /// autoreverse and a repeat count of -1; a random start delay up to RowAnimDelay puts the pots
    /// out of step.
    /// </summary>
    void StartPotWobble( UIButton button, Random random )
    {
        Range areaRange = new Range( 0.15f, 0.25f );
        float angleDeg = random.GetFloat( 1.2f, 1.7f );
        Vec2 origin = new Vec2( Sign.Do( random.GetFloat(-1,1) ) * random.GetFloat(areaRange), Sign.Do( random.GetFloat(-1,1) ) * random.GetFloat(areaRange) );
        Vec2 dir = new Vec2( Sign.Do( random.GetFloat(-1,1) ) * random.GetFloat(areaRange), Sign.Do( random.GetFloat(-1,1) ) * random.GetFloat(areaRange) );
        button.layer.anchorPoint = Vec2.CGPointMake( 0.5f + origin.x, 0.5f + origin.y );
        Rect bounds = button.GetBounds();
        button.layer.position = Vec2.CGPointMake( button.layer.position.x + bounds.size.width*origin.x, button.layer.position.y + bounds.size.height*origin.y );
        button.transform = new Mat4( Mat4.Axis.ZAxis, -angleDeg * Mathf.Deg2Rad );
        Mat4 endTransform = new Mat4( Mat4.Axis.ZAxis, angleDeg * Mathf.Deg2Rad );
        
        UIAnimation animation = new UIAnimation();
        animation.SetAnimationRepeatAutoreverses(true);
        animation.SetAnimationRepeatCount(-1);
        animation.SetAnimationDuration(0.12f);
        animation.SetAnimationDelay( random.GetFloat( 0, RowAnimDelay ) );
        animation.AddParameter( button, AnimatedParam.Transform, endTransform );
        animation.CommitAnimations();
    }
    
    /// <summary>
    /// Undoes StartPotWobble: cancels animations, clears the rotation and moves the pivot back to
    /// the center, shifting the layer position back by the same amount. An anchor of 0.7, 0.3 on a
    /// 100-point button shifts the position by -20 and +20.
    /// </summary>
    void StopPotWobble( UIButton button )
    {
        button.CancelAllAnimationsRecursively();
        button.transform = Mat4.Identity;
        Vec2 originalAnchor = button.layer.anchorPoint;
        Vec2 offset = Vec2.CGPointMake( (0.5f-originalAnchor.x) * button.width, (0.5f-originalAnchor.y) * button.height );
        button.layer.anchorPoint = Vec2.CGPointMake( 0.5f, 0.5f );
        button.layer.position = Vec2.CGPointMake( button.layer.position.x + offset.x, button.layer.position.y + offset.y );
    }
    
    /// <summary>
    /// Converts a point from the root view into scroll-content coordinates; PotSelected applies the
    /// inverse when lifting a pot out.
    /// </summary>
    Vec2 PointInScrollView( Vec2 point )
    {
        return point - ( m_scrollView.frame.origin + m_scrollView.scrollPosition );
    }

    /// <summary>
    /// Picks up a pot in arrange mode unless another pot is already held, this pot still has a
    /// finite animation running, or the scroll view is still decelerating. Pots on page 0 cannot be
    /// moved before extra pots are bought, and a message explains this.
    /// </summary>
    void PotSelected( UIControl ctrl )
    {
    	UIButton button = ctrl as UIButton;
        if( m_selectedPot != null )	// Another pot is already transitioning to selected
            return;
        if( UIAnimationPlayer.Instance.HasFiniteAnimationFor( button ) )
            return;
        if( m_scrollView.decelerating )
            return;
        if( m_pageControl.currentPage == 0 && !PurchaseUtils.WasPurchased(ProductId.ExtraPots, m_appData.m_gameState) )
        {
            String title = Loc.NSLocalizedString("Can't move this pot", "String telling the user they cannot move this pot.");
            String message = Loc.NSLocalizedString("Please purchase the Additional Pots in the Flower Shop to get a full garden first.", "String telling the user to purchase additional pots in the Flower Shop.");
            MessageInfo info = new MessageInfo(title, message);
            m_parentViewController.DisplayMessage( info );
            return;
        }
        
        m_scrollView.scrollEnabled = false;
        StopPotWobble( button );
        button.AddTarget( this, PotDragged, UIControlEvents.UIControlEventTouchDragInside );
        // Grid coords are taken while the center is still in scroll-content coordinates.
        CalculateClosestGridCoords( out m_previousGridCoords, button.center, PageCount, m_appData.m_gameState );
        m_currentGridCoords = m_previousGridCoords;
        // The pot is lifted into the scroll view's superview with its center converted to that
        // view, so it stays under the finger while pages scroll beneath it.
        button.center += m_scrollView.frame.origin + m_scrollView.scrollPosition;
        m_scrollView.superview.AddSubview(button);
        Vec2 touchPos = m_selectedPotTouch.m_pos;
        m_selectedPotOffset = Vec2.CGPointMake( button.center.x - touchPos.x, button.center.y - touchPos.y );
        m_selectedPot = button;
        // Scales x and y by 1.2 and fades to 0.8 over half a row duration, 0.15 seconds.
        Mat4 expandTransform = Mat4.Identity;
        expandTransform.v0.x = expandTransform.v1.y = 1.2f;  // scale

        UIAnimation animation = new UIAnimation();
        animation.SetAnimationDuration(RowAnimDuration/2);
        animation.AddParameter( button, AnimatedParam.Transform, expandTransform );
        animation.AddParameter( button, AnimatedParam.Alpha, 0.8f );
        animation.CommitAnimations();
    }
    
    /// <summary>
    /// Drops the held pot: pending room is made first so the arrays already place the pot in its
    /// target slot, then the pot goes back into the scroll view and moves to the nearest grid slot
    /// with scale and alpha restored, animated and followed by a new wobble in arrange mode. Calls
    /// for any other button are ignored.
    /// </summary>
    void PotDeselected( UIControl ctrl )
    {
        UIButton button = ctrl as UIButton;
        if( button != m_selectedPot )
            return;
            
        MakeRoomForSelectedPot();
        
        button.center = PointInScrollView(button.center);
        m_scrollView.InsertSubview( button, m_overlayContainer );
        
        m_selectedPot = null;
        button.RemoveTarget( this, (UIControl.TargetAction)PotDragged, UIControlEvents.UIControlEventTouchDragInside );
        
        GridCoords coords;
        CalculateClosestGridCoords( out coords, button.center, PageCount, m_appData.m_gameState );
        Vec2 newCenter = GetPosFromGridCoords( coords );
        if( m_editModeOn )
        {
            UIAnimation animation = new UIAnimation(button);
        	animation.SetAnimationDuration(RowAnimDuration/2);
        	animation.SetAnimationDidStopSelector( new UIAnimation.AnimationDidStopSelector(PotDeselectionAnimationEnded) );
        	animation.AddParameter( button, AnimatedParam.Transform, Mat4.Identity );
        	animation.AddParameter( button, AnimatedParam.Alpha, 1 );
        	animation.AddParameter( button, AnimatedParam.Center, newCenter );
        	animation.CommitAnimations();
        }
        else
        {
            button.transform = Mat4.Identity;
            button.alpha = 1;
            button.center = newCenter;
        }

        m_scrollView.scrollEnabled = true;
    }
    
    /// <summary>
    /// The context is cast to UIButton, matching the button passed to UIAnimation in PotDeselected.
    /// </summary>
    void PotDeselectionAnimationEnded( object context )
    {
        UIButton button = (UIButton)context;
        StartPotWobble( button, m_appData.m_random );
    }
    
    /// <summary>
    /// Runs when the hover countdown ends or the pot is dropped. Slot indices are page*4*PotsPerRow
    /// + row*PotsPerRow + col. The pots between the old slot and the new one slide one step toward
    /// the old slot, and the held pot takes the new slot in the arrays: old slot 14 and new slot 18
    /// give dir -1, slots 15 to 18 slide back by one, and the held pot ends at 18.
    /// </summary>
    void MakeRoomForSelectedPot()
    {
        // Get the pot
        UIView pot = m_selectedPot;
        Vec2 posInScrollView = PointInScrollView( pot.center );
        
        // Get the coords corresponding to the pot
        GridCoords coords;
        CalculateClosestGridCoords( out coords, posInScrollView, PageCount, m_appData.m_gameState );
        if( GridCoordsAreEqual( m_previousGridCoords, coords ) )
            return;

        // Make room for the new slot
        int index1 = coords.page*4*PotsPerRow + coords.col + coords.row*PotsPerRow;
        int index2 = m_previousGridCoords.page*4*PotsPerRow + m_previousGridCoords.col + m_previousGridCoords.row*PotsPerRow;
        int dir = Sign.Do(index2-index1);
        int startIndex;
        int endIndex;
        if( dir > 0 )
        {
            startIndex = index1;
            endIndex = index2 - 1;
        }
        else
        {
            startIndex = index2 + 1;
            endIndex = index1;
        }
        // Number of pots moved; the held pot is never among them.
        int potCount = endIndex - startIndex + 1;
        
        SlidePots( startIndex, potCount, dir, m_potButtons, m_appData.m_garden.m_plantGroups );
        
        UpdatePotTags();

        m_previousGridCoords = coords;
        m_currentGridCoords = coords;
        m_timeBeforeAdjustingPots = 0;
    }
    
    bool GridCoordsAreEqual( GridCoords a, GridCoords b )
    {
        return a.page == b.page && a.col == b.col && a.row == b.row;
    }
    
    /// <summary>
    /// Animates each moved pot one slot in direction dir, then rotates both arrays. A pot whose
    /// column would leave its row hops to the far end of the neighbouring row, adding RowAnimDelay
    /// to the stagger of every later pot; a page's first and last slots move straight across the
    /// page edge instead, and their stop callbacks move them to the far row of the neighbouring
    /// page. Groups are looked up through the buttons' old tags, so UpdatePotTags must run
    /// afterwards.
    /// </summary>
    void SlidePots(int startPotIndex, int potCount, int dir, UIButton[] pots, PlantGroup[] groups)
    {
        // Update their offsets
        float yOffset = dir * PotYSpacing;
        float delay = 0.0f;
        for( int i=0; i < potCount; ++i )
        {
            int potIndex = startPotIndex + i;
            UIView pot = pots[potIndex];
            int col = potIndex % PotsPerRow;
            int slotInPage = potIndex % FlowerGardenUtils.NrPlantGroupsPerGarden;
            bool hmove = slotInPage == 0 || slotInPage == FlowerGardenUtils.NrPlantGroupsPerGarden - 1;
            UIAnimation animation = new UIAnimation(pot);
    	    animation.SetAnimationDuration(RowAnimDuration);
    	    animation.SetAnimationDelay(delay);
    	    if( slotInPage == 0 && dir == -1 )
    	        animation.SetAnimationDidStopSelector( new UIAnimation.AnimationDidStopSelector(PotFinishedMovingToPreviousPage) );
    	    else if( slotInPage == FlowerGardenUtils.NrPlantGroupsPerGarden - 1 && dir == 1 )
    	        animation.SetAnimationDidStopSelector( new UIAnimation.AnimationDidStopSelector(PotFinishedMovingToNextPage) );
    	    if( hmove || (col+dir >= 0 && col+dir < PotsPerRow) )
    	    {
    	        float xOffset = dir * PotXSpacing;
    	        animation.AddParameter( pot, AnimatedParam.Center, Vec2.CGPointMake( pot.center.x+xOffset, pot.center.y ));
    	    }
    	    else
    	    {
    	        // Do the hopping thing for prettiness
    	        float xOffset = -2 * dir * PotXSpacing;
    	        // For dir 1 a pot in column 2 moves two columns left and one row down, landing in
    	        // column 0 of the next row.
    	        animation.AddParameter( pot, AnimatedParam.Center, Vec2.CGPointMake( pot.center.x+xOffset, pot.center.y + yOffset));
    	        delay += RowAnimDelay;
    	    }
    	    animation.CommitAnimations();
        }
        // For dir 1 the held pot is at startPotIndex+potCount and moves to startPotIndex; every
        // pot and plant group in between shifts one up, walking from the end so nothing is
        // overwritten before it is copied.
        if( dir > 0 )
        {
            UIButton lastPot = pots[startPotIndex + potCount];
            int lastPotTag = lastPot.tag;
            int firstPotTag = pots[startPotIndex].tag;
            PlantGroup lastPlantGroup = groups[lastPotTag];
            for( int i=0; i<potCount; ++i )
            {
                int curPotIndex = startPotIndex + potCount - i - 1;
                int nextPotIndex = curPotIndex + 1;
                int nextTag = pots[nextPotIndex].tag;
                int curTag = pots[curPotIndex].tag;
                groups[nextTag] = groups[curTag];
                pots[nextPotIndex] = pots[curPotIndex];
            }
            pots[startPotIndex] = lastPot;
            groups[firstPotTag] = lastPlantGroup;
        }
        else
        {
            // For dir -1 the held pot is at startPotIndex-1 and ends at the last moved slot, the
            // others shifting one down from the front.
            UIButton firstPot = pots[startPotIndex-1];
            int firstPotTag = firstPot.tag;
            int lastPotTag = pots[startPotIndex+potCount-1].tag;
            PlantGroup firstPlantGroup = groups[firstPotTag];
            for( int i=0; i<potCount; ++i )
            {
                int curPotIndex = startPotIndex + i;
                int prevPotIndex = curPotIndex - 1;
                int prevTag = pots[prevPotIndex].tag;
                int curTag = pots[curPotIndex].tag;
                groups[prevTag] = groups[curTag];
                pots[prevPotIndex] = pots[curPotIndex];
            }
            pots[startPotIndex+potCount-1] = firstPot;
            groups[lastPotTag] = firstPlantGroup;
        }
    }
    
    /// <summary>
    /// A pot leaving a page's first slot went one column left, into column 2 of the previous page;
    /// PageWidth minus three columns is about zero because the columns split the page width, and
    /// moving down three rows lands it on the previous page's last slot.
    /// </summary>
    void PotFinishedMovingToPreviousPage(object context)
    {
        UIView pot = (UIView)context;
        pot.center = Vec2.CGPointMake( pot.center.x - PageWidth + 3*PotXSpacing, pot.center.y + 3*PotYSpacing );
    }
    /// <summary>
    /// The mirror case: a pot leaving a page's last slot went one column right, into column 0 of
    /// the next page, and moving up three rows lands it on that page's first slot.
    /// </summary>
    void PotFinishedMovingToNextPage(object context)
    {
        UIView pot = (UIView)context;
        pot.center = Vec2.CGPointMake( pot.center.x + PageWidth - 3*PotXSpacing, pot.center.y - 3*PotYSpacing );
    }
    
    // Updates tags to point in the right place.
    void UpdatePotTags()
    {
        // Tags are rebuilt from position: the button at slot k of page p gets m_pages[p]*N+k.
        for( int pageIndex=0; pageIndex<PageCount; pageIndex++ )
        {
	        GardenId gardenId = m_pages[pageIndex];
	        int startPotIndex = ((int)gardenId)*FlowerGardenUtils.NrPlantGroupsPerGarden;
	        int startPotButtonIndex = pageIndex*FlowerGardenUtils.NrPlantGroupsPerGarden;
            for( int potIndex=0; potIndex<FlowerGardenUtils.NrPlantGroupsPerGarden; potIndex++ )
            {
        	    m_potButtons[startPotButtonIndex + potIndex].tag = potIndex + startPotIndex;
            }
        }
    }
    
    /// <summary>
    /// Moves the held pot with the touch, keeping the grab offset. Entering a new grid slot
    /// restarts the 0.3-second hover countdown; near a page edge the page countdown starts only if
    /// it is not already running.
    /// </summary>
    void PotDragged( UIControl ctrl )
    {
        UIButton button = ctrl as UIButton;
        Vec2 touchPos = m_selectedPotTouch.m_pos;
        button.center = Vec2.CGPointMake( touchPos.x + m_selectedPotOffset.x, touchPos.y + m_selectedPotOffset.y );
        GridCoords coords;
        CalculateClosestGridCoords( out coords, PointInScrollView(button.center), PageCount, m_appData.m_gameState );
        if( !GridCoordsAreEqual( coords, m_currentGridCoords ) )
        {
            m_currentGridCoords = coords;
            m_timeBeforeAdjustingPots = DelayAdjustingPots;
        }
        int pageDir = GetDesiredPageDirFromPot( button.center.x, m_pageControl.currentPage, PageCount, m_appData.m_gameState );
        if( m_timeBeforeChangingPages <= 0 )
            m_timeBeforeChangingPages = pageDir == 0 ? 0 : DelayChangingPages;
    }
    
    /// <summary>
    /// Returns -1, 0 or 1 for the held pot's x in root-view coordinates. Nothing pages on page 0,
    /// or from page 1 back to page 0, before extra pots are bought. With 320-point pages the left
    /// trigger is x below 63.3 and the right one x above 256.7, each only when a page exists on
    /// that side.
    /// </summary>
    int GetDesiredPageDirFromPot( float x, int currentPage, int pageCount, GameState gameState )
    {
        if( currentPage == 0 && !PurchaseUtils.WasPurchased( ProductId.ExtraPots, gameState ) )
            return 0;
        if( x < TopLeftPotCenter.x + 10 && currentPage > 0 )
        {
            if( currentPage == 1 && !PurchaseUtils.WasPurchased( ProductId.ExtraPots, gameState ) )
                return 0;
            return -1;
        }
        else if( x > TopLeftPotCenter.x + (PotsPerRow-1)*PotXSpacing - 10 && currentPage < (pageCount-1) )
        {
            return 1;
        }
        return 0;
    }
    
    /// <summary>
    /// Inverse of CalculateClosestGridCoords: the slot's center in scroll-content coordinates.
    /// </summary>
    Vec2 GetPosFromGridCoords( GridCoords gridCoords )
    {
        return TopLeftPotCenter + new Vec2( gridCoords.page * PageWidth + PotXSpacing * gridCoords.col, PotYSpacing * gridCoords.row );
    }
    
    /// <summary>
    /// Nearest slot for a content-space position. The page is pos.x / PageWidth clamped to the
    /// owned pages, starting at 1 without extra pots so nothing lands in the initial garden; adding
    /// half a cell before truncating rounds to the nearest center. With 320-point pages and 106.7
    /// by 100 cells, x 500 and y 260 give page 1, offset x 500 - 53.3 + 53.3 - 320 = 180 so column
    /// 1, and offset y 260 - 50 + 50 = 260 so row 2.
    /// </summary>
    void CalculateClosestGridCoords( out GridCoords coords, Vec2 pos, int pageCount, GameState gameState )
    {
        int initialPageIndex = PurchaseUtils.WasPurchased(ProductId.ExtraPots,gameState) ? 0 : 1;
        coords.page = (int)Clamp.Do( (float)initialPageIndex, (float)(pageCount-1), pos.x / PageWidth );
        Vec2 offset = pos - TopLeftPotCenter + 0.5f*new Vec2(PotXSpacing,PotYSpacing) - new Vec2(coords.page*PageWidth,0);
        coords.col = Clamp.Do( 0, PotsPerRow-1, (int)( offset.x / PotXSpacing ) );
        coords.row = Clamp.Do( 0, 4-1, (int)( offset.y / PotYSpacing ) );
    }
    
    void CheckForAchievements()
    {
		AchievementInfoUtils.CheckForNewCompletedAchievementsGeneric(m_appData.m_achievementProcessor, m_appData.m_gameState.m_stats, m_appData.m_gameState, m_appData.m_garden, m_appData.m_seeds, m_appData.m_gameTime);
    }
    
    /// <summary>
    /// On return to the foreground the pot images are re-rendered and the badges refreshed against
    /// the current game time, the news check runs again except on first launch, and the request and
    /// menu overlays are dismissed.
    /// </summary>
    public void WillEnterForeground()
    {
        SetInitialPotButtons();
        UpdateWaterBadges();
        if( !StatisticsUtils.IsFirstLaunch(m_appData.m_gameState.m_stats) )
        {
            m_newsChecker.Activate();
        }
        if( m_requestViewController != null && m_requestViewController.view.superview != null )
            m_requestViewController.Dismiss();
        if( m_menuViewController != null && m_menuViewController.view.superview != null )
            m_menuViewController.Dismiss();
    }
	    
	bool AreNewsDisplayed()
	{
	    return m_newsViewController != null && m_newsViewController.view.superview != null;
	}
	
	/// <summary>
	/// Only shows or hides the red dot; the count itself is not displayed.
	/// </summary>
	void SetUnreadNews( int unreadNews )
	{
	    m_newsAlertImage.hidden = unreadNews <= 0;
	}
	
	/// <summary>
	/// The unread count is the gap to the last read id, capped at count: latest 10, last read 7 and
	/// count 5 give 3, a last read of 0 gives 5, and zero or less hides the dot.
	/// </summary>
	public void LatestNewsReceived( int latest, int count )
	{
	  int unreadCount = Math.Min( latest - m_appData.m_settings.m_lastReadNews, count );
	  SetUnreadNews( unreadCount );
	}
	
	/// <summary>
	/// Toggles the news overlay. On opening, other overlays are dismissed, it slides in at the news
	/// button's x on iPad and at its own center otherwise, the dot is cleared and the latest id is
	/// saved as read.
	/// </summary>
	void DisplayNews() {
    	AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.Click], SoundInfo.SoundInfos[(int)SoundId.Click].volume, Vec2.Zero, m_appData.m_audioSystem);

        if( m_newsViewController == null )
		    m_newsViewController = new NewsViewController(m_appData.m_settings, m_appData.m_audioSystem, m_resources);
	    if( m_newsViewController.view.superview == null )
	    {
	        DismissAllViews();
	        view.InsertSubviewAbove(m_newsViewController.view, m_pageControl);
	        float centerX = DeviceParams.IsiPad ? m_newsButtonView.center.x : m_newsViewController.view.center.x;
	        m_newsViewController.SlideIntoViewWithXPos( centerX );
	        SetUnreadNews(0);
	        if( m_newsChecker.latest > m_appData.m_settings.m_lastReadNews )
	        {
	            m_appData.m_settings.m_lastReadNews = m_newsChecker.latest;
			    SettingsUtils.Save(m_appData.m_settings);
		    }
	        AnalyticsUtils.RecordEvent("view news");
	    }
	    else
	    {
	        m_newsViewController.Dismiss();
	    }
	}
	
	bool AreRequestsDisplayed()
	{
	    return m_requestViewController != null && m_requestViewController.view.superview != null;
	}
	
	/// <summary>
	/// Marks the request seen and saves it before anything else, clearing the red dot even when
	/// this tap closes the overlay; then toggles the request overlay.
	/// </summary>
	void DisplayRequests()
	{
	    m_appData.m_bouquetRequest.seen = true;
	    BouquetRequestUtils.Save( m_appData.m_bouquetRequest );
	    UpdateRequestButton();
	
    	AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.Click], SoundInfo.SoundInfos[(int)SoundId.Click].volume, Vec2.Zero, m_appData.m_audioSystem);
        if( m_requestViewController == null )
		    m_requestViewController = new BouquetRequestViewController( this, m_resources, m_appData.m_audioSystem, m_appData.m_achievementProcessor );
	    if( m_requestViewController.view.superview == null )
	    {
	        DismissAllViews();
	        view.InsertSubviewAbove(m_requestViewController.view, m_pageControl);
	        float xPos = 0;
	        m_requestViewController.SlideIntoViewWithXPos( xPos, m_appData, m_appData.m_seeds );
	    }
	    else
	    {
	        m_requestViewController.Dismiss();
	    }
	}
	    
	/// <summary>
	/// Called by the request controller when it closes; the controller is released, and the
	/// achievement check waits for the next DoFrame.
	/// </summary>
	public void RequestControllerDismissed()
	{
	    m_requestViewController.view.RemoveFromSuperview();
	    m_requestViewController = null;
	    m_checkForAchievements = true;
	}
	}
}
