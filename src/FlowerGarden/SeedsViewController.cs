/*
 * Drives the seeds tab: a horizontally paged strip of seed groups, each shown as a vertically
 * scrolling wooden table of seed packets, plus a detail card for a tapped packet. Loading a group
 * runs LoadPackagesInBackground, which fills m_seedForPacket and then adds one SeedPacketButton
 * per 0.01 s callback until PacketsDoneLoading re-enables input and announces newly unlocked
 * seeds. Tapping a packet lifts it out of the table onto a dimmed layer while SeedPacketInfo
 * slides in; dismissing animates it back using its saved center, transform, rotation and scale.
 * Touches arrive through ITouchHandler and go to the vertical scroll view or the paging background
 * view depending on the first drag direction. m_currentSeedGroup, the page control and m_packets
 * are shared state that these paths must keep in step.
 */
namespace FlowerGarden
{
	using System;
	using System.Linq;
	using System.Text;
	using LanvaNor;
	using UnityEngine;
	using Random = System.Random;
	
	/// <summary>
	/// Constructed once with shared app data; ViewDidLoad runs inside the constructor, so all views
	/// exist before any tab callback. The owner must assign m_parentViewController before messages,
	/// planting or shop navigation are triggered.
	/// </summary>
	public class SeedsViewController : UIViewController, IControlTarget, ITouchHandler, UIScrollViewDelegate
	{
		/// <summary>
		/// Number of packet artwork templates; seeds whose m_packetTemplate is outside 0..4 fall
		/// back to packet index modulo this.
		/// </summary>
		private const int TemplateImageCount = 5;
		/// <summary>
		/// Vertical offset the scroll view is reset to when a group loads; the same amount is added
		/// to rects built around packet centers.
		/// </summary>
		private const int VertBorder = 250;
		/// <summary>
		/// Resting packet scale on the table before multiplying by ScreenScaleX, e.g. 0.6 on a
		/// scale-1 screen, 1.2 on scale 2.
		/// </summary>
		private const float PacketScale = 0.6f;
		
		/// <summary>
		/// Outer scroll view that pages horizontally between seed groups; its content is one frame
		/// width per group. The instance created here is replaced in ViewDidLoad.
		/// </summary>
		private UIScrollView m_backgroundView = new UIScrollView("backgroundView");
		/// <summary>
		/// Assigned by the owner; used to show messages, open the plant care view and switch tabs.
		/// </summary>
		public RootViewController m_parentViewController;
		/// <summary>
		/// Not a subview of view; DoFrame draws it separately just above the tab bar.
		/// </summary>
		private UIPageControl m_pageControl;
		
		/// <summary>
		/// Inner scroll view holding the wood tables; it scrolls vertically and is shifted along x
		/// by whole page widths to follow the visible group.
		/// </summary>
		private UIScrollView m_scrollView = new UIScrollView("scrollView");
		private SeedPacketInfo m_infoView;
		private UIImageView m_titleBar;
		private UILabel m_titleBarLabel;
		private UIView m_tableView; // The view that is displayed for the current seed group
		private UIView m_buttonContainerView; // The view that has 20 seed packets
		/// <summary>
		/// Spare wood tables placed one screen width to the left and right of m_tableView so wood
		/// shows while paging between groups.
		/// </summary>
		private UIView m_tableTransitionViewLeft;
		private UIView m_tableTransitionViewRight;
		/// <summary>
		/// Non-null only while packets are loading; several entry points use that as a loading
		/// flag.
		/// </summary>
		private UIActivityIndicatorView m_activityIndicator;
		private UIImage[] m_templateImages = new UIImage[TemplateImageCount];
		private UIImage m_lockedSeed;
		private UIButton m_backgroundButton;
		/// <summary>
		/// Packet buttons by packet slot, parallel to m_seedForPacket; slots below
		/// m_packetAddedCount are nulled by UnloadPackets.
		/// </summary>
		private SeedPacketButton[] m_packets = new SeedPacketButton[PlantParams.MaxSeedPacketsPerGroup];
		/// <summary>
		/// How many packets the current load has added; gives AddPacketToView its next slot and
		/// bounds UnloadPackets.
		/// </summary>
		private int m_packetAddedCount;
		/// <summary>
		/// Seed index shown by each packet slot, in group order of available seeds; -1 marks the
		/// first unused slot and every slot after it.
		/// </summary>
		private int[] m_seedForPacket = new int[PlantParams.MaxSeedPacketsPerGroup];
		/// <summary>
		/// Set while a reload triggered by paging runs; blocks page tracking in ScrollViewDidScroll
		/// and UpdateVisibleSeeds until PacketsDoneLoading clears it.
		/// </summary>
		private bool m_loadingPackets;
		
		private AppData m_appData;
		private GraphicsDevice m_graphicsDevice;
		private Resources m_resources;
		private OpenGLView m_openGLView;
		
		/// <summary>
		/// One-shot pot index to plant into; -1 means none. GetIndexOfPotToPlant consumes it and
		/// resets it to -1.
		/// </summary>
		public int m_potToPlant;
		/// <summary>
		/// Garden searched first for an empty pot when no specific pot is set.
		/// </summary>
		public GardenId m_preferredGarden;
		/// <summary>
		/// Set by PacketClicked and cleared by SeedWasDismissed; while set, another selection is
		/// refused and page tracking pauses.
		/// </summary>
		private SeedPacketButton m_selectedPacket;
		
		/// <summary>
		/// Layout defaults; ViewDidLoad recomputes all six from the screen size.
		/// </summary>
		private int InfoViewYPos = 340;
		private int InfoViewXPosOut = 460;
		private int InfoViewXPosIn = 210;
		private int PacketXPos = 125;
		private int PacketYPos = -85;
		private float PacketTargetScale = 1.0f;
		/// <summary>
		/// The lifted packet's center, transform, rotation and scale on the table, saved on
		/// selection so dismissal can animate to and restore them.
		/// </summary>
		private Vec2   m_packetCenter;
		private Mat4   m_packetTransform;
		private float  m_packetRotation;
		private float  m_packetScale;
		
		/// <summary>
		/// Entry i is the center of packet slot i in a 320-wide layout; AddPacketToView re-centers
		/// x on the screen and scales both axes. The entry for the group's last packet,
		/// group.m_count - 1, also sets the scroll content height. The Group labels mark visual
		/// clusters, 20 entries in all.
		/// </summary>
		private readonly Vec2[] s_PacketCenters = new Vec2[]
		{
			// Group 1
			Vec2.CGPointMake(83.5f, 157.5f),
			Vec2.CGPointMake(172.5f, 102.5f),
			Vec2.CGPointMake(259.5f, 133.5f),
			
			// Group 2
			Vec2.CGPointMake(68.5f, 302.5f),
			Vec2.CGPointMake(161.5f, 266.5f),
			Vec2.CGPointMake(259.5f, 293.5f),
			
			// Group 3
			Vec2.CGPointMake( 77.5f, 456.5f),
			Vec2.CGPointMake(172.5f, 464.5f),
			Vec2.CGPointMake(251.5f, 438.5f),
			
			// Group 4
			Vec2.CGPointMake( 67.5f, 545.5f),
			Vec2.CGPointMake(152.5f, 634.5f),
			Vec2.CGPointMake(238.5f, 583.5f),
			
			// Group 5
			Vec2.CGPointMake( 67.5f, 703.5f),
			Vec2.CGPointMake(245.5f, 735.5f),
			
			// Group 6
			Vec2.CGPointMake( 83.5f, 843.5f),
			Vec2.CGPointMake(172.5f, 815.5f),
			Vec2.CGPointMake(245.5f, 928.5f),
			
			// Group 7
			Vec2.CGPointMake( 77.5f, 988.5f),
			Vec2.CGPointMake(182.5f, 1016.5f),
			Vec2.CGPointMake(123.5f, 1111.5f),
		};
		
		/// <summary>
		/// Index into m_seeds.m_groups of the group on screen; the title, page control and packet
		/// loading all read it.
		/// </summary>
		private int m_currentSeedGroup;
		/// <summary>
		/// Group to jump to on the next TabViewControllerWillAppear; -1 means none.
		/// </summary>
		private int m_desiredSeedGroup;
		
		/// <summary>
		/// Touch start position, used with m_touchMoved to tell taps from drags and to pick a
		/// scroll axis once per touch.
		/// </summary>
		private Vec2 m_touchStartPos;
		private bool m_touchMoved;
		
		/// <summary>
		/// Designated initializer.
		/// </summary>
		/// <param name="appData">
		/// The application data.
		/// </param>
		/// <param name="graphics">
		/// Graphics device object.
		/// </param>
		/// <param name="resources">
		/// Resources object.
		/// </param>
		/// <param name="openGLView">
		/// Touch handler delegate.
		/// </param>
		public SeedsViewController(
			AppData appData, GraphicsDevice graphics, Resources resources, OpenGLView openGLView)
		{
			this.m_appData = appData;
			this.m_graphicsDevice = graphics;
			this.m_resources = resources;
			this.m_openGLView = openGLView;
			this.title = Loc.NSLocalizedString("Seeds", "Name of the tab with the seeds");
			this.tabBarItem.image = UIImageUtils.CreateUIImageFromFile("TabBarSeeds");
			this.tabBarItem.text = this.title;
			
			// Both sentinels must be -1 before ViewDidLoad runs below, which replaces a -1 desired
			// group with the current group, so the first appearance loads group 0.
			this.m_potToPlant = -1;
			this.m_desiredSeedGroup = -1;
			
			// Builds the whole view hierarchy immediately, so every view field exists once
			// construction returns.
			this.ViewDidLoad();
		}
		
		// Properties of the _infoView
		private UILabel m_careTitle
		{
			get
			{
				return this.m_infoView.m_careTitle;
			}
		}
		
		private UILabel m_careLabel
		{
			get
			{
				return this.m_infoView.m_careLabel;
			}
		}
		
		private UILabel m_growthTitle
		{
			get
			{
				return this.m_infoView.m_growthTitle;
			}
		}
		
		private UILabel m_timeLabel
		{
			get
			{
				return this.m_infoView.m_timeLabel;
			}
		}
		
		private UILabel m_amountTitle
		{
			get
			{
				return this.m_infoView.m_amountTitle;
			}
		}
		
		private UILabel m_amountLabel
		{
			get
			{
				return this.m_infoView.m_amountLabel;
			}
		}
		
		private UILabel m_notesLabel
		{
			get
			{
				return this.m_infoView.m_notesLabel;
			}
		}
		
		private UILabel m_unlockLabel
		{
			get
			{
				return this.m_infoView.m_unlockLabel;
			}
		}
		
		private UIButton m_shopButton
		{
			get
			{
				return this.m_infoView.m_shopButton;
			}
		}
		
		private UIButton m_plantSeedButton
		{
			get
			{
				return this.m_infoView.m_plantSeedButton;
			}
		}
		
		/// <summary>
		/// Sets the index of the group to scroll to when the view appears.
		/// </summary>
		/// <param name="index">
		/// Desired group.
		/// </param>
		public void SetDesiredSeedGroup(int index)
		{
			// Takes effect at the next TabViewControllerWillAppear unless new seeds take priority
			// there; the vertical scroll is reset so the group opens at its top.
			this.m_desiredSeedGroup = index;
			this.m_scrollView.scrollPosition.y = 0;
		}
		
		private void ViewDidLoad()
		{
			// Info view sizes are capped at twice the base scale whatever the screen.
			float scale = System.Math.Min(DeviceParams.ScreenScaleMin, 2.0f);
			
			// Create the info view.
			Rect frame = new Rect(170.0f*scale, 0.0f, 0.0f, 257.0f*scale);
			this.m_infoView = new SeedPacketInfo(frame, "infoView");
			// Text shrinks with the same capped scale, e.g. at scale 2 the text scale is
			// 0.45*2*0.8 = 0.72.
			this.m_infoView.textScale = 0.45f*scale * 0.8f;
			this.m_infoView.notesScale = 0.40f*scale * 0.8f;
			this.m_infoView.background = new UIImage(this.m_resources.m_paper);
			this.m_infoView.m_shopButton.image = new UIImage(this.m_resources.m_flowerShopButton);
			this.m_infoView.m_plantSeedButton.image = UIImageUtils.CreateUIImageFromFile("PlantSeedsButton");
			
			int width = DeviceParams.ScreenWidth;
			int height = DeviceParams.ScreenHeight;
			// Title bar takes 5% of screen height, e.g. 24 pixels on a 480-pixel screen; the same
			// formula recurs in CenterTitleBarLabel and AddPacketToView.
			int titleBarHeight = (int)(height * 0.05);
			
			this.m_backgroundView = new UIScrollView("backgroundView");
			this.view.AddSubview(this.m_backgroundView);
			this.m_scrollView = new UIScrollView("scrollView");
			this.m_backgroundView.AddSubview(this.m_scrollView);
			
			// The paging view sits between the title bar and the tab bar.
			this.m_backgroundView.frame = Rect.CGRectMake(
				0, titleBarHeight, width, height - DeviceParams.UITabHeight - titleBarHeight);
			
			Rect titleBarFrame = new Rect(
				titleBarHeight * 7 / 4, 0, 0, width);
			
			// The title bar is not added to view; DoFrame draws it on top every frame.
			this.m_titleBar = new UIImageView(titleBarFrame, "titleBar");
			this.m_titleBar.image = UIImageUtils.CreateUIImageFromFile("SeedsTitleBar");
			this.m_titleBarLabel = new UILabel("titleBarLabel");
			this.m_titleBarLabel.scale = 0.75f;
			this.m_titleBarLabel.text = this.title;
			this.CenterTitleBarLabel();
			this.m_titleBar.AddSubview(this.m_titleBarLabel);
			
			this.m_pageControl = new UIPageControl(
				new Rect(DeviceParams.UIPageControlHeight, 0, 0, width), "pageControl");
			
			// Set localized strings
			this.m_careTitle.text = Loc.NSLocalizedString("Care:", null);
			this.m_growthTitle.text = Loc.NSLocalizedString("Growth:", null);
			this.m_amountTitle.text = Loc.NSLocalizedString("Quantity:", null);
			
			this.view.frame = Rect.CGRectMake(
				0, 0, DeviceParams.ScreenWidth, DeviceParams.ScreenHeight - GuiElementsSrc.TabBarHeight);
			
			// Info card anchors scale from a 320 by 480 layout: on that screen Y is 240+130 = 370,
			// the off-screen X is 460 and the shown X is 210.
			this.InfoViewYPos = DeviceParams.ScreenHeight/2 + 130*DeviceParams.ScreenHeight/480;
			this.InfoViewXPosOut = DeviceParams.ScreenWidth + 140*DeviceParams.ScreenWidth/320;
			this.InfoViewXPosIn = DeviceParams.ScreenWidth/2 + 50*DeviceParams.ScreenWidth/320;
			
			// Aim to use 70% of the screen.
			this.PacketTargetScale = 0.6875f * DeviceParams.ScreenScaleX;
			
			float packetWidth   = SeedPacketButton.PacketWidth;
			float packetWidthSc = packetWidth*this.PacketTargetScale;
			float packetHeight   = SeedPacketButton.PacketHeight;
			float packetHeightSc = packetHeight*this.PacketTargetScale;
			
			// Center of seed packet target position.
			this.PacketXPos = this.InfoViewXPosIn - (int)(frame.Width/2);
			this.PacketXPos-= (int)(packetWidthSc - (packetWidthSc-packetWidth)/2)/3;
			
			this.PacketYPos = this.InfoViewYPos   - (int)(frame.Height/2);
			this.PacketYPos-= (int)(packetHeightSc- (packetHeightSc-packetHeight)/2)*4/5;
			
			// Keeps the target at least a tenth of the screen from the top-left edge, e.g. 32 and
			// 48 on a 320 by 480 screen.
			this.PacketXPos = System.Math.Max(this.PacketXPos, width/10);
			this.PacketYPos = System.Math.Max(this.PacketYPos, height/10);
			
			// Paging makes the background view snap to whole group pages; its delegate callbacks
			// land in ScrollViewDidSnap.
			this.m_backgroundView.pagingEnabled = true;
			this.m_backgroundView.callback = this;
			
			// Both need m_titleBarLabel, m_pageControl and the background frame, which are set
			// above.
			this.UpdateTitleBarTitle();
			this.UpdateTitleBarButtons();
			
			// Input stays off until the first packet load finishes in PacketsDoneLoading.
			this.view.userInteractionEnabled = false;
			
			UIImage woodTexture = UIImageUtils.CreateUIImageFromFile("Wood");
			
			// Three identical wood tables at x = -width, 0 and width; m_tableView is added last so
			// it sits above the transition tables.
			this.m_tableView = this.CreateTableViewWithBackground(woodTexture);
			this.m_tableView.x = 0;
			this.m_tableTransitionViewLeft = this.CreateTableViewWithBackground(woodTexture);
			this.m_tableTransitionViewLeft.x = -width;
			this.m_tableTransitionViewRight = this.CreateTableViewWithBackground(woodTexture);
			this.m_tableTransitionViewRight.x = width;
			
			this.m_scrollView.AddSubview(this.m_tableTransitionViewRight);
			this.m_scrollView.AddSubview(this.m_tableTransitionViewLeft);
			this.m_scrollView.AddSubview(this.m_tableView);
			
			// Unclipped so children placed outside its frame, such as the side tables at plus or
			// minus one width, still draw.
			this.m_scrollView.clipsToBounds = false;
			this.m_scrollView.frame = Rect.CGRectMake(
				0, 0, DeviceParams.ScreenWidth, 
				DeviceParams.ScreenHeight - DeviceParams.UITabHeight - titleBarHeight);
			
			// Full-view 40% black layer inserted behind a lifted packet; a tap on it dismisses the
			// card.
			this.m_backgroundButton = new UIButton(this.view.frame, "backgroundButton");
			this.m_backgroundButton.backgroundColor = new Color(0, 0, 0, 0.4f);
			this.m_backgroundButton.AddTarget(
				this, DismissSeeds, UIControlEvents.UIControlEventTouchUpInside);
			
			// Packets are added here, so their positions are relative to a container 50 pixels
			// down the table.
			this.m_buttonContainerView = new UIView(
				Rect.CGRectMake(0.0f, 50f, DeviceParams.ScreenWidth, 1200f), "buttonContainerView");
			this.m_tableView.AddSubview(this.m_buttonContainerView);
			
			// The constructor leaves this at -1, so it normally becomes the current group, 0 at
			// construction.
			if (this.m_desiredSeedGroup == -1)
			{
				this.m_desiredSeedGroup = this.m_currentSeedGroup;
			}
			
			// Template images must exist before any AddPacketToView call reads m_templateImages.
			this.LoadTemplatesInBackground(this, 0.01f);
		}
		
		/// <summary>
		/// Tears down views; a lifted packet is first put back so it is removed along with the
		/// container.
		/// </summary>
		private void ViewDidUnload()
		{
			if (this.m_selectedPacket != null)
			{
				this.SeedWasDismissed();
			}
			
			this.m_lockedSeed = null;
			for (int i = 0; i < TemplateImageCount; ++i)
			{
				this.m_templateImages[i] = null;
			}
			for (int i = 0; i < PlantParams.MaxSeedPacketsPerGroup; ++i)
			{
				if (this.m_packets[i] != null)
				{
					this.m_packets[i].RemoveFromSuperview(); 
					this.m_packets[i] = null;
				}
			}
			
			this.m_backgroundButton.RemoveFromSuperview();
			this.m_backgroundButton = null;
			this.m_buttonContainerView.RemoveFromSuperview();
			this.m_buttonContainerView = null;
			
			this.m_backgroundView = null;
			this.m_scrollView = null;
			this.m_pageControl = null;
			this.m_infoView = null;
			this.m_titleBar = null;
			this.m_titleBarLabel = null;
			
			this.m_tableView.RemoveFromSuperview();
			this.m_tableView = null;
			this.m_buttonContainerView = null;
			this.m_tableTransitionViewLeft.RemoveFromSuperview();
			this.m_tableTransitionViewLeft = null;
			this.m_tableTransitionViewRight.RemoveFromSuperview();
			this.m_tableTransitionViewRight = null;
			this.m_activityIndicator = null;
			this.m_lockedSeed = null;
			this.m_seedForPacket = null;
		}
		
		/// <summary>
		/// Releases the views before the base teardown.
		/// </summary>
		public override void Dealloc()
		{
			this.ViewDidUnload();
			base.Dealloc();
		}
		
		/// <summary>
		/// Centers the label horizontally on the screen and vertically within the title bar, or at
		/// the top if the text is taller than the bar.
		/// </summary>
		private void CenterTitleBarLabel()
		{
			int width = DeviceParams.ScreenWidth;
			int height = DeviceParams.ScreenHeight;
			int titleBarHeight = (int)(height * 0.05);
			
			// Measured text size times the label scale, e.g. 100 pixels of raw width at scale 0.75
			// measures 75 and sits at x = (320-75)/2 = 122.5 on a 320-wide screen.
			Microsoft.Xna.Framework.Vector2 size =
				this.m_titleBarLabel.font.MeasureString(this.m_titleBarLabel.text) * this.m_titleBarLabel.scale;
			float x = (width - size.X) * 0.5f;
			float y = size.Y < titleBarHeight ? (titleBarHeight - size.Y) * 0.5f : 0.0f;
			
			this.m_titleBarLabel.frame = new Rect(y + size.Y, y, x, x + size.X);
		}
		
		/// <summary>
		/// Loads the five packet templates and the locked-seed image synchronously on the calling
		/// thread.
		/// </summary>
		private void LoadTemplatesInBackground(UIViewController sender, float afterDelay)
		{
			this.m_templateImages[0] = UIImageUtils.CreateUIImageFromFile("SeedsTemplate0");
			this.m_templateImages[1] = UIImageUtils.CreateUIImageFromFile("SeedsTemplate1");
			this.m_templateImages[2] = UIImageUtils.CreateUIImageFromFile("SeedsTemplate2");
			this.m_templateImages[3] = UIImageUtils.CreateUIImageFromFile("SeedsTemplate3");
			this.m_templateImages[4] = UIImageUtils.CreateUIImageFromFile("SeedsTemplate4");
			this.m_lockedSeed = UIImageUtils.CreateUIImageFromFile("SeedLocked");
		}
		
		/// <summary>
		/// Shows the localized name of m_currentSeedGroup; re-centers because the label width
		/// changes with the text.
		/// </summary>
		private void UpdateTitleBarTitle()
		{
			string name = m_appData.m_seeds.m_groups[this.m_currentSeedGroup].m_name;
			string localized = Loc.NSLocalizedString(name, null);
			this.m_titleBarLabel.text = localized;
			this.CenterTitleBarLabel();
		}
		
		/// <summary>
		/// Despite the name, sizes the page control and paging content from the group count, e.g. 4
		/// groups on a 320-wide view give a content width of 1280; a single group hides the dots.
		/// </summary>
		private void UpdateTitleBarButtons()
		{
			int seedGroupCount = SeedUtils.GetSeedGroupCount(m_appData.m_seeds);
			
			this.m_pageControl.numberOfPages = seedGroupCount;
			this.m_pageControl.hidden = (seedGroupCount == 1);
			
			this.m_backgroundView.contentSize = Size.CGSizeMake(
				this.m_backgroundView.frame.size.width * seedGroupCount,
				this.m_backgroundView.frame.size.height);
			this.m_backgroundView.virtualSize = this.m_backgroundView.contentSize.ToVec2();
		}
		
		/// <summary>
		/// Builds a wood-backed table view 1690 units tall before scaling, e.g. 3380 pixels at
		/// ScreenScaleX 2.
		/// </summary>
		private UIView CreateTableViewWithBackground(UIImage img)
		{
			float scale = DeviceParams.ScreenScaleX;
			
			float contentHeight = 255 + 50 + 380 + 1005;
			contentHeight *= scale;
			
			UIView tableView = new UIView(
				Rect.CGRectMake(0.0f, 0.0f, DeviceParams.ScreenWidth, contentHeight), "tableView");
			
			int imageHeight = img.texture.Height;
			int imageWidth = img.texture.Width;
			// The tile size used for texture repeat is the fixed 129 by 309 assigned here,
			// replacing the texture's own dimensions.
			imageHeight = 309;
			imageWidth  = 129;
			
			UIImageView wood = new UIImageView(
				Rect.CGRectMake(0.0f, 0.0f, DeviceParams.ScreenWidth, contentHeight), "wood");
			wood.SetImage(img, UIControlState.UIControlStateNormal);
			// Repeat counts: ScreenWidth/imageWidth is integer division, so 320/129 gives 2, while
			// the height ratio stays fractional, 1690/309 ≈ 5.47 at scale 1.
			wood.uvMax = new Vec2(DeviceParams.ScreenWidth/imageWidth, contentHeight/imageHeight);
			tableView.AddSubview(wood);
			
			return tableView;
		}
		
		/// <summary>
		/// Returns the lifted packet to the table: restores its saved pose, makes it tappable
		/// again, clears the selection and detaches the dim layer and info card. Requires
		/// m_selectedPacket to be set.
		/// </summary>
		private void SeedWasDismissed()
		{
			this.m_backgroundButton.RemoveFromSuperview();
			this.m_backgroundButton.alpha = 0.0f;
			this.m_backgroundView.scrollEnabled = true;
			this.m_scrollView.scrollEnabled = true;
			
			// Re-adding appends it as the last child, so TouchEnded's reverse loop now tests it
			// first.
			this.m_buttonContainerView.AddSubview(this.m_selectedPacket);
			this.m_selectedPacket.center = this.m_packetCenter;
			this.m_selectedPacket.transform = this.m_packetTransform;
			this.m_selectedPacket.rotation = this.m_packetRotation;
			this.m_selectedPacket.scale = this.m_packetScale;
			this.m_selectedPacket.userInteractionEnabled = true;
			this.m_selectedPacket = null;
			
			this.m_infoView.RemoveFromSuperview();
		}
		
		/// <summary>
		/// Skipped while a load is running (indicator present). Otherwise, in priority order: jump
		/// to the group holding the first new seed, jump to a requested group, or just refresh
		/// packet images in place.
		/// </summary>
		public override void TabViewControllerWillAppear()
		{
			if (this.m_activityIndicator == null)
			{
				if (this.m_selectedPacket != null)
				{
					this.SeedWasDismissed();
				}
				
				int newSeedCount = GameStateUtils.GetNewSeedCount(this.m_appData.m_gameState, this.m_appData.m_seeds);
				if (newSeedCount > 0)
				{
					int groupOfNewSeed = this.GetGroupOfFirstNewSeed(this.m_appData.m_gameState, this.m_appData.m_seeds);
					this.SetCurrentSeedGroup(groupOfNewSeed);
					this.LoadPackagesInBackground();
				}
				else if (this.m_desiredSeedGroup != -1)
				{
					this.SetCurrentSeedGroup(this.m_desiredSeedGroup);
					this.LoadPackagesInBackground();
					// Cleared only on this path; when new seeds win, the request stays for a later
					// appearance.
					this.m_desiredSeedGroup = -1;
				}
				else
				{
					// Assumes the container holds only packet buttons, one per filled slot of
					// m_packets.
					int packetCount = this.m_buttonContainerView.subviews.Count;
					for (int i = 0; i < packetCount; ++i)
					{
						this.m_packets[i].UpdateImageIfNecessary();
					}
				}
			}
			
			// Runs on every path so the title matches m_currentSeedGroup even when nothing
			// reloads.
			this.UpdateTitleBarTitle();
		}
		
		/// <summary>
		/// Collects, in group order, up to two seed indices of the group whose packets are flagged
		/// new; stops at two because the caller's array holds two. Returns how many were written.
		/// </summary>
		private int GetUnlockedSeeds(int[] seedIndices, PacketState[] packets, SeedGroup group)
		{
			int numUnlocked = 0;
			for (int i = 0; i < group.m_count; ++i)
			{
				int seedIndex = group.m_seedIndices[i];
				if (packets[seedIndex].m_new)
				{
					seedIndices[numUnlocked++] = seedIndex;
					if (numUnlocked >= 2)
					{
						break;
					}
				}
			}
			return numUnlocked;
		}
		
		/// <summary>
		/// Linear search by reference; -1 if the button is not in m_packets.
		/// </summary>
		private int GetPacketIndex(UIButton packet)
		{
			for (int i = 0; i < PlantParams.MaxSeedPacketsPerGroup; ++i)
			{
				if (this.m_packets[i] == packet)
				{
					return i;
				}
			}
			return -1;
		}
		
		private void SetCurrentSeedGroup(int index)
		{
			this.SetCurrentSeedGroup(index, true);
		}
		
		/// <summary>
		/// Makes index the current group: updates title and page control, moves the vertical scroll
		/// view onto that group's page, and with forceScroll also pages the background there
		/// without animation. The page comes from SeedUtils, so group index and page need not be
		/// equal.
		/// </summary>
		private void SetCurrentSeedGroup(int index, bool forceScroll)
		{
			int width = this.m_backgroundView.frame.size.width;
			int page = SeedUtils.GetPageFromGroup(this.m_appData.m_seeds, index);
			int offset = page * width;
			
			this.m_currentSeedGroup = index;
			this.UpdateTitleBarTitle();
			this.UpdateTitleBarButtons();
			
			// Centers the scroll view inside the page, e.g. page 2 on a 320-wide view puts it at x
			// = 640 when both widths are equal.
			this.m_scrollView.x = offset + (width - this.m_scrollView.frame.size.width) / 2;
			this.m_pageControl.currentPage = page;
			
			if (forceScroll)
			{
				Rect rect = Rect.CGRectMake(offset, 0.0f, width, 100.0f);
				this.m_backgroundView.ScrollRectToVisible(rect, false);
			}
		}
		
		/// <summary>
		/// Starts a reload of the current group: fixes the random seed, resets vertical scroll,
		/// shows the indicator, clears old packets, fills m_seedForPacket, sizes the content and
		/// schedules the first AddPacketToView.
		/// </summary>
		private void LoadPackagesInBackground()
		{
			// A fixed seed per group makes the random packet tilts identical every time a group is
			// shown; group 0 uses 1, every other group 4.
			int randomSeed = (this.m_currentSeedGroup == 0) ? 1 : 4;
			this.m_appData.m_random.SetSeed(randomSeed);
			
			this.m_scrollView.contentOffset = Vec2.CGPointMake(0.0f, VertBorder);
			this.DisplayActivityIndicator();
			
			this.UnloadPackets();
			this.ComputeWhichSeedsGoInEachPacket();
			
			// Reset the content size since we might have taller packets this time around
			SeedGroup group = this.m_appData.m_seeds.m_groups[this.m_currentSeedGroup];
			float scale = DeviceParams.ScreenScaleX;
			// Height follows the center of the group's last packet, e.g. 20 seeds use 1111.5,
			// giving a content height of (1111.5+630)*scale = 1741.5 at scale 1 and a virtual
			// height of 1263.5.
			float yOffset = s_PacketCenters[group.m_count - 1].y; 
			this.m_scrollView.contentSize = Size.CGSizeMake(
				this.m_scrollView.contentSize.width, (yOffset + 500.0f + 130.0f) * scale);
			this.m_scrollView.virtualSize = new Vec2(0, (yOffset + 152.0f) * scale);
			
			// Restarts counting; AddPacketToView reads this as the slot to fill next.
			this.m_packetAddedCount = 0;
			UIAnimation.PerformSelector(this.AddPacketToView, 0.01f);
		}
		
		/// <summary>
		/// Adds one packet per call and reschedules itself after 0.01 s, fading each in over 0.1 s,
		/// until the group's count is reached or the next slot is -1, then hands off to
		/// PacketsDoneLoading.
		/// </summary>
		private void AddPacketToView(object context)
		{
			int packetIndex = this.m_packetAddedCount;
			SeedGroup group = this.m_appData.m_seeds.m_groups[this.m_currentSeedGroup];
			
			int seedIndex = this.m_seedForPacket[this.m_packetAddedCount];
			
			Seed seed = this.m_appData.m_seeds.m_seeds[seedIndex];
			PacketState packet = this.m_appData.m_gameState.m_packets[seedIndex];
			int templateIndex = seed.m_packetTemplate;
			// Out-of-range templates cycle by slot, e.g. slot 7 uses template 7 % 5 = 2.
			if (templateIndex < 0 || templateIndex >= TemplateImageCount)
			{
				templateIndex = this.m_packetAddedCount % TemplateImageCount;
			}
			
			float scale = DeviceParams.ScreenScaleX;
			// Maps the 320-wide layout around the screen center and lifts it by the title bar
			// height, e.g. on 320 by 480 at scale 1 the first center 83.5,157.5 becomes
			// 83.5,133.5.
			Vec2 posn = s_PacketCenters[this.m_packetAddedCount];
			posn.x -= 160;
			posn.x *= scale;
			posn.x += DeviceParams.ScreenWidth / 2;
			posn.y *= scale;
			int height = DeviceParams.ScreenHeight;
			int titleBarHeight = (int)(height * 0.05);
			posn.y -= titleBarHeight;
			
			
			SeedPacketButton packetButton = new SeedPacketButton(
				posn, seed, group, packet, 
				this.m_templateImages[templateIndex], this.m_lockedSeed);
			
			packetButton.AddTarget(this, this.PacketClicked, UIControlEvents.UIControlEventTouchUpInside);
			// Tilt drawn from the seeded generator, so the order of these calls decides the
			// reproducible layout.
			packetButton.rotation = -this.m_appData.m_random.GetFloat(-0.5f, 0.5f);
			
			packetButton.scale = SeedsViewController.PacketScale * scale;
			
			// The resting transform is rotation times scale; PacketClicked saves it and
			// DismissSeeds animates back to it.
			Mat4 transform_rotz = new Mat4(Mat4.Axis.ZAxis, packetButton.rotation);
			Mat4 transform_scale = Mat4.Identity;
			transform_scale.SetScale(packetButton.scale, packetButton.scale, 1.0f);
			
			Mat4.Mat4Mul(out packetButton.transform, transform_rotz, transform_scale);
			
			this.m_packets[packetIndex] = packetButton;
			// Inserted at index 0, so later packets come before earlier ones in the child list
			// that TouchEnded walks from the end.
			this.m_buttonContainerView.InsertSubview(packetButton, 0);
			packetButton.alpha = 0.0f;
			UIAnimation animation = new UIAnimation();
			animation.SetAnimationDuration(0.1f);
			animation.AddParameter(packetButton, AnimatedParam.Alpha, 1.0f);
			animation.CommitAnimations();
			
			++this.m_packetAddedCount;
			
			// Stops when the group is exhausted or the next slot holds no available seed.
			if (this.m_packetAddedCount >= group.m_count || 
				this.m_seedForPacket[this.m_packetAddedCount] == -1)
			{
				this.PacketsDoneLoading(this, 0.01f);
			}
			else
			{
				UIAnimation.PerformSelector(this.AddPacketToView, 0.01f);
			}
		}
			
		/// <summary>
		/// Called when the info card finishes sliding in; input was turned off for the lift
		/// animation.
		/// </summary>
		private void PacketWasDisplayed(object context)
		{
			this.view.userInteractionEnabled = true;
		}
		
		/// <summary>
		/// Ends a load: drops the indicator, announces unlocks (which may start another load),
		/// updates paging and re-enables input and scrolling.
		/// </summary>
		private void PacketsDoneLoading(UIViewController sender, float afterDelay)
		{
			this.m_activityIndicator.RemoveFromSuperview();
			this.m_activityIndicator = null;
			this.UnlockSeeds();
			this.UpdateTitleBarButtons();
			this.view.userInteractionEnabled = true;
			this.m_backgroundView.scrollEnabled = true;
			this.m_scrollView.scrollEnabled = true;
			this.m_loadingPackets = false;
		}
		
		/// <summary>
		/// Lifts a tapped packet: freezes scrolling, saves its table pose, reparents it onto view
		/// above the dim layer, fills the info card for its seed, then animates packet and card
		/// into place and plays a sound. Ignored while another packet is selected.
		/// </summary>
		private void PacketClicked(UIControl sender)
		{
			if (this.m_selectedPacket != null)
			{
				return;
			}
			
			this.m_backgroundView.scrollEnabled = false;
			this.m_scrollView.scrollEnabled = false;
			this.m_scrollView.Stop();
			
			this.m_backgroundButton.alpha = 0.0f;
			// Added before the packet is reparented, so the packet ends up above the dim layer.
			this.view.AddSubview(this.m_backgroundButton);
			
			this.m_selectedPacket = (SeedPacketButton)sender;
			this.m_packetCenter = this.m_selectedPacket.center;
			this.m_packetTransform = this.m_selectedPacket.transform;
			this.m_packetRotation = this.m_selectedPacket.rotation;
			this.m_packetScale = this.m_selectedPacket.scale;
			
			Rect bounds = Rect.CGRectMake(
				this.m_packetCenter.x - 50.0f, this.m_packetCenter.y - 100.0f + VertBorder, 100.0f, 200.0f);
			
			// Converts the center out of the container before reparenting so the packet keeps its
			// place on screen.
			Vec2 newCenter = this.m_selectedPacket.ConvertPoint(this.m_packetCenter);
			this.m_selectedPacket.RemoveFromSuperview();
			this.view.AddSubview(this.m_selectedPacket);
			this.m_selectedPacket.center = newCenter;
			
			int packetIndex = this.GetPacketIndex(this.m_selectedPacket);
			int seedIndex = this.m_seedForPacket[packetIndex];
			Seed seed = this.m_appData.m_seeds.m_seeds[seedIndex];
			PacketState packet = this.m_appData.m_gameState.m_packets[seedIndex];
			this.m_selectedPacket.userInteractionEnabled = false;
			
			// Unlocked seeds show either Plant or Shop depending on whether any pot is empty, plus
			// notes; locked seeds show only unlock instructions.
			if (packet.m_unlocked)
			{
				bool areNoEmptyPots = (FlowerGardenUtils.GetFirstEmptyPot(this.m_appData.m_garden) == -1);
				this.m_plantSeedButton.hidden = areNoEmptyPots;
				this.m_shopButton.hidden = !areNoEmptyPots;
				
				this.m_notesLabel.hidden = false;
				
				if (areNoEmptyPots)
				{
					string str = Loc.NSLocalizedString(
						"No empty pots left. You need to empty some or buy some more.", 
						"String indicating there are no empty pots available to the user.  They can empty some or buy more.");
					this.m_notesLabel.text = str;
					this.m_infoView.PreProcessMultiLine();
				}
				else
				{
					string result = string.Empty;
					
					// Notes start with a planted-pot count: nothing for 0, a singular line for 1,
					// or the formatted count, e.g. 3 pots currently planted.
					int currentPots = FlowerGardenUtils.GetPotCountWithSeed(this.m_appData.m_garden, seedIndex);
					if (currentPots == 1)
					{
						string str = Loc.NSLocalizedString(
							"1 pot currently planted.\n",
							"String indicating 1 pot is currently planted.");
						result += str;
					}
					else if (currentPots > 1)
					{
						string str = Loc.NSLocalizedString(
							"{0} pots currently planted.\n",
							"String indicating that N number of pots are currently planted.");
						result += string.Format(str, currentPots);
					}
					
					string notes;
					SeedUtils.GetPropertiesString(out notes, packet, seed);
					
					if (!string.IsNullOrEmpty(notes))
					{
						result += notes;
					}
					
					this.m_notesLabel.text = result;
					this.m_infoView.PreProcessMultiLine();
				}

				this.m_unlockLabel.hidden = true;
			}
			else
			{
				this.m_plantSeedButton.hidden = true;
				this.m_notesLabel.hidden = true;
				this.m_shopButton.hidden = true;
				
				this.m_unlockLabel.hidden = false;
				
				string str;
				GameStateUtils.GetUnlockString(out str, seedIndex, this.m_appData.m_seeds, this.m_appData.m_gameState);
				this.m_unlockLabel.text = str;
				this.m_infoView.PreProcessMultiLine();
			}
			
			// Care, growth time and quantity are filled for both locked and unlocked seeds.
			string result2;
			
			SeedUtils.GetCareString(out result2, packet, seed);
			this.m_careLabel.text = result2;
			
			SeedUtils.GetTimeString(out result2, packet, seed);
			this.m_timeLabel.text = result2;
			
			SeedUtils.GetAmountString(out result2, packet, seed);
			this.m_amountLabel.text = result2;
			
			// The card starts off screen at InfoViewXPosOut and slides to InfoViewXPosIn after the
			// packet has moved.
			this.m_infoView.center = Vec2.CGPointMake(this.InfoViewXPosOut, this.InfoViewYPos);
			this.view.AddSubview(this.m_infoView);
			
			Vec2 delta;
			// Translation from the packet's current position to the target point, combined with
			// the target scale below.
			delta.x = PacketXPos - this.m_selectedPacket.x;
			delta.y = PacketYPos - this.m_selectedPacket.y;
			
			Mat4 transform_trans = new Mat4(delta);
			Mat4 transform_scale = Mat4.Identity;
			transform_scale.SetScale(PacketTargetScale, PacketTargetScale, 1.0f);
			Mat4 transform;
			Mat4.Mat4Mul(out transform, transform_scale, transform_trans);
			
			// Kept off until PacketWasDisplayed runs at the end of the second animation, 0.6 s in
			// total.
			this.view.userInteractionEnabled = false;
			
			UIAnimation animation = new UIAnimation();
			animation.SetAnimationDuration(0.4f);
			animation.AddParameter(this.m_backgroundButton, AnimatedParam.Alpha, 0.4f);
			animation.AddParameter(this.m_selectedPacket, AnimatedParam.Transform, transform);
			animation.AddParameter(this.m_selectedPacket, AnimatedParam.Rotation, 0.0f);
			animation.AddParameter(this.m_selectedPacket, AnimatedParam.Scale, PacketTargetScale);
			animation.CommitAnimations();
			
			// Starts after the 0.4 s lift and lasts 0.2 s.
			animation = new UIAnimation();
			animation.SetAnimationDelay(0.4f);
			animation.SetAnimationDuration(0.2f);
			animation.SetAnimationDidStopSelector(this.PacketWasDisplayed);
			animation.AddParameter(this.m_infoView, AnimatedParam.Center, Vec2.CGPointMake(this.InfoViewXPosIn, this.InfoViewYPos));
			animation.CommitAnimations();
			
			AudioSystemUtils.Play(this.m_resources.m_sounds[(int)SoundId.ShowSeedPacketInfo],
				SoundInfo.SoundInfos[(int)SoundId.ShowSeedPacketInfo].volume, Vec2.Zero,
				this.m_appData.m_audioSystem);
		}
		
		/// <summary>
		/// Reverses PacketClicked: the card slides out over 0.2 s while the packet animates back to
		/// its saved pose and the dim layer fades over 0.4 s; DismissSeedsAnimationEnded finishes
		/// the cleanup.
		/// </summary>
		private void DismissSeeds(UIControl sender)
		{
			this.view.userInteractionEnabled = false;
			
			// Animate out the information window
			UIAnimation animation = new UIAnimation();
			animation.SetAnimationDuration(0.2f);
			animation.AddParameter(
				this.m_infoView, AnimatedParam.Center, Vec2.CGPointMake(this.InfoViewXPosOut, this.InfoViewYPos));
			animation.CommitAnimations();
			
			Vec2 newCenter = this.view.ConvertPoint(this.m_packetCenter);
			animation = new UIAnimation();
			animation.SetAnimationDuration(0.4f);
			animation.SetAnimationDidStopSelector(this.DismissSeedsAnimationEnded);
			animation.AddParameter(this.m_backgroundButton, AnimatedParam.Alpha, 0.0f);
			animation.AddParameter(this.m_selectedPacket, AnimatedParam.Transform, this.m_packetTransform);
			animation.AddParameter(this.m_selectedPacket, AnimatedParam.Rotation, this.m_packetRotation);
			animation.AddParameter(this.m_selectedPacket, AnimatedParam.Scale, this.m_packetScale);
			animation.CommitAnimations();
			
			AudioSystemUtils.Play(this.m_resources.m_sounds[(int)SoundId.SeedPacketInfo],
				SoundInfo.SoundInfos[(int)SoundId.SeedPacketInfo].volume, Vec2.Zero,
				this.m_appData.m_audioSystem);
		}
		
		/// <summary>
		/// Runs after the 0.4 s dismiss animation; input resumes only once the packet is back in
		/// the table.
		/// </summary>
		private void DismissSeedsAnimationEnded(object context)
		{
			this.SeedWasDismissed();
			
			this.view.userInteractionEnabled = true;
		}
		
		/// <summary>
		/// True while the info card is attached to a parent view.
		/// </summary>
		public bool IsSeedDisplayed()
		{
			return this.m_infoView.superview != null;
		}
		
		/// <summary>
		/// Fills m_seedForPacket with the group's available seeds in group order and pads the rest
		/// with -1, e.g. a 4-seed group whose second seed is unavailable gives s0, s2, s3, -1 and
		/// so on. Returns the number placed.
		/// </summary>
		private int ComputeWhichSeedsGoInEachPacket()
		{
			SeedGroup group = this.m_appData.m_seeds.m_groups[this.m_currentSeedGroup];
			
			int numSeedsInGroup = 0;
			for (int i = 0; i < group.m_count; ++i)
			{
				int seedIndex = group.m_seedIndices[i];
				if (this.m_appData.m_seeds.m_seeds[seedIndex].m_available)
				{
					this.m_seedForPacket[numSeedsInGroup++] = seedIndex;
				}
			}
			
			for (int i = numSeedsInGroup; i < PlantParams.MaxSeedPacketsPerGroup; ++i)
			{
				this.m_seedForPacket[i] = -1;
			}
			
			return numSeedsInGroup;
		}
		
		/// <summary>
		/// Removes the packets added by the last load; only slots below m_packetAddedCount are
		/// visited.
		/// </summary>
		private void UnloadPackets()
		{
			for (int i = 0; i < this.m_packetAddedCount; ++i)
			{
				if (this.m_packets[i] != null)
				{
					this.m_packets[i].RemoveFromSuperview();
					this.m_packets[i] = null;
				}
			}
		}
		
		/// <summary>
		/// Creates and starts the loading indicator and blocks input; the non-null field also marks
		/// that a load is running.
		/// </summary>
		private void DisplayActivityIndicator()
		{
			if (this.m_activityIndicator != null)
			{
				return; // Can be called from FlowerGarden:ShakeIt
			}
			
			this.view.userInteractionEnabled = false;
			this.m_activityIndicator = new UIActivityIndicatorView(
				UIActivityIndicatorViewStyle.UIActivityIndicatorViewStyleWhite);
			this.m_activityIndicator.StartAnimating();
			this.m_activityIndicator.center = Vec2.CGPointMake(280.0f, 13.0f);
		}
		
		/// <summary>
		/// Returns the group of the lowest-index seed flagged new whose group is available, or 0 if
		/// there is none.
		/// </summary>
		private int GetGroupOfFirstNewSeed(GameState gameState, Seeds seeds)
		{
			for (int seedIndex = 0; seedIndex < Seeds.MAX_SEED_COUNT; ++seedIndex)
			{
				if (gameState.m_packets[seedIndex].m_new)
				{
					int seedGroupIndex = seeds.m_seeds[seedIndex].m_group;
					if (seeds.m_groups[seedGroupIndex].m_available)
					{
						return seedGroupIndex;
					}
				}
			}
			
			return 0;
		}
		
		/// <summary>
		/// Announces new seeds once packets are on screen. If the first new seed is in another
		/// group it switches there and reloads; PacketsDoneLoading then calls back here to show the
		/// message.
		/// </summary>
		private void UnlockSeeds()
		{
			int newSeedCount = GameStateUtils.GetNewSeedCount(this.m_appData.m_gameState, this.m_appData.m_seeds);
			if (newSeedCount == 0)
			{
				return;
			}
			
			int groupOfNewSeed = this.GetGroupOfFirstNewSeed(this.m_appData.m_gameState, this.m_appData.m_seeds);
			if (this.m_currentSeedGroup != groupOfNewSeed)
			{
				this.SetCurrentSeedGroup(groupOfNewSeed);
				this.LoadPackagesInBackground();
				return;
			}
			
			StringBuilder sb = new StringBuilder(128);
			// More than two gives one counted message; otherwise the seeds are named, two or one,
			// from the current group only.
			if (newSeedCount > 2)
			{
				string str = Loc.NSLocalizedString("seeds_unlocked_many", null);
				string str2 = string.Format(str, newSeedCount);
				sb.Append(str2);
			}
			else
			{
				SeedGroup group = this.m_appData.m_seeds.m_groups[this.m_currentSeedGroup];
				int[] seedIndices = new int[2];
				int numUnlocked = this.GetUnlockedSeeds(seedIndices, this.m_appData.m_gameState.m_packets, group);
				if (numUnlocked == 2)
				{
					Seed seed0 = this.m_appData.m_seeds.m_seeds[seedIndices[0]];
					Seed seed1 = this.m_appData.m_seeds.m_seeds[seedIndices[1]];
					string str = Loc.NSLocalizedString("seeds_unlocked_two", null);
					string str2 = string.Format(str, seed0.m_name, seed1.m_name);
					sb.Append(str2);
				}
				else 
				{
					Seed seed0 = this.m_appData.m_seeds.m_seeds[seedIndices[0]];
					string str = Loc.NSLocalizedString("seeds_unlocked_one", null);
					string str2 = string.Format(str, seed0.m_name);
					sb.Append(str2);
				}
			}
			
			bool scrolledToNewPacket = false;
			
			// Clears every new flag, across all groups, so the announcement happens once; only
			// packets of the current group are raised and scrolled to.
			for (int seedIndex = 0; seedIndex < Seeds.MAX_SEED_COUNT; ++seedIndex)
			{
				if (this.m_appData.m_gameState.m_packets[seedIndex].m_new)
				{
					this.m_appData.m_gameState.m_packets[seedIndex].m_new = false;
					
					int seedGroup = this.m_appData.m_seeds.m_seeds[seedIndex].m_group;
					if (seedGroup != this.m_currentSeedGroup)
					{
						continue;
					}
					
					int packetIndex = this.GetPacketIndexFromSeed(seedIndex);
					
					UIButton packetButton = this.m_packets[packetIndex];
					if (packetButton != null)
					{
						// Re-adding moves the packet to the end of the child list, so taps test it
						// first.
						packetButton.RemoveFromSuperview();
						this.m_buttonContainerView.AddSubview(packetButton);
					}
					
					if (packetButton != null && !scrolledToNewPacket)
					{
						Vec2 packetPos = packetButton.center;
						
						Rect rect = Rect.CGRectMake(
							packetPos.x - 50.0f, packetPos.y - 100.0f + VertBorder, 100.0f, 200.0f);
						
						// Builds a zero-size rect half a screen up and left of the packet, shifted
						// by the packet's total offset, so the first new packet is scrolled toward
						// the screen center.
						rect = Rect.CGRectMake(
							packetPos.x - DeviceParams.ScreenWidth / 2,
							packetPos.y - DeviceParams.ScreenHeight / 2, 0, 0);
						
						rect += packetButton.TotalOffset(Vec2.Zero);
						
						this.m_scrollView.ScrollRectToVisible(rect, false);
						
						scrolledToNewPacket = true;
					}
				}
			}
			
			int currentUnlockedSeedCount = GameStateUtils.GetUnlockedSeedCount(this.m_appData.m_gameState, this.m_appData.m_seeds);
			
			// At exactly five unlocked seeds a hint is appended: keep growing if SeedsCommon was
			// purchased, otherwise visit the shop.
			if (currentUnlockedSeedCount == 5)
			{
				if (PurchaseUtils.WasPurchased(ProductId.SeedsCommon, this.m_appData.m_gameState))
				{
					sb.Append(" ");
					string str = Loc.NSLocalizedString("Continue growing flowers and sending bouquets to unlock more seeds.", null);
					sb.Append(str);
				}
				else
				{
					sb.Append(" ");
					string str = Loc.NSLocalizedString("Visit the Flower Shop to buy more types of seeds.", null);
					sb.Append(str);
				}
			}
			
			// Display congratulations message
			string congratulations = Loc.NSLocalizedString("Congratulations", null);
			MessageInfo messageInfo = new MessageInfo(congratulations, sb.ToString());
			messageInfo.m_displayDate = false;
			messageInfo.m_delay = 1.0f; // Will occur _after_ to packet animations end.
			this.m_parentViewController.DisplayMessage(messageInfo);
			
			// Saves so the cleared new flags persist.
			SerializationUtils.SaveGameState(this.m_appData.m_gameState);
			
			// clear the badge count
			this.tabBarItem.badgeValue = null;
		}
		
		/// <summary>
		/// Finds the slot showing seedIndex, or -1 if the seed has no packet.
		/// </summary>
		private int GetPacketIndexFromSeed(int seedIndex)
		{
			for (int i = 0; i < PlantParams.MaxSeedPacketsPerGroup; ++i)
			{
				if (this.m_seedForPacket[i] == seedIndex)
				{
					return i;
				}
			}
			
			return -1;
		}
		
		/// <summary>
		/// Clears to black and draws the view tree, then the title bar and page control, which live
		/// outside it; the page control sits just above the tab bar.
		/// </summary>
		public void DoFrame(float dt)
		{
			this.m_graphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);
			
			LanvaNor.Renderer.Instance.Wrap(false);
			LanvaNor.Renderer.Instance.EnableDepthBuffer(false);
			this.view.Draw(this.m_graphicsDevice, Vec2.Zero);
			this.m_titleBar.Draw(this.m_graphicsDevice, Vec2.Zero);
			this.m_pageControl.Draw(this.m_graphicsDevice, new Vec2(0.0f, DeviceParams.ScreenHeight - DeviceParams.UITabHeight - DeviceParams.UIPageControlHeight));
		}
		
		/// <summary>
		/// Installs this controller as the touch handler. During a load the unlock pass is left to
		/// PacketsDoneLoading.
		/// </summary>
		public override void TabViewControllerDidAppear()
		{
			this.m_openGLView.m_touchHandler = this;
			
			if (this.m_activityIndicator != null)
			{
				return;
			}
			
			this.UnlockSeeds();
			this.UpdateTitleBarButtons();
		}
		
		/// <summary>
		/// Ignores touches while input is disabled. Info card buttons get first claim; otherwise a
		/// touch over either scroll view starts tracking in both, with the vertical view as the
		/// initial target.
		/// </summary>
		public void TouchBegan(SingleTouchEvent touchEvent)
		{
			if (!this.view.userInteractionEnabled)
			{
				return;
			}
			
			this.m_touchStartPos = touchEvent.m_pos;
			this.m_touchMoved = false;
			
			if (this.IsSeedDisplayed())
			{
				if (this.m_plantSeedButton.TouchTargetBegan(touchEvent.m_pos))
				{
					return;
				}
				else if (this.m_shopButton.TouchTargetBegan(touchEvent.m_pos))
				{
					return;
				}
			}
			
			if (this.m_scrollView.HitTest(touchEvent.m_pos) != null ||
			    this.m_backgroundView.HitTest(touchEvent.m_pos) != null)
			{
				UIView.touchTarget = this.m_scrollView;
				this.m_scrollView.TouchBegan(touchEvent);
				this.m_backgroundView.TouchBegan(touchEvent);
			}
		}
		
		public void TouchMoved(SingleTouchEvent touchEvent)
		{
			if (!this.view.userInteractionEnabled)
			{
				return;
			}
			
			// A drag counts once it passes 5 pixels from the start.
			Vec2 diff = touchEvent.m_pos - this.m_touchStartPos;
			bool overThreshold = Vec2.Length(diff) > 5.0f;
			
			if (this.IsSeedDisplayed())
			{
				this.m_plantSeedButton.TouchTargetMoved(touchEvent.m_pos);
				this.m_shopButton.TouchTargetMoved(touchEvent.m_pos);
			}
			
			// The axis is chosen once per touch: the first move past the threshold with more
			// horizontal than vertical travel hands the touch to the paging view, e.g. a diff of
			// (8, 3) switches while (3, 8) stays vertical.
			if (overThreshold && UIView.touchTarget == this.m_scrollView && !this.m_touchMoved)
			{
				// Gesture recognition
				if (System.Math.Abs(diff.x) > System.Math.Abs(diff.y))
				{
					// We are swiping horizontally, so change direction
					UIView.touchTarget = this.m_backgroundView;
				}
			}
			
			if (UIView.touchTarget == this.m_scrollView)
			{
				// Each view sees only its own axis: x is zeroed for vertical scrolling, y for
				// paging, and the position is restored afterwards.
				Vec2 pos = touchEvent.m_pos;
				touchEvent.m_pos.x = 0.0f;
				this.m_scrollView.TouchMoved(touchEvent);
				touchEvent.m_pos = pos;
			}
			if (UIView.touchTarget == this.m_backgroundView)
			{
				Vec2 pos = touchEvent.m_pos;
				touchEvent.m_pos.y = 0.0f;
				this.m_backgroundView.TouchMoved(touchEvent);
				touchEvent.m_pos = pos;
			}
			
			if (overThreshold)
			{
				this.m_touchMoved = true;
			}
		}
		
		/// <summary>
		/// Ends any scroll, then resolves the tap in order: Plant button, Shop button, a tap inside
		/// the card (swallowed), the dim layer (dismiss), and finally a packet under an unmoved tap
		/// above the tab bar.
		/// </summary>
		public void TouchEnded(SingleTouchEvent touchEvent)
		{
			if (!this.view.userInteractionEnabled)
			{
				return;
			}
			
			if (UIView.touchTarget == this.m_scrollView)
			{
				this.m_scrollView.TouchEnded(touchEvent);
				UIView.touchTarget = null;
			}
			if (UIView.touchTarget == this.m_backgroundView)
			{
				this.m_backgroundView.TouchEnded(touchEvent);
				UIView.touchTarget = null;
			}
			
			if (this.IsSeedDisplayed())
			{
				if (this.m_plantSeedButton.TouchTargetEnded(touchEvent.m_pos))
				{
					this.PlantSeeds();
					return;
				}
				else if (this.m_shopButton.TouchTargetEnded(touchEvent.m_pos))
				{
					this.GoToFlowerShop();
					return;
				}
				else if (this.m_infoView.HitTest(touchEvent.m_pos) != null)
				{
					return;
				}
			}
			
			if (this.m_backgroundButton.superview != null && 
			    this.m_backgroundButton.HitTest(touchEvent.m_pos) != null)
			{
				this.DismissSeeds(this.m_backgroundButton);
				return;
			}
			
			if (!this.m_touchMoved && touchEvent.m_pos.y < DeviceParams.ScreenHeight - DeviceParams.UITabHeight)
			{
				// Walked from the last child down, so packets added or raised last win where
				// packets overlap.
				for (int i = this.m_buttonContainerView.subviews.Count-1; i >= 0; --i)
				{
					SeedPacketButton packetButton = this.m_buttonContainerView.subviews[i] as SeedPacketButton;
					if (packetButton != null)
					{
						if (packetButton.HitTest(touchEvent.m_pos) != null)
						{
							this.PacketClicked(packetButton);
							return;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Plants the selected packet's seed into the chosen pot, writes the plant group back into
		/// the garden, counts it and opens the plant care view. Does nothing if no pot is free.
		/// </summary>
		private void PlantSeeds()
		{
			int potIndex = this.GetIndexOfPotToPlant();
			
			if (potIndex == -1)
			{
				return;
			}
			
			PlantGroup plantGroup = this.m_appData.m_garden.m_plantGroups[potIndex];
			
			AudioSystemUtils.Play(this.m_resources.m_sounds[(int)SoundId.IconClick],
				SoundInfo.SoundInfos[(int)SoundId.IconClick].volume, Vec2.Zero,
				this.m_appData.m_audioSystem);
			
			int packetIndex = this.GetPacketIndex(this.m_selectedPacket);
			int seedIndex = this.m_seedForPacket[packetIndex];
			Seed seed = this.m_appData.m_seeds.m_seeds[seedIndex];
			// The plant group is built on a local copy and stored back below.
			PlantGroupUtils.Create(ref plantGroup, ref seed, 0.0f, 
				this.m_appData.m_random, TimeUtils.GetAbsoluteTime());
			
			this.m_appData.m_garden.m_plantGroups[potIndex] = plantGroup;
			++this.m_appData.m_gameState.m_stats.m_potsPlantedCount;
			AnalyticsUtils.RecordEvent("plant seed", "seed", seed.m_name, "pot", potIndex.ToString());
			
			this.m_parentViewController.DisplayPlantCareViewAnimated(true, potIndex);
		}
		
		/// <summary>
		/// Pot order: an explicitly set pot (used once), else the first empty pot in
		/// m_preferredGarden, else the first empty pot anywhere, or -1.
		/// </summary>
		private int GetIndexOfPotToPlant()
		{
			// First test if the index of the pot to plant has been specifically set
			if (this.m_potToPlant >= 0)
			{
				int potToPlant = this.m_potToPlant;
				this.m_potToPlant = -1;
				return potToPlant;
			}
			
			// Then test if an empty pot exists in a particular garden (from the magnifying glass button)
			int emptyPotIndex = FlowerGardenUtils.GetFirstEmptyPotInGarden(
				this.m_appData.m_garden, this.m_preferredGarden);
			if (emptyPotIndex >= 0)
			{
				return emptyPotIndex;
			}
			else
			{
				return FlowerGardenUtils.GetFirstEmptyPot(this.m_appData.m_garden);
			}
		}
		
		/// <summary>
		/// Plays the click sound and switches to the shop tab.
		/// </summary>
		private void GoToFlowerShop()
		{
			AudioSystemUtils.Play(this.m_resources.m_sounds[(int)SoundId.IconClick],
				SoundInfo.SoundInfos[(int)SoundId.IconClick].volume, Vec2.Zero,
				this.m_appData.m_audioSystem);
			
			this.m_parentViewController.SetActiveTab(TabName.Shop, -1);
		}
		
		/// <summary>
		/// Only single touches are handled; the other events are ignored.
		/// </summary>
		public void TouchCancelled(SingleTouchEvent touchEvent){}
		public void TwoTouchBegan(TwoTouchEvent touchEvent){}
		public void TwoTouchMoved(TwoTouchEvent touchEvent){}
		public void TwoTouchEnded(TwoTouchEvent touchEvent){}
		public void Shake(float timestamp){}
		
		/// <summary>
		/// Back closes the card if one is open; otherwise asks to exit.
		/// </summary>
		public void BackButton()
		{
			if (this.IsSeedDisplayed())
			{
				this.DismissSeeds(this.m_backgroundButton);
				return;
			}
			
			ExitConfirmation exitConfirmation = new ExitConfirmation();
			exitConfirmation.Show();
		}
		
		/// <summary>
		/// After paging settles, makes the group under the page current without another scroll, and
		/// reloads packets if the last page change unloaded them.
		/// </summary>
		private void UpdateVisibleSeeds()
		{
			if (this.m_loadingPackets || this.m_selectedPacket != null)
			{
				return;
			}
			
			int width = (int)this.m_backgroundView.width;
			// Whole pages scrolled, e.g. an offset of 650 on a 320-wide view is page 2.
			int page = (int)this.m_backgroundView.contentOffset.x / width;
			int currentGroup = SeedUtils.GetSeedGroupInPosition(this.m_appData.m_seeds, page);
			if (currentGroup == -1)
			{
				return;
			}
			
			this.SetCurrentSeedGroup(currentGroup, false);
			
			// Slot 0 is empty after UnloadPackets in ScrollViewDidScroll, meaning the group
			// changed and needs loading.
			if (this.m_packets[0] == null)
			{
				// Paging stays off and m_loadingPackets stays set until PacketsDoneLoading.
				this.m_backgroundView.scrollEnabled = false;
				this.m_loadingPackets = true;
				this.LoadPackagesInBackground();
			}
		}
		
		/// <summary>
		/// Snap first updates page tracking, then loads the settled group.
		/// </summary>
		public void ScrollViewDidSnap(UIScrollView sender)
		{
			this.ScrollViewDidScroll(sender);
			this.UpdateVisibleSeeds();
		}
		
		public void ScrollViewDidEndDragging(UIScrollView sender){}
		
		/// <summary>
		/// Tracks the page while dragging: once the offset is a full width past the current page
		/// and a neighbour exists, the page and group switch and old packets are unloaded, e.g.
		/// currentPage 1, width 320 and offset 640 give 320 and move to page 2. Then keeps the
		/// vertical scroll view near the visible offset.
		/// </summary>
		private void ScrollViewDidScroll(UIScrollView sender)
		{
			if (this.m_loadingPackets || this.m_selectedPacket != null)
			{
				return;
			}
			
			int backgroundViewWidth = this.m_backgroundView.frame.size.width;
			int screenOffsetFromCurrentPage = (int)this.m_backgroundView.contentOffset.x - this.m_pageControl.currentPage * backgroundViewWidth;
			
			if ((screenOffsetFromCurrentPage >= backgroundViewWidth && this.m_pageControl.currentPage < this.m_pageControl.numberOfPages - 1) ||
			    (screenOffsetFromCurrentPage <= -backgroundViewWidth && this.m_pageControl.currentPage > 0))
			{
				// Sign.Do of the offset picks the direction; nothing changes if that page has no
				// group or its group is already current.
				int currentPage = this.m_pageControl.currentPage + Sign.Do(screenOffsetFromCurrentPage);
				int currentGroup = SeedUtils.GetSeedGroupInPosition(this.m_appData.m_seeds, currentPage);
				if (currentGroup == -1 || currentGroup == this.m_currentSeedGroup)
				{
					return;
				}
				
				this.UnloadPackets();
				this.m_currentSeedGroup = currentGroup;
				this.m_pageControl.currentPage = currentPage;
				this.UpdateTitleBarTitle();
				this.UpdateTitleBarButtons();
				this.m_scrollView.scrollPosition.y = 0;
			}
			
			// Shifts the vertical scroll view by a page width when it falls a full width behind or
			// ahead of the visible offset, so it follows the user.
			if (this.m_scrollView.x + this.m_scrollView.width < this.m_backgroundView.contentOffset.x)
			{
				this.m_scrollView.x += this.m_backgroundView.width;
			}
			if (this.m_scrollView.x - this.m_scrollView.width > this.m_backgroundView.contentOffset.x)
			{
				this.m_scrollView.x -= this.m_backgroundView.width;
			}
		}
	}
}
