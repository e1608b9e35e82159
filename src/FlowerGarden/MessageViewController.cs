/*
 * Shows a modal popup with a title, a message and an optional date over a dimmed full-screen
 * background. Messages are queued, up to eight, and shown one at a time. Display stores a message
 * and, if the queue was empty, schedules the first one after its delay. DisplayNextMessage
 * animates slot 0 into view. A tap on the background or the back button calls Dismiss, and
 * DismissAnimationEnded then removes the popup, notifies the message's delegate, shifts the queue
 * and shows the next message. Input on the parent is switched off while the popup animates in or
 * out.
 */
using UnityEngine;
using LanvaNor;

namespace FlowerGarden
{
public class MessageViewController : UIViewController, ITouchHandler
{
    /// <summary>
    /// Builds all subviews at once. parent is the view the popup is added to and whose frame it
    /// copies. soundId indexes both the loaded sounds and SoundInfo.SoundInfos.
    /// </summary>
    public MessageViewController(UIView parent, Resources resources, AudioSystem audio, int soundId)
    {
        m_parent = parent;
        m_resources = resources;
        m_audioSystem = audio;
        m_soundId = soundId;
        ViewDidLoad();
    }
    private void ViewDidLoad()
    {
        int screenWidth = DeviceParams.ScreenWidth;
        int screenHeight = DeviceParams.ScreenHeight;
        Rect r = Rect.CGRectMake(0, 0, screenWidth, screenHeight);
        // The full-screen button is both the dimming layer and the tap target that dismisses the
        // popup.
        m_background = new UIButton(r, "background");
        m_background.background = UIImageUtils.CreateUIImageFromFile("white");
        m_background.backgroundColor = Color.Black;
        m_background.alpha = 0.4f;
        view.AddSubview(m_background);

        float uiScale = DeviceParams.ScreenScaleMin;
    
        m_mainView = new UIImageView(Rect.Zero, "mainView");
        UIImage image = UIImageUtils.CreateUIImageFromFile("Paper");
        m_mainView.image = image;
        // The paper panel is 256x170 scaled by the smaller screen scale, then centred. For
        // example, a scale of 1.5 on an 800x480 screen gives a 384x255 panel at (208, 113).
        int width = (int)(256 * uiScale);
        int height = (int)(170 * uiScale);
        int x = screenWidth/2 - width/2;
        int y = screenHeight/2 - height/2;
        m_mainView.frame = Rect.CGRectMake(x, y, width, height);
        m_background.AddSubview(m_mainView);
    
        m_logo = new UIImageView(Rect.Zero, "logo");
        m_logo.image = UIImageUtils.CreateUIImageFromFile("FlowerGardenSeed");
        // The logo's offsets come from the panel height, and its square size comes from the panel
        // width.
        m_logo.frame = Rect.CGRectMake(height * 0.12f, height * 0.15f, width * 0.1f, width * 0.1f);
        m_logo.inheritScale = true;
        m_mainView.AddSubview(m_logo);

        m_date = new UILabel("date");
        Rect dateRect = Rect.CGRectMake(width * 0.5f, height * 0.12f, width * 0.35f, height * 0.1f);
        m_date.frame = dateRect;
        m_date.font = LanvaNor.Renderer.Instance.LoadFont("droid14");
        // Label scales are written relative to a screen scale of 1.5, so at uiScale 1.5 each label
        // uses its constant unchanged.
        m_date.scale = 0.785714285714286f * uiScale / 1.5f;
        m_date.alignRight = true;
        m_date.inheritScale = true;
        m_mainView.AddSubview(m_date);

        m_title = new UILabel("title");
        Rect titleRect = Rect.CGRectMake(width * 0.2f, height * 0.15f, width * 0.6f, height * 0.2f);
        m_title.frame = titleRect;
        m_title.font = LanvaNor.Renderer.Instance.LoadFont("droid20bold");
        m_title.scale = 0.7f * uiScale / 1.5f;
        m_title.alignCenter = true;
        m_title.multiLine = true;
        m_title.centerVertical = true;
        m_title.textColor = Color.White;
        m_title.shadowColor = Color.Black;
        m_title.inheritScale = true;
        m_mainView.AddSubview(m_title);
    
        m_message = new UILabel("message");
        Rect messageRect = Rect.CGRectMake(width * 0.1f, height * 0.45f, width * 0.75f, height * 0.3f);
        m_message.frame = messageRect;
        m_message.font = LanvaNor.Renderer.Instance.LoadFont("droid14");
        m_message.scale = 0.857142857142857f * uiScale / 1.5f;
        m_message.alignCenter = true;
        m_message.multiLine = true;
        m_message.centerVertical = true;
        m_message.inheritScale = true;
        m_mainView.AddSubview(m_message);
    }
    /// <summary>
    /// Only drops the references; the views are not removed from their parents here.
    /// </summary>
    private void ViewDidUnload()
    {
        m_title = null;
        m_message = null;
        m_background = null;
        m_mainView = null;
        m_date = null;
    }
    public override void Dealloc()
    {
        ViewDidUnload();

        base.Dealloc();
    }

    #region User interface

    private UIButton m_background;
    private UIImageView m_mainView;
    private UIImageView m_logo;
    private UILabel m_title;
    private UILabel m_message;
    private UILabel m_date;
    private const int MaxMessageCount = 8;
    /// <summary>
    /// Fixed-size FIFO queue. Slot 0 is the message on screen and m_messageCount counts the filled
    /// slots, so at most eight messages may be pending at once.
    /// </summary>
    private MessageInfo[] m_infos = new MessageInfo[MaxMessageCount];
    private int m_messageCount;
    private Resources m_resources;
    private AudioSystem m_audioSystem;
    private int m_soundId;
    private UIView m_parent;

    #endregion
    
    #region Display / Dismiss message

    public void Display(MessageInfo info)
    {
        // The popup is resized to match the parent's current frame on every call.
        view.frame = m_parent.frame;
        // Only the first message into an empty queue schedules a display. Later messages wait
        // until the current one is dismissed.
        if (m_messageCount == 0)
        {
            UIAnimation.PerformSelector(new UIAnimation.AnimationDidStopSelector(DisplayNextMessage), info.m_delay);
        }
        m_infos[m_messageCount++] = info;
    }

    private float slowAnim = 1.0f;

    /// <summary>
    /// Called by the delayed selector for the first message, and directly from
    /// DismissAnimationEnded for each message after it.
    /// </summary>
    private void DisplayNextMessage(System.Object context)
    {
        if (m_messageCount <= 0)
        {
            return;
        }

        MessageInfo info = m_infos[0];
        if (info.m_delegate != null)
        {
            // The delegate is notified before the labels are filled and the popup is attached.
            info.m_delegate.MessageWillAppear(info.m_context);
        }
        m_title.text = info.m_title;
        m_message.text = info.m_message;
        m_date.hidden = info.m_displayDate ? false : true;
        if (info.m_displayDate)
        {
            m_date.text = System.DateTime.Now.ToShortDateString();
        }

        // Parent input stays off until the last scale step ends in DisplayAnimationEnded.
        m_parent.userInteractionEnabled = false;
        m_parent.AddSubview(view);
        // Resetting alpha to zero and the panel to identity clears any state left by an earlier
        // show or dismiss.
        m_background.alpha = 0.0f;
        m_mainView.transform = Mat4.Identity;
    
        // fade-in background
        UIAnimation animation = new UIAnimation();
        animation.SetAnimationDuration(0.24f * slowAnim);
        animation.AddParameter(m_background, AnimatedParam.Alpha, 0.4f);
        animation.CommitAnimations();

        // scale-in main view
        Mat4 m0 = Mat4.Identity;
        // Three chained steps make a bounce. With scaleDur 0.4 and slowAnim 1: 0.5 to 1.15 over
        // 0.16 s, then 1.15 to 0.9 from 0.16 s to 0.32 s, then 0.9 to 1.0 from 0.32 s to 0.4 s.
        m0.v0.x = m0.v1.y = 0.5f;
        m_mainView.transform = m0;
        // At each stage the scale field is kept in step with the diagonal of the transform.
        m_mainView.scale = m0.v0.x;
        float scaleDur = 0.4f;
        Mat4 m1 = m0;
        m1.v0.x = m1.v1.y = 1.15f;
        animation = new UIAnimation();
        animation.SetAnimationDuration(0.4f * scaleDur * slowAnim);
        animation.AddParameter(m_mainView, AnimatedParam.Transform, m0, m1);
        animation.AddParameter(m_mainView, AnimatedParam.Scale, m1.v0.x);
        animation.CommitAnimations();
        
        // scale down
        m0 = m1;
        m_mainView.scale = m0.v0.x;
        m1.v0.x = m1.v1.y = 0.9f;
        animation = new UIAnimation();
        animation.SetAnimationDelay(0.4f * scaleDur * slowAnim);
        animation.SetAnimationDuration(0.4f * scaleDur * slowAnim);
        animation.AddParameter(m_mainView, AnimatedParam.Transform, m0, m1);
        animation.AddParameter(m_mainView, AnimatedParam.Scale, m1.v0.x);
        animation.CommitAnimations();
        
        // scale up
        m0 = m1;
        m_mainView.scale = m0.v0.x;
        m1.v0.x = m1.v1.y = 1.0f;
        animation = new UIAnimation();
        animation.SetAnimationDelay(0.8f * scaleDur * slowAnim);
        animation.SetAnimationDuration(0.2f * scaleDur * slowAnim);
        // Only the final step carries the completion callback, so input returns after the whole
        // 0.4 s bounce.
        animation.SetAnimationDidStopSelector(new UIAnimation.AnimationDidStopSelector(DisplayAnimationEnded));
        animation.AddParameter(m_mainView, AnimatedParam.Transform, m0, m1);
        animation.AddParameter(m_mainView, AnimatedParam.Scale, m1.v0.x);
        animation.CommitAnimations();

        // Play sound
        if (info.m_playSound)
        {
            AudioSystemUtils.Play(m_resources.m_sounds[m_soundId], SoundInfo.SoundInfos[m_soundId].volume, Vec2.Zero, m_audioSystem);
        }
    }

    private void DisplayAnimationEnded(System.Object context)
    {
        m_parent.userInteractionEnabled = true;
    }

    private void Dismiss()
    {
        m_parent.userInteractionEnabled = false;

        // shrink popup and fade out background
        Mat4 m = Mat4.Identity;
        m.v0.x = m.v1.y = 0.1f;
        // Running animations are cancelled first so an unfinished bounce does not fight the shrink
        // when the user taps early.
        m_background.CancelAllAnimationsRecursively();
        m_mainView.CancelAllAnimationsRecursively();
    
        UIAnimation animation = new UIAnimation();
        animation.SetAnimationDuration(0.15f * slowAnim);
        animation.SetAnimationCurve(UIViewAnimationCurve.UIViewAnimationCurveEaseIn);
        // The panel shrinks to 0.1 in 0.15 s while the background fades over 0.2 s. The longer
        // fade's completion drives DismissAnimationEnded.
        animation.AddParameter(m_mainView, AnimatedParam.Transform, m);
        animation.AddParameter(m_mainView, AnimatedParam.Scale, m.v0.x);
        animation.CommitAnimations();

        animation = new UIAnimation();
        animation.SetAnimationDuration(0.2f * slowAnim);
        animation.SetAnimationDidStopSelector(new UIAnimation.AnimationDidStopSelector(DismissAnimationEnded));
        animation.AddParameter(m_background, AnimatedParam.Alpha, 0.0f);
        animation.CommitAnimations();
    }

    private void DismissAnimationEnded(System.Object context)
    {
        view.RemoveFromSuperview();

        // Slot 0 still holds the message just shown. It is destroyed only after its delegate has
        // been told it disappeared.
        MessageInfo info = m_infos[0];
        if (info.m_delegate != null)
        {
            info.m_delegate.MessageDidDisappear(info.m_context);
        }
        info.Destroy();
        
        // Shifts the queue left. With three queued, the count drops to 2 and slots 1 and 2 move to
        // 0 and 1. The new slot 0 is then shown at once, without its delay.
        m_messageCount--;
        if (m_messageCount > 0)
        {
            for (int i = 0; i < m_messageCount; ++i)
            {
                m_infos[i] = m_infos[i + 1];
            }
            DisplayNextMessage(null);
        }
        
        m_parent.userInteractionEnabled = true;
    }
    
    /// <summary>
    /// True while the popup view is attached to any superview, including during the dismiss
    /// animation.
    /// </summary>
    public bool IsMessageDisplayed()
    {
        return view.superview != null;
    }

    #endregion

    #region UITouchHandler methods
    
    public bool HasInputFocus()
    {
        // Focus is held only while the background is the captured touch target.
        return UIView.touchTarget == m_background;
    }
    
    public void TouchBegan(SingleTouchEvent touchEvent)
    {
        if (m_background.HitTest(touchEvent.m_pos) != null)
        {
            UIView.touchTarget = m_background;
        }
    }
    public void TouchMoved(SingleTouchEvent touchEvent)
    {
    }
    public void TouchEnded(SingleTouchEvent touchEvent)
    {
        // A dismiss needs the touch to both start and end on the background. The target is
        // released afterwards.
        if (m_background.HitTest(touchEvent.m_pos) != null && UIView.touchTarget == m_background)
        {
            Dismiss();
            UIView.touchTarget = null;
        }
    }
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
    public void Shake(float timestamp)
    {
    }
    
    #endregion

    /// <summary>
    /// The back button dismisses without the touch checks.
    /// </summary>
    public void BackButton()
    {
        Dismiss();
    }
}
}
