/*
 * Shows a sending state while a bouquet is being sent, and a completion dialog afterwards. While
 * the state is not completed, Display shows the native Android progress dialog through
 * EtceteraAndroid and keeps its own view transparent. Once completed, it dismisses that dialog and
 * fades in the view's UISimpleDialog. SetText sets the mode and message, so it should come before
 * Display.
 */
namespace FlowerGarden
{
using System;

public class ProgressViewController : UIViewController
{
    public ProgressViewController()
    {
        m_text = Loc.NSLocalizedString("Sending flowers...", 
            "Label string in the Progress View telling the user that the app is in the process of sending their bouquet.");
        
        dialog = new UISimpleDialog(Rect.Zero, "ProgressDialog");
        view.AddSubview(dialog);
        
        // Hidden until SetText reports completion.
        view.hidden = true;
    }
    
    public void SetText(string text, bool completed)
    {
        m_text = text;
        m_completed = completed;
        
        // The view is visible only in the completed state.
        view.hidden = !m_completed;
        
        dialog.SetMessage(m_text);
    }
    
    public void Display(bool display, bool animated, UIView parent)
    {
		// Blocks touches on the parent while the view is shown and turns them back on when it is
		// hidden.
		parent.userInteractionEnabled = !display;
		
        if(display)
        {
            parent.AddSubview(view);
            
            if(!m_completed)
            {
                // Kept transparent so that only the Android dialog shows during progress.
                view.alpha = 0;
                //show Android progress thingy
                EtceteraAndroid.showProgressDialog("", m_text);
            }
            else
            {
                //remove Android progress thingy
                EtceteraAndroid.hideProgressDialog();

                if(!animated)
                    view.alpha = 1;
                else
                {
                    view.alpha = 0;
                    
                    UIAnimation animation = new UIAnimation();
                    animation.SetAnimationDuration(0.3f);
                    animation.AddParameter(view, AnimatedParam.Alpha, 1.0f);
                    animation.CommitAnimations();
                }
            }
        }
        else
        {
            //remove Android progress thingy
            EtceteraAndroid.hideProgressDialog();

            if(!animated)
                view.alpha = 0;
            else
            {
                // Fades out over 0.8 s, against the 0.3 s fade in; the view stays attached to the
                // parent after fading.
                UIAnimation animation = new UIAnimation();
                animation.SetAnimationDuration(0.8f);
                animation.AddParameter(view, AnimatedParam.Alpha, 0.0f);
                animation.CommitAnimations();
            }
        }
    }
    
    string  m_text;
    bool    m_completed;

    UISimpleDialog  dialog;
}

} //namespace FlowerGarden
