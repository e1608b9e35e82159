/*
 * Shows a paging strip of background thumbnails that slides up over the bouquet screen and lets
 * the player pick a bouquet background. Pages whose point threshold is above the player's green
 * thumb points show a locked image, and scrolling to one shows how many points are needed.
 * Reaching an unlocked page applies it at once through the parent. The caller feeds touches in
 * through the HandleTouch methods and calls SlideIn to show the strip. Dismissal animates the
 * strip down and only then calls BouquetBackgroundSelectDismissed on the parent.
 */
namespace FlowerGarden
{

public class BouquetBackgroundSelectViewController : 
    UIViewController, 
    UIScrollViewDelegate
{
    /// <summary>
    /// Tag for the "new" badge. Thumbnail views use tags 1 to 13, so a lookup by this tag can match
    /// only a badge.
    /// </summary>
    private const int NewBadgeTag = 100;

    public BouquetBackgroundSelectViewController(
        BouquetViewController parent,
        AppData appData,
        AudioSystem audio,
        Resources resources
        ) {
        m_parent = parent;
        m_appData = appData;
        m_audio = audio;
        m_resources = resources;

        // View setup runs directly from the constructor, so all views exist once construction
        // returns.
        ViewDidLoad();
    }
    
    /// <summary>
    /// Drops the view references; Dealloc calls this before the base cleanup.
    /// </summary>
    private void ViewDidUnload()
    {
        m_dismissButton = null;
        m_unlockView = null;
        m_unlockLabel = null;
        m_bottomView = null;
        m_scrollView = null;
   }

    public override void Dealloc()
    {
        ViewDidUnload();
        base.Dealloc();
    }

    /// <summary>
    /// Builds one page per background in index order, so scroll view subview i is background i;
    /// SetCurrentPage relies on this.
    /// </summary>
    private void ViewDidLoad()
    {
        InitUIKit();

        m_scrollView.callback = this;

        UIImage lockedImage = UIImageUtils.CreateUIImageFromFile("BouquetBackgroundThumbLocked");

        float width = m_scrollView.width;

        // The first page is centered in the scroll view and each later one sits one width further
        // right, so width 91 gives centers at 45.5, 136.5, 227.5 and so on.
        Vec2 pos = Vec2.CGPointMake(m_scrollView.width / 2, m_scrollView.height / 2);
        for (int x = 0; x < BouquetParams.BackgroundTextureCount; ++x)
        {
            // load
            UIImage thumbImage = null;
            int neededPoints = BouquetParams.BackgroundInfos[x].pointsToUnlock;
            // A page is unlocked when the player's green thumb points reach its threshold;
            // TornPaper, for example, needs 800.
            bool unlocked = neededPoints <= m_appData.m_gameState.m_greenThumbPoints;
            if (unlocked)
            {
                string name = BouquetParams.BackgroundInfos[x].name;
                string imageName = System.IO.Path.Combine("BouquetBackgrounds", "BouquetBackgroundThumb" + name);

                thumbImage = UIImageUtils.CreateUIImageFromFile(imageName);

            }
            else
            {
                // All locked pages share one locked image instance.
                thumbImage = lockedImage;
            }

			
            UIImageView iv = new UIImageView(Rect.Zero, "imgView");
            iv.image = thumbImage;
            iv.tag = x + 1;
            iv.frame = Rect.CGRectMake(0, 0, width, width);
            iv.center = pos;
			
            // A page at index 8 checks bit 2 (value 4) of the seen flags; if that bit is clear, it
            // gets a badge.
            if (unlocked && (x >= BouquetParams.UnlockedBackgroundCountByDefault))
            {
                bool seenBefore = ((m_appData.m_gameState.m_stats.m_seenBouquetBackgroundFlags & (1 << (x - BouquetParams.UnlockedBackgroundCountByDefault))) != 0);
                if (!seenBefore)
                {
                    UIImage newBadgeImage = UIImageUtils.CreateUIImageFromFile("NewBadge");
                    UIImageView niView = new UIImageView(Rect.Zero, "newBadge");
                    niView.frame = Rect.CGRectMake(0, 0, width / 2, width / 3);
                    niView.image = newBadgeImage;
                    niView.tag = NewBadgeTag;
                    iv.AddSubview(niView);
                }
            }
			
			
            m_scrollView.AddSubview(iv);

            pos.x += width;
        }
		
        // The content is 13 page widths wide, and paging makes the scroll view stop on whole
        // pages.
        m_scrollView.pagingEnabled = true;
        m_scrollView.contentSize = Size.CGSizeMake(BouquetParams.BackgroundTextureCount * width, m_scrollView.height);
        m_scrollView.virtualSize = new Vec2(BouquetParams.BackgroundTextureCount * width, 0);
    }

    /// <summary>
    /// Lays out a dismiss button covering the area above the tab bar. Inside it sits a bottom strip
    /// one fifth of the screen height, holding a centered scroll view, plus an unlock message label
    /// in the middle of the screen.
    /// </summary>
    private void InitUIKit()
    {
        int screenWidth = DeviceParams.ScreenWidth;
        int screenHeight = DeviceParams.ScreenHeight;
        // A 480-high screen gives a 96-high strip.
        int bottomViewHeight = screenHeight / 5;
        
        float tabHeight = DeviceParams.UITabHeight;
        
        view.frame = Rect.CGRectMake(0, 0, screenWidth, screenHeight - tabHeight);
        m_dismissButton = new UIButton(Rect.Zero, "dismissButton");
        m_dismissButton.frame = view.frame;
        view.AddSubview(m_dismissButton);
        
        
        m_bottomView = new UIImageView(Rect.Zero, "bottomView");
        // Placing the strip at screenHeight minus tabHeight minus its own height puts its bottom
        // edge on the top of the tab bar.
        m_bottomView.frame = Rect.CGRectMake(0, screenHeight - tabHeight - bottomViewHeight, screenWidth, bottomViewHeight);
        m_bottomView.image = UIImageUtils.CreateUIImageFromFile("BouquetBackgroundSelectionBackground");
        m_dismissButton.AddSubview(m_bottomView);
        
        m_scrollView = new UIScrollView("scrollView");

        m_scrollView.frame = Rect.CGRectMake(0, 0, screenWidth, bottomViewHeight);

        // The scroll view, and so each page, is 0.284375 of the screen width, so a 320-wide screen
        // gives exactly 91.
        int scrollViewWidth = (int)System.Math.Round(screenWidth * 0.284375f);
        m_scrollView.frame = Rect.CGRectMake((screenWidth - scrollViewWidth) / 2, 0, scrollViewWidth, bottomViewHeight);
        
        
        m_bottomView.AddSubview(m_scrollView);
        
        m_unlockView = new UIImageView(Rect.Zero, "unlockView"); 
        
        m_dismissButton.AddSubview(m_unlockView);
        
        m_unlockLabel = new UILabel("unlockLabel");
		
        // The label starts at 10 percent of the width and 30 percent of the height and spans 80
        // percent of the width; SetCurrentPage resets its height to fit the text.
        m_unlockLabel.frame = Rect.CGRectMake(screenWidth * 0.1f, screenHeight * 0.3f, screenWidth * 0.8f, screenHeight);
        InitLabel(m_unlockLabel);
        m_unlockView.AddSubview(m_unlockLabel);
    }
    
    private void InitLabel(UILabel label)
    {
        label.font = LanvaNor.Renderer.Instance.LoadFont("droid14");
        label.multiLine = true;
        label.alignCenter = true;
        label.backgroundColor = Color.Black;
        label.alpha = 0.5f;
        label.drawBackground = true;
        label.drawShadow = false;
        label.textColor = Color.White;
        label.centerVertical = true;
    }

    /// <summary>
    /// Blocks input, hides the label, jumps without animation to the page for backgroundIndex, and
    /// moves the strip just below the view. The strip then slides up over 0.2 seconds, and
    /// SlideInAnimationEnded turns input back on.
    /// </summary>
    public void SlideIn(int backgroundIndex)
    {
        view.userInteractionEnabled = false;
        
        m_unlockLabel.alpha = 0;
        
        // The page for index i starts at i times the page width, so index 3 with width 91 starts
        // at 273.
        Rect pageRect = Rect.CGRectMake(backgroundIndex * m_scrollView.width, 0, m_scrollView.width, m_scrollView.height);
        m_scrollView.ScrollRectToVisible(pageRect, false);
        
        m_bottomView.y = view.height;
        
        UIAnimation anim = new UIAnimation();
        anim.SetAnimationDuration(0.2f);
        anim.SetAnimationCurve(UIViewAnimationCurve.UIViewAnimationCurveEaseOut);
        anim.SetAnimationDidStopSelector(SlideInAnimationEnded);
        anim.AddParameter(m_bottomView, AnimatedParam.Y, view.height - m_bottomView.height);
        anim.CommitAnimations();
    }

    private void SlideInAnimationEnded(object context)  
    {
        view.userInteractionEnabled = true;
    }

    /// <summary>
    /// Blocks input and slides the strip below the view over 0.15 seconds; the parent is told only
    /// when the animation ends.
    /// </summary>
    private void Dismiss()
    {
        view.userInteractionEnabled = false;
		
        UIAnimation anim = new UIAnimation();
        anim.SetAnimationDuration(0.15f);
        anim.SetAnimationCurve(UIViewAnimationCurve.UIViewAnimationCurveEaseIn);
        anim.SetAnimationDidStopSelector(SlideOutAnimationEnded);
        anim.AddParameter(m_bottomView, AnimatedParam.Y, view.height);
        anim.CommitAnimations();
    }
    
    private void SlideOutAnimationEnded(object context)  
    {
        view.userInteractionEnabled = true;
        m_parent.BouquetBackgroundSelectDismissed();
    }
    
    /// <summary>
    /// The page is the content offset divided by the page width, rounded to the nearest whole
    /// number: offset 200 with width 91 gives 2.197, so page 2. Ending a drag computes the page the
    /// same way.
    /// </summary>
    public void ScrollViewDidSnap(UIScrollView sender)
    {
        float pageWidth = m_scrollView.width;

        int currentPage = (int)System.Math.Round(m_scrollView.contentOffset.x / pageWidth);

        SetCurrentPage(currentPage);
    }

    public void ScrollViewDidEndDragging(UIScrollView sender)
    {
        float pageWidth = m_scrollView.width;

        int currentPage = (int)System.Math.Round(m_scrollView.contentOffset.x / pageWidth);

        SetCurrentPage(currentPage);
    }
    
    private void SetCurrentPage(int currentPage)
    {
        // An offset outside the 13 pages gives no page, and nothing changes.
        if (currentPage < 0 || currentPage >= BouquetParams.BackgroundTextureCount) 
			return;
		
        // set seen
        UIView pageView = m_scrollView.subviews[currentPage];
        // Viewing a page removes its badge and records it as seen in the game stats.
        UIView newBadge = pageView.ViewWithTag(NewBadgeTag);
        if (newBadge != null)
        {
            newBadge.RemoveFromSuperview();
        }
		
        // The seen bit is the page index minus UnlockedBackgroundCountByDefault, so page 8 sets
        // bit 2.
        m_appData.m_gameState.m_stats.m_seenBouquetBackgroundFlags |= (uint)(1 << (currentPage - BouquetParams.UnlockedBackgroundCountByDefault));
		
        // Unlock is checked again against the current points. A page that became unlocked after
        // the strip was built is applied even though its thumbnail still shows the locked image.
        int neededPoints = BouquetParams.BackgroundInfos[currentPage].pointsToUnlock;
        if (neededPoints <= m_appData.m_gameState.m_greenThumbPoints)
        {
            m_parent.SetBackground(currentPage);

            // The lock message is faded out only if it is showing.
            if (m_unlockLabel.alpha > 0.0f)
            {
                UIAnimation anim = new UIAnimation();
                anim.SetAnimationDuration(0.08f);
                anim.AddParameter(m_unlockLabel, AnimatedParam.Alpha, 0.0f);
                anim.CommitAnimations();
            }
        }
        else
        {
            string text = Loc.NSLocalizedString("Earn {0} Green Thumb Points to unlock this background", "String indicating how many Green Thumb Points the user needs to unlock this background.");
            // The message is filled in with the needed points, and the label height is set to
            // twice the text height.
            m_unlockLabel.text = System.String.Format(text, neededPoints);
            m_unlockLabel.height = m_unlockLabel.TextHeight() * 2.0f;
            // The message fades in only when the label is not already at least half visible.
            if (m_unlockLabel.alpha < 0.5f)
            {
                UIAnimation anim = new UIAnimation();
                anim.SetAnimationDuration(0.08f);
                anim.AddParameter(m_unlockLabel, AnimatedParam.Alpha, 1.0f);
                anim.CommitAnimations();
            }
        }
    }
    
    /// <summary>
    /// A touch that starts on the bottom strip goes to the scroll view, which then captures the
    /// later moves and the end; every touch is reported as handled.
    /// </summary>
    public bool HandleTouchBegan(SingleTouchEvent touchEvent)
    {
        if (m_bottomView.HitTest(touchEvent.m_pos) != null)
        {
            m_scrollView.TouchBegan(touchEvent);
            UIView.touchTarget = m_scrollView;
        }
        
        return true;
    }

    public bool HandleTouchMoved(SingleTouchEvent touchEvent)
    {
        if (UIView.touchTarget == m_scrollView)
        {
            m_scrollView.TouchMoved(touchEvent);
        }
        
        return true;
    }

    /// <summary>
    /// Ending a captured touch releases the capture. Any other touch that ends inside the dismiss
    /// button but outside the strip closes the picker.
    /// </summary>
    public bool HandleTouchEnded(SingleTouchEvent touchEvent)
    {
        if (UIView.touchTarget == m_scrollView)
        {
            m_scrollView.TouchEnded(touchEvent);
            UIView.touchTarget = null;
            return true;
        }

        if (m_dismissButton.HitTest(touchEvent.m_pos) != null)
        {
            if (m_bottomView.HitTest(touchEvent.m_pos) == null)
            {
                Dismiss();
            }
        }
        
        return true;
    }
    
    /// <summary>
    /// The back button closes the picker with the same animation as an outside tap.
    /// </summary>
    public void BackButton()
    {
        Dismiss();
    }
    
    private BouquetViewController m_parent;
    private AppData m_appData; // not owned
    private AudioSystem m_audio; // not owned
    private Resources m_resources; // not owned

    private UIButton m_dismissButton;
    private UIImageView m_unlockView;
    private UILabel m_unlockLabel;
    private UIImageView m_bottomView;
    private UIScrollView m_scrollView;
}
} // end namespace FlowerGarden
