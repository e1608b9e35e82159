/*
 * Slides a news panel down over a dimmed screen and, once it lands, shows the server's news page
 * in a native Android inline web view placed over the panel's white area. SlideIntoViewWithXPos
 * starts the slide and plays a sound, and SlideInAnimationEnded opens the web view. Dismiss,
 * BackButton or a tap outside the panel close the web view first, then slide the panel back up and
 * remove the view when the animation ends. alternateDisplay chooses how the web view's rectangle
 * is computed. DumpStoragesContent builds a diagnostic alert that lists game files.
 */
using System;
using System.Text;
using System.IO;
using UnityEngine;
using LanvaNor;

namespace FlowerGarden
{

public class NewsViewController : UIViewController, UIWebViewDelegate
{
    /// <summary>
    /// 0 uses the raw bounds, 1 divides them by density on dense screens, and 2 shows a fixed page
    /// centred on the screen. Any other value shows no web view.
    /// </summary>
    public static int alternateDisplay = 1;

    Settings m_settings;
    AudioSystem m_audioSystem;
    Resources m_resources;
    
    public NewsViewController(Settings settings, AudioSystem audio, Resources resources)
    {
        m_settings = settings;
        m_audioSystem = audio;
        m_resources = resources;
        ViewDidLoad();
    }
    private void ViewDidLoad()
    {
        InitUIKit();
        // InitUIKit set view.frame to the panel; this line replaces it with the screen minus the
        // tab bar.
        view.frame = Rect.CGRectMake(0, 0, DeviceParams.ScreenWidth, DeviceParams.ScreenHeight - DeviceParams.UITabHeight);
        
        m_activity = new UIActivityIndicatorView(UIActivityIndicatorViewStyle.UIActivityIndicatorViewStyleGray);
        m_activity.center = Vec2.CGPointMake(DeviceParams.ScreenWidth / 2, DeviceParams.ScreenHeight/2);
        m_activity.hidden = false;
        m_activity.StartAnimating();
        // The spinner is parented to the panel, so it moves with the slide.
        m_backgroundView.AddSubview(m_activity);

        m_webView.SetDelegate(this);
    }
    private void InitUIKit()
    {
        int screenWidth = DeviceParams.ScreenWidth;
        int screenHeight = DeviceParams.ScreenHeight;

        // Example: an 800x480 screen with a 60-pixel tab bar gives backgroundSpace 24,
        // heightBackground 420*4/5 = 336 and backgroundPerCent 40.
        int backgroundSpace = (int)(screenHeight*0.05);
        int heightBackground = (int)(screenHeight-DeviceParams.UITabHeight) * 4/5;
        int backgroundPerCent = (int)(screenWidth*0.05);
        int webViewBackgroundX = backgroundPerCent;
        int webViewBackgroundWidth = screenWidth - backgroundPerCent*2;
        
        m_backgroundButton = new UIButton(Rect.Zero, "backgroundButton");
        // The full-screen button is the dimming layer and the area where taps outside the panel
        // dismiss it.
        m_backgroundButton.frame = Rect.CGRectMake(0, 0, screenWidth, screenHeight);
        m_backgroundButton.background = UIImageUtils.CreateUIImageFromFile("white");
        m_backgroundButton.backgroundColor = Color.Black;
        view.AddSubview(m_backgroundButton);

        m_backgroundView = new UIImageView(Rect.Zero, "backgroundView");
        m_backgroundView.frame = Rect.CGRectMake(0, 0, screenWidth, heightBackground);
        m_backgroundView.image = UIImageUtils.CreateUIImageFromFile("BouquetTagBackground");
        view.AddSubview(m_backgroundView);
        view.frame = m_backgroundView.frame;


        m_webViewBackground = new UIImageView(Rect.Zero, "webViewBackground");
        // With the numbers above, the white area sits at (40, 64) and is 720 wide and 336 - 80 -
        // 24 = 232 tall. SlideInAnimationEnded uses its bounds to place the native web view.
        m_webViewBackground.frame = Rect.CGRectMake(webViewBackgroundX, 
                                                    backgroundSpace + backgroundPerCent, 
                                                    webViewBackgroundWidth, 
                                                    heightBackground - backgroundPerCent*2 - backgroundSpace);
        m_webViewBackground.image = UIImageUtils.CreateUIImageFromFile("white");
        m_backgroundView.AddSubview(m_webViewBackground);

        m_webView = new UIWebView("webView");
        m_webView.frame = Rect.CGRectMake(0, 0, webViewBackgroundWidth, heightBackground - backgroundPerCent*2 - backgroundSpace);
        m_backgroundView.AddSubview(m_webView);

        m_error = new UILabel("errorLabel");
    }
    private void ViewDidUnload()
    {
        // Stops loading and detaches the delegate before the references are released.
        m_webView.StopLoading();
        m_webView.SetDelegate(null);
        
        m_webView = null;
        m_backgroundView = null;
        m_backgroundButton = null;
        m_webViewBackground = null;
        m_error = null;
    }
    public override void Dealloc()
    {
        ViewDidUnload();

        base.Dealloc();
    }
    
#region User interface

    private UIButton m_backgroundButton;
    private UIImageView m_backgroundView;
    
    private UIImageView m_webViewBackground;
    private UIWebView m_webView;
    private UILabel m_error;

    private UIActivityIndicatorView m_activity;


#endregion

    /// <summary>
    /// Shows the web view and hides the error label, sets the panel's centre to xPos and moves it
    /// just above the top edge. It then drops the panel to y 0 while the dimmer fades to 0.4, all
    /// over 0.3 s.
    /// </summary>
    public void SlideIntoViewWithXPos(float xPos)
    {
        m_webView.hidden = false;
        m_error.hidden = true;
        Vec2 center = m_backgroundView.center;
        center.x = xPos;
        m_backgroundView.center = center;
        m_backgroundView.y = -(m_backgroundView.frame.size.height);
        m_backgroundButton.alpha = 0.0f;

        UIAnimation animation = new UIAnimation();
        animation.SetAnimationDuration(0.3f);
        // The web view is opened only after the slide ends, so it appears over the settled panel.
        animation.SetAnimationDidStopSelector(new UIAnimation.AnimationDidStopSelector(SlideInAnimationEnded));
        animation.AddParameter(m_backgroundButton, AnimatedParam.Alpha, 0.4f);
        animation.AddParameter(m_backgroundView, AnimatedParam.Y, 0.0f);
        animation.CommitAnimations();

        AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.TapNews], SoundInfo.SoundInfos[(int)SoundId.TapNews].volume, Vec2.Zero, m_audioSystem);
    }

    private void SlideInAnimationEnded(System.Object context)
    {
        string cacheBuster = ServerUtils.GetCacheBuster();
        string url = string.Format("{0}/news/news.html?t={1}", ServerUtils.ServerUrl("http://news.example"), cacheBuster);

        // Bounds of the white area; they set the web view's position and size.
        Rect r = m_webViewBackground.GetBounds();
        
        string disp = string.Format("density:{0}\ndensityDPI:{1}\nheight:{2}\nwidth:{3}\nscaled:{4}\nX:{5}\nY:{6}", 
                                    DisplayMetricsAndroid.Density,
                                    DisplayMetricsAndroid.DensityDPI,
                                    DisplayMetricsAndroid.HeightPixels,
                                    DisplayMetricsAndroid.WidthPixels,
                                    DisplayMetricsAndroid.ScaledDensity,
                                    DisplayMetricsAndroid.XDPI,
                                    DisplayMetricsAndroid.YDPI
                                    );
        
        switch (alternateDisplay)
        {
        case 0:
            EtceteraAndroid.inlineWebViewShow(url, (int)r.left, (int)r.bottom, (int)(r.Width), (int)(r.Height));
            break;
        case 1:
            // On screens with density 2 or more, the rectangle is divided by density; at density
            // 2, a 720-wide area becomes 360. Below 2 it is passed unchanged.
            float density = DisplayMetricsAndroid.Density;
            if (density >= 2.0f)
            {
                r /= density;
            }
            EtceteraAndroid.inlineWebViewShow(url, (int)r.left, (int)r.bottom, (int)(r.Width), (int)(r.Height));
            break;
        case 2:
            // Case 2 ignores the server page and the panel. It opens a fixed address at half the
            // screen size, offset by a quarter on each side.
            url = "http://prime31.com/";
            int width = Screen.width;
            int height = Screen.height;
            EtceteraAndroid.inlineWebViewShow(url, width/4, height/4, width/2, height/2);
            break;
                        
        }
    }

    /// <summary>
    /// Lists the storage paths and the files in the FlowerGarden folder of internal and external
    /// storage, shown in a debug alert.
    /// </summary>
    private void DumpStoragesContent()
    {
        StringBuilder sb = new StringBuilder(1024);
        sb.AppendLine("internal:   " + AndroidStorage.GetInternalStoragePath());
        sb.AppendLine("external:   " + AndroidStorage.GetExternalStoragePath());
        sb.AppendLine("persistent: " + Application.persistentDataPath);
        DumpStorageFiles(sb, "internal", AndroidStorage.GetInternalStoragePath());
        DumpStorageFiles(sb, "external", AndroidStorage.GetExternalStoragePath());
        string msg = sb.ToString();
        UIAlertView alert = new UIAlertView("STORAGE CONTENT", msg, null, "OK", null);
        alert.SetDebugMode();
        alert.Show();
    }
    
    private void DumpStorageFiles(StringBuilder sb, string storageName, string storagePath)
    {
        sb.AppendLine("----------");
        try
        {
            string flowerGardenPath = Path.Combine(storagePath, "FlowerGarden");
            string[] files = Directory.GetFiles(flowerGardenPath);
            foreach (string file in files)
            {
                string name = Path.GetFileName(file);
                // Files whose names start with "Pot" are left out of the listing.
                if (!name.StartsWith("Pot"))
                {
                    string date = string.Empty;
                    string size = string.Empty;
                    // A file whose date or size can't be read is still listed, with those fields
                    // empty.
                    try
                    {
                        date = File.GetLastWriteTime(file).ToString();
                        FileInfo fi = new FileInfo(file);
                        size = fi.Length.ToString();
            
                    }
                    catch
                    {
                    }
                    sb.AppendLine(string.Format("{0} - {1} - {2}", name, date, size));
                }
            }
        }
        catch (System.Exception e)
        {
            // If a folder can't be listed, one error line is added and the listing continues with
            // the other storage.
            sb.AppendLine("ERROR getting files from " + storageName + " storage");
            Debug.Log("ERROR getting files from " + storageName + " storage\n" + e.Message);
        }
    }

    /// <summary>
    /// Removal and ViewDidDisappear happen only after the slide-out finishes.
    /// </summary>
    private void SlideOutAnimationEnded(System.Object context)
    {
        view.RemoveFromSuperview();
        ViewDidDisappear(false);
    }

    private void SlideOutAnimated(bool animated)
    {
        // The native web view is not one of the animated views, so it is closed before the slide.
        // With animated false the duration is 0, and removal still goes through the completion
        // selector.
        EtceteraAndroid.inlineWebViewClose();
        float animationDuration = animated ? 0.3f : 0.0f;
        UIAnimation animation = new UIAnimation();
        animation.SetAnimationDuration(animationDuration);
        animation.SetAnimationDidStopSelector(new UIAnimation.AnimationDidStopSelector(SlideOutAnimationEnded));
        animation.AddParameter(m_backgroundButton, AnimatedParam.Alpha, 0.0f);
        animation.AddParameter(m_backgroundView, AnimatedParam.Y, -(m_backgroundView.frame.size.height));
        animation.CommitAnimations();
    }
    
    public void Dismiss()
    {
        SlideOutAnimated(true);
        AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.TapNews], SoundInfo.SoundInfos[(int)SoundId.TapNews].volume, Vec2.Zero, m_audioSystem);
    }
    
    private void OpenURL(string urlString)
    {
        // Slides out without animation before passing the address to the external browser.
        SlideOutAnimated(false);
        LanvaNor.BrowserHelpers.OpenBrowser(urlString);
    }

#region UITouchHandler methods
    public void TouchBegan(SingleTouchEvent touchEvent)
    {
    }
    public void TouchMoved(SingleTouchEvent touchEvent)
    {
    }
    public void TouchEnded(SingleTouchEvent touchEvent)
    {
        // Dismisses only for taps inside the full-screen button but outside the panel.
        if (m_backgroundButton.HitTest(touchEvent.m_pos) != null && m_backgroundView.HitTest(touchEvent.m_pos) == null)
        {
            Dismiss();
        }
    }
#endregion

    public void BackButton()
    {
        Dismiss();
    }
}
}
