/*
 * Turns touch input into a single dismiss action. The callback runs when a touch ends on the
 * button or when the device back button is pressed, and every other event is ignored.
 */
namespace FlowerGarden
{
    public class SingleButtonTouchHandler : ITouchHandler
    {
        //
        //      Private Data
        //
        
        private Dismissed m_callback;
        private UIButton m_button;
        
        //
        //      Constructors
        //
        
        public SingleButtonTouchHandler(UIButton button, Dismissed callback)
        {
            m_button = button;
            m_callback = callback;
        }
        
        //
        //      Implementation of ITouchHandler
        //
        
        public void TouchBegan(SingleTouchEvent touchEvent) { } // not used
        public void TouchMoved(SingleTouchEvent touchEvent) { } // not used
        public void TouchEnded(SingleTouchEvent touchEvent)
        {
            // Only the end of the touch is tested against the button, so a touch that began
            // elsewhere still counts if it ends on the button.
            if (m_button.HitTest(touchEvent.m_pos) != null)
                m_callback.Invoke();
        }
        public void TouchCancelled(SingleTouchEvent touchEvent) { } // not used
        public void TwoTouchBegan(TwoTouchEvent touchEvent) { } // not used
        public void TwoTouchMoved(TwoTouchEvent touchEvent) { } // not used
        public void TwoTouchEnded(TwoTouchEvent touchEvent) { } // not used
        public void Shake(float timestamp) { } // not used
        public void BackButton() { m_callback.Invoke(); }
    }
}
