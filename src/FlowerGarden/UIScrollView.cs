/*
 * A scrolling container that moves its subviews by dragging, followed by momentum or page
 * snapping. Touch methods update scrollPosition, clamped by ValidPosition to the range set by
 * virtualSize, and mirror it into contentOffset. Draw then renders children shifted by that
 * position and, once the finger is up, advances the free scroll or the snap toward a page, firing
 * the delegate's end-drag and snap callbacks. virtualSize has to be set, for example by
 * CalculateVirtualSize, before scrolling can move anything.
 */
using System;

namespace FlowerGarden
{
    public class UIScrollView : UIView
    {
        public bool pagingEnabled;

        public UIScrollViewDelegate callback;

        /// <summary>
        /// When set through Scroll it lies between frame size minus virtualSize and zero on each
        /// axis; it is always the negative of contentOffset.
        /// </summary>
        public Vec2 scrollPosition;

        public bool showsVerticalScrollIndicator;

        public bool decelerating;

        private const float FlickMinSpeed = 200.0f;

        private bool flickInProgress;

        private float flickTargetPage;

        private Vec2 scrollStartFinger;

        private Vec2 scrollStartPos;

        private DateTime scrollStartTime;

        public Vec2 virtualSize;

        public bool scrollEnabled = true;

        private Vec2 lastTouchPos;

        private Vec2 lastScrollDelta;

        private DateTime lastTouchTime;

        /// <summary>
        /// Set by the first move and cleared only when the touch ends, so while it is set Draw
        /// applies no momentum or snapping.
        /// </summary>
        private bool scrolledThisFrame;

        private bool touchEndedThisFrame;
        
        public UIScrollView(string name) : base(name) {
            
        }

        public void ScrollRectToVisible(Rect area, bool animated)
        {
            if (!animated)
            {
                // Places the area's left and bottom edges at the view origin, without clamping.
                scrollPosition = new Vec2(-area.left, -area.bottom);
                contentOffset = scrollPosition*-1.0f;
            }
            else
            {
                // The animated case only chooses a target page; Draw moves toward it, and only
                // when pagingEnabled is set.
                flickInProgress = true;
                float pageWidth = frame.Width;
                var newpos = new Vec2(-area.left, -area.bottom);
                flickTargetPage = (float)Math.Round(newpos.x/pageWidth);
                var currentPagePosition = new Vec2(flickTargetPage*pageWidth, newpos.y);
                currentPagePosition = ValidPosition(currentPagePosition);
                flickTargetPage = (float)Math.Round(currentPagePosition.x/pageWidth);
            }
        }
        
        public void Stop()
        {
            lastScrollDelta = Vec2.Zero;
        }

        public virtual Vec2 CalculateVirtualSize()
        {
            // Starts from the frame size so the content is never smaller than the view, then grows
            // to the furthest right and top edge of any child.
            var size = new Vec2(frame.Width, frame.Height);
            foreach (UIView child in subviews)
            {
                var childFrame = child.frame;
                if (childFrame.right > size.x)
                {
                    size.x = childFrame.right;
                }
                if (childFrame.top > size.y)
                {
                    size.y = childFrame.top;
                }
            }
            virtualSize = size;
            return size;
        }
		
        public virtual void TouchBegan(SingleTouchEvent touchEvent)
        {
            if (!scrollEnabled)
            {
                return;
            }
            
            scrollStartFinger = touchEvent.m_pos;
            scrollStartTime = DateTime.Now;
            scrollStartPos = scrollPosition;
            flickInProgress = false;
            lastTouchPos = touchEvent.m_pos;
            lastTouchTime = scrollStartTime;
        }
		
        public virtual void TouchMoved(SingleTouchEvent touchEvent)
        {
            if (!scrollEnabled)
            {
                return;
            }
            // Scrolls by the movement since the last event, not since the touch began, and keeps
            // that step for momentum.
            var delta = touchEvent.m_pos - lastTouchPos;
            Scroll(delta);
            lastTouchPos = touchEvent.m_pos;
            lastTouchTime = DateTime.Now;
            lastScrollDelta = delta;
            scrolledThisFrame = true;
        }
        
        private void Scroll(Vec2 delta)
        {
            scrollPosition = ValidPosition(scrollPosition+delta);
            contentOffset = scrollPosition*-1.0f;
        }
        
        private Vec2 ValidPosition(Vec2 pos)
        {
            var newpos = pos; 
            // With zero virtualSize the lower bound is the frame size itself, so each axis ends up
            // clamped to 0 and nothing scrolls.
            if (newpos.x < (frame.Width - virtualSize.x))
            {
                newpos.x = frame.Width - virtualSize.x;
            }
            if (newpos.x > 0)
            {
                newpos.x = 0;
            }
            if (newpos.y < (frame.Height - virtualSize.y))
            {
                newpos.y = frame.Height - virtualSize.y;
            }
            if (newpos.y > 0)
            {
                newpos.y = 0;
            }
            return newpos;
        }
		
        public virtual void TouchEnded(SingleTouchEvent touchEvent)
        {
            if (!scrollEnabled)
            {
                return;
            }
			
            scrolledThisFrame = false;
            touchEndedThisFrame = true;
			
            if (pagingEnabled)
            {
                var delta = touchEvent.m_pos - lastTouchPos;
                // Speed comes only from the last segment, from the final move to the release: 10
                // units in 0.02 seconds is 500, which counts as a flick when ScreenScaleX is 1.
                var timeDelta = (float)(DateTime.Now - lastTouchTime).TotalSeconds;
                if (timeDelta != 0.0f)
                {
                    float flickSpeed = Math.Abs(delta.x) / timeDelta;
                    if (flickSpeed >= UIScrollView.FlickMinSpeed*DeviceParams.ScreenScaleX)
                    {
                        flickInProgress = true;
                        float pageWidth = frame.Width;
                        float scrollStartPage = (float)Math.Round(scrollStartPos.x/pageWidth);
                        flickTargetPage = (float)Math.Round(scrollPosition.x/pageWidth);
                        // If rounding alone would land back on the starting page, the flick steps
                        // one page in its direction; dragging left makes the position more
                        // negative, which selects the next page.
                        if (scrollStartPage == flickTargetPage)
                        {
                            if (delta.x < 0)
                            {
                                flickTargetPage--;
                            }
                            else
                            {
                                flickTargetPage++;
                            }
                        }
                        var currentPagePosition = new Vec2(flickTargetPage*pageWidth, scrollPosition.y);
                        currentPagePosition = ValidPosition(currentPagePosition);
                        // Clamping and then rounding again keeps the target on a page the content
                        // can reach.
                        flickTargetPage = (float)Math.Round(currentPagePosition.x/pageWidth);
                    }
                }
            }
        }

        public override void Draw(GraphicsDevice graphicsDevice, Vec2 offset)
        {
            foreach (UIView child in subviews)
            {
                child.Draw(graphicsDevice, NewOffset(offset+scrollPosition));
            }
            // The end-drag callback fires once, on the first draw after the release.
            if (touchEndedThisFrame)
            {
                touchEndedThisFrame = false;
                if (callback != null)
                {
                    callback.ScrollViewDidEndDragging(this);
                }
            }
            decelerating = false;
            if (!scrolledThisFrame)
            {
                if (pagingEnabled)
                {
                    float stepX = frame.Width;
                    float curX = scrollPosition.x;
                    float pageX = curX/stepX;
                    float round = (float)Math.Round(pageX);
                    if (flickInProgress)
                    {
                        round = flickTargetPage;
                    }
                    float delta = (round - pageX)*stepX;
                    if (Math.Abs(delta) > 0.0f)
                    {
                        decelerating = true;
                        bool snapped = false;
                        // Moves at most a tenth of a page per frame and snaps when the rest fits
                        // in one step: width 320 at x -100 targets page 0, steps by 32 to -68, -36
                        // and -4, then snaps to 0.
                        float snapThreshold = stepX/10.0f;
                        float partialDelta = Clamp.Do(-snapThreshold, snapThreshold, delta);
                        if (Math.Abs(delta-partialDelta) < 0.01)
                        {
                            if (partialDelta != delta)
                            {
                                partialDelta = delta;
                            }
                            snapped = true;
                        }
                        Scroll(new Vec2(partialDelta, 0f));
                        if (snapped)
                        {
                            // Writes the exact page position after the step so rounding drift
                            // cannot leave it off by a fraction.
                            scrollPosition.x = (float)Math.Round(round*stepX);
                            contentOffset.x = -scrollPosition.x;
                            if (callback != null)
                            {
                                callback.ScrollViewDidSnap(this);
                            }
                            flickInProgress = false;
                        }
                    }
                }
                else
                {
                    // Without paging, the last drag step decays by 10 percent each frame; Stop
                    // zeroes it to halt the glide.
                    lastScrollDelta *= 0.9f;
                    Scroll(lastScrollDelta);
                }
            }
        }
        
        protected override Vec2 ScrolledOffset(Vec2 offset)
        {
            return offset + scrollPosition;
        }
    }
}
