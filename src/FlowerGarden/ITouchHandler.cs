/*
 * Declares the callbacks an input handler receives: the four single-touch phases, a two-finger
 * began, moved and ended with no cancel, a shake carrying its timestamp, and the back button.
 */
using UnityEngine;

namespace FlowerGarden
{
    public interface ITouchHandler
    {
        void TouchBegan(SingleTouchEvent touchEvent);
        void TouchMoved(SingleTouchEvent touchEvent);
        void TouchEnded(SingleTouchEvent touchEvent);
        void TouchCancelled(SingleTouchEvent touchEvent);
        void TwoTouchBegan(TwoTouchEvent touchEvent);
        void TwoTouchMoved(TwoTouchEvent touchEvent);
        void TwoTouchEnded(TwoTouchEvent touchEvent);
        void Shake(float timestamp);
        void BackButton();
    }
}
