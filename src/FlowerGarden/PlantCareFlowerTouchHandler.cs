/*
 * Routes touch input in the plant care view to the flower action controller's buttons. Single
 * touches are ignored unless the controller reports the Active state, and positions are converted
 * from UI space to OpenGL space, using the screen height, before buttons test them. A button
 * released over itself triggers a cut, a trash, or a confirmation alert for trashing the whole
 * pot. Any other touch ending, and any two-touch or back button input, sends the Nothing action.
 */
using System;

namespace FlowerGarden
{
    public class PlantCareFlowerTouchHandler : ITouchHandler
    {
        private FlowerActionController m_flowerActionController;
        /// <summary>
        /// Alert delegate built on the same controller; its m_action is set just before each alert
        /// is shown.
        /// </summary>
        private FlowerActionAlertHandler m_alertHandler;
        
        public PlantCareFlowerTouchHandler(FlowerActionController flowerActionController)
        {
            m_flowerActionController = flowerActionController;
            m_alertHandler = new FlowerActionAlertHandler(m_flowerActionController);
        }
        
        public void TouchBegan(SingleTouchEvent touchEvent)
        {
            if (m_flowerActionController.GetState() != FlowerActionControllerState.Active)
            {
                return;
            }
            
            // Button hit tests work in OpenGL space, so the UI position is converted first.
            Vec2 tmpPos = TouchEventUtils.TransformUIToOGLSpace(touchEvent.m_pos, DeviceParams.ScreenHeight);
            
            for (int i = 0; i < m_flowerActionController.m_buttons.GetCount(); i++)
            {
                Button button = m_flowerActionController.m_buttons[i];
                
                // The first button that claims the touch ends the loop, so later buttons are not
                // offered it.
                if (ButtonUtils.HandleTouchBegan(ref button, tmpPos))
                {
                    return;
                }
            }
        }

        public void TouchMoved(SingleTouchEvent touchEvent)
        {
            if (m_flowerActionController.GetState() != FlowerActionControllerState.Active)
            {
                return;
            }
            
            Vec2 tmpPos = TouchEventUtils.TransformUIToOGLSpace(touchEvent.m_pos, DeviceParams.ScreenHeight);
            // The start position is also converted, because the button helpers compare where the
            // touch began with where it is now.
            Vec2 tmpStartPos = TouchEventUtils.TransformUIToOGLSpace(touchEvent.m_startPos, DeviceParams.ScreenHeight);
            
            for (int i = 0; i < m_flowerActionController.m_buttons.GetCount(); i++)
            {
                Button button = m_flowerActionController.m_buttons[i];
                
                ButtonUtils.HandleTouchMoved(ref button, tmpPos, tmpStartPos);
                
                // Stores the button back into the list, since HandleTouchMoved receives a local
                // copy by ref and may change it.
                m_flowerActionController.m_buttons[i] = button;
            }
        }

        public void TouchEnded(SingleTouchEvent touchEvent)
        {
            if (m_flowerActionController.GetState() != FlowerActionControllerState.Active)
            {
                return;
            }
            
            Vec2 tmpPos = TouchEventUtils.TransformUIToOGLSpace(touchEvent.m_pos, DeviceParams.ScreenHeight);
            Vec2 tmpStartPos = TouchEventUtils.TransformUIToOGLSpace(touchEvent.m_startPos, DeviceParams.ScreenHeight);
            
            for (int i = 0; i < m_flowerActionController.m_buttons.GetCount(); i++)
            {
                Button button = m_flowerActionController.m_buttons[i];
                
                // Ids 1 to 3 act and return; any other id only leaves the switch, so the loop goes
                // on to later buttons.
                if (ButtonUtils.HandleTouchEnded(ref button, tmpPos, tmpStartPos))
                {
                    switch (button.m_id)
                    {
                        case 1:
                        {
                            m_flowerActionController.PerformAction(FlowerAction.Cut);
                            return;
                        }
                        
                        case 2:
                        {
                            m_flowerActionController.PerformAction(FlowerAction.Trash);
                            return;
                        }
                        
                        case 3:
                        {
                            // Records which action the alert's answer refers to on the handler
                            // passed to the alert below.
                            m_alertHandler.m_action = FlowerAction.TrashPot;
                            
                            string message = Loc.NSLocalizedString("Are you sure you want to throw away all the flowers in the pot?", "String asking the user if they are sure they want to throw away all flowers in the pot.");
                            string noButton = Loc.NSLocalizedString("No", "No");
                            string yesButton = Loc.NSLocalizedString("Yes", "Yes");
                            UIAlertView alert = new UIAlertView(message, null, m_alertHandler, noButton, yesButton);
                            alert.Show();
                            
                            return;
                        }
                        
                        default:
                        {
                            break;
                        }
                    }
                }
            }
            
            // Reached when no button reported a release or every released button had an unhandled
            // id, e.g. id 4.
            m_flowerActionController.PerformAction(FlowerAction.Nothing);
        }

        public void TouchCancelled(SingleTouchEvent touchEvent)
        {
        }
        
        /// <summary>
        /// Two-finger input skips both the Active check and the buttons and always sends Nothing.
        /// </summary>
        public void TwoTouchBegan(TwoTouchEvent touchEvent)
        {
            m_flowerActionController.PerformAction(FlowerAction.Nothing);
        }

        public void TwoTouchMoved(TwoTouchEvent touchEvent)
        {
            m_flowerActionController.PerformAction(FlowerAction.Nothing);
        }

        public void TwoTouchEnded(TwoTouchEvent touchEvent)
        {
        }
        
        public void Shake(float timestamp)
        {
        }
        
        /// <summary>
        /// The back button also sends Nothing, without checking the controller state.
        /// </summary>
        public void BackButton()
        {
            m_flowerActionController.PerformAction(FlowerAction.Nothing);
        }
    }
}
