/*
 * Receives the result of a confirmation alert and forwards either no action or the stored flower
 * action to FlowerActionController.
 */
using LanvaNor;
using LanvaNor.Support;

namespace FlowerGarden
{
    public class FlowerActionAlertHandler : UIAlertViewDelegate
    {
        FlowerActionController m_flowerActionController;
        /// <summary>
        /// The caller sets this before showing the alert; it starts as Nothing.
        /// </summary>
        public FlowerAction m_action;
        
        
        public FlowerActionAlertHandler(FlowerActionController flowerActionController)
        {
            m_flowerActionController = flowerActionController;
            m_action = FlowerAction.Nothing;
        }
        
        
        /// <summary>
        /// Button index 0 is the cancel choice, and any other index confirms m_action.
        /// </summary>
        public void DidDismissWithButtonIndex(UIAlertView alertView, int buttonIndex)
        {
            if (buttonIndex == 0)
            {
                // Cancel.
                m_flowerActionController.PerformAction( FlowerAction.Nothing );
            }
            else
            {
                m_flowerActionController.PerformAction( m_action );
            }
        }
    }
}
